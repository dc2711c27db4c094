/*
 * Shows a modal progress window that runs on its own STA thread with its own dispatcher, so it
 * keeps repainting while the owner window's thread is busy. All state is static: one dialog
 * instance, its thread and the owner window. Show starts the thread and blocks until the first bar
 * exists, and Add stacks further bars. The value and description accessors marshal onto the
 * dialog's dispatcher, and Remove and Hide take bars away and close the window. Callers identify a
 * bar by the index that Show or Add returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using CommonLib;
using ControlLibrary.Ribbon;

namespace ControlLibrary.Popups
{
    public class ProgressBarDialog : Window
    {
        #region - Static Fields -

        /// <summary>
        /// Starts true and is set false just before the dialog opens. While it is false, OnClosing
        /// refuses to close the window and Dialog_Deactivated pulls the window back to the front,
        /// so Hide must set it true before closing.
        /// </summary>
        private static bool isHided = true;
        private static Window ownerWindow;
        private static System.Threading.Thread thread = null;
        private static ProgressBarDialog dialog;
        /// <summary>
        /// Volatile because the dialog thread writes it and the calling thread reads it in Show's
        /// busy-wait loop.
        /// </summary>
        private static volatile bool isBarInitialized;

        #endregion

        #region - Properties -

        public static Window OwnerWindow
        {
            get { return ownerWindow; }
            set { ownerWindow = value; }
        }

        private static System.Threading.Thread Thread
        {
            get { return thread; }
            set { thread = value; }
        }

        private static ProgressBarDialog Dialog
        {
            get { return dialog; }
            set { dialog = value; }
        }

        private static bool IsBarInitialized
        {
            get { return isBarInitialized; }
            set { isBarInitialized = value; }
        }

        private StackPanel MainPanel
        {
            get { return mainPanel; }
            set { mainPanel = value; }
        }

        private List<ProgressBarView> ProgressBars
        {
            get { return progressBars; }
            set { progressBars = value; }
        }

        /// <summary>
        /// True from the moment the dialog thread assigns Dialog until Hide clears it.
        /// </summary>
        public static bool IsShown
        {
            get { return Dialog != null; }
        }

        #endregion

        #region - Constructors -

        /// <summary>
        /// Only builds a black-bordered vertical stack. The static Show and Add methods fill it
        /// with bars, and Add puts a delimiter line before every bar except the first.
        /// </summary>
        public ProgressBarDialog()
        {
            this.ProgressBars = new List<ProgressBarView>();
            var b = new Border()
            {
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Black,
                CornerRadius = new CornerRadius(0),
                SnapsToDevicePixels = true
            };
            this.MainPanel = new StackPanel { Orientation = Orientation.Vertical };
            b.Child = MainPanel;
            this.Content = b;
        }

        #endregion

        #region - Methods -

        #region - Static Methods -

        #region = Show() =

        /// <summary>
        /// Opens an indeterminate bar with the default wait message and a 0 to 100 range. It
        /// returns the bar's index, or -1 if a dialog thread already exists.
        /// </summary>
        public static int Show()
        {
            return Show(true, ControlLibrary.Resources.ResStrings.PleaseWaitMessage, 0,100);
        }

        public static int Show(string description)
        {
            return Show(true, description, 0, 100);
        }

        /// <summary>
        /// Opens a determinate bar over the given range, unlike the other overloads.
        /// </summary>
        public static int Show(double startValue, double maxValue)
        {
            return Show(false, ControlLibrary.Resources.ResStrings.PleaseWaitMessage, startValue, maxValue);
        }

        public static int Show(double startValue, double maxValue, string description)
        {
            return Show(false, description, startValue, maxValue);
        }

        /// <summary>
        /// Returns -1 without doing anything when Thread is already set, so a second Show while the
        /// dialog is up does not open a second window; Add is the way to stack bars. The owner is
        /// disabled synchronously on its own dispatcher before the dialog thread starts.
        /// </summary>
        private static int Show(bool isIndeterminate, string description, double startValue, double maxValue)
        {
            int barIndex = -1;
            IsBarInitialized = false;
            if (Thread == null)
            {
                if (OwnerWindow != null)
                {
                    OwnerWindow.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            OwnerWindow.IsEnabled = false;
                            OwnerWindow.Focusable = false;
                            OwnerWindow.IsHitTestVisible = false;
                        }));
                }
                // Everything in this lambda runs on the new thread, so the window and its bars
                // belong to that thread's dispatcher. barIndex is assigned here through CreteView
                // before IsBarInitialized becomes true, which is why the calling thread can return
                // it once the spin loop ends.
                Thread = new System.Threading.Thread(() =>
                {

                    Dialog = new ProgressBarDialog()
                    {
                        SizeToContent = SizeToContent.WidthAndHeight,
                        WindowStyle = WindowStyle.None,
                        ShowInTaskbar = false,
                        Topmost = true,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        ResizeMode = ResizeMode.NoResize
                    };
                    Dialog.MainPanel.Children.Add(Dialog.CreteView(isIndeterminate, description, startValue, maxValue, out barIndex));
                    // Shutting down this thread's dispatcher after the window closes lets the
                    // thread finish once ShowDialog returns.
                    Dialog.Closed += (sender, e) => Dialog.Dispatcher.InvokeShutdown();
                    Dialog.Deactivated += Dialog_Deactivated;
                    isHided = false;
                    IsBarInitialized = true;
                    // ShowDialog blocks this thread in its message loop until Hide closes the
                    // window.
                    Dialog.ShowDialog();
                });
                // WPF windows require a single-threaded apartment, and the apartment state must be
                // set before Start.
                Thread.SetApartmentState(System.Threading.ApartmentState.STA);
                if (!Thread.IsAlive)
                {

                    Thread.Start();
                    // Spins until the dialog thread has created the first bar, so callers can use
                    // the returned index at once.
                    while (!IsBarInitialized)
                    { }
                    return barIndex;
                }
            }
            return -1;
        }

        #endregion

        #region = Hide =

        /// <summary>
        /// Sets isHided first because OnClosing cancels the close while it is false. The dialog is
        /// then closed on its own thread and the owner is re-enabled on the owner's thread. Thread
        /// and Dialog are cleared last, so IsShown becomes false and the next Show starts a fresh
        /// thread.
        /// </summary>
        public static void Hide()
        {
            isHided = true;
            if (Thread != null && Thread.IsAlive && Dialog != null)
            {
                if (!Dialog.CheckAccess())
                {
                    Dialog.Dispatcher.Invoke(new Action(Dialog.Close));
                }
                else
                {
                    Dialog.Close();
                }

                if (OwnerWindow != null)
                {
                    if (!OwnerWindow.CheckAccess())
                    {
                        OwnerWindow.Dispatcher.Invoke(new Action(RestoreMainWindow));
                    }
                    else
                    {
                        RestoreMainWindow();
                    }
                }
                Thread = null;
                Dialog = null;
            }
        }

        private static void RestoreMainWindow()
        {
            if (OwnerWindow != null)
            {
                OwnerWindow.IsEnabled = true;
                OwnerWindow.Focusable = true;
                OwnerWindow.IsHitTestVisible = true;
            }
        }

        #endregion

        #region = Add =

        /// <summary>
        /// With a live dialog, this marshals the private Add onto the dialog's thread so that a
        /// delimiter and a new bar are appended there. With no dialog, it falls back to Show, which
        /// makes this the first bar at index 0.
        /// </summary>
        public static int Add()
        {
            if (Thread != null && Thread.IsAlive && Dialog != null)
            {
                return (int)Dialog.Dispatcher.Invoke(new Func<bool, string, double, double, int>(Add), true, ControlLibrary.Resources.ResStrings.PleaseWaitMessage, 0, 100);
            }
            else
            {
                return Show();
            }
        }

        public static int Add(string description)
        {
            if (Thread != null && Thread.IsAlive && Dialog != null)
            {
                return (int)Dialog.Dispatcher.Invoke(new Func<bool, string, double, double, int>(Add), true, description, 0, 100);
            }
            else
            {
                return Show(description);
            }
        }

        public static int Add(double startValue, double maxValue)
        {
            if (Thread != null && Thread.IsAlive && Dialog != null)
            {
                return (int)Dialog.Dispatcher.Invoke(new Func<bool, string, double, double, int>(Add), false, ControlLibrary.Resources.ResStrings.PleaseWaitMessage, startValue, maxValue);
            }
            else
            {
                return Show(startValue, maxValue);
            }
        }

        public static int Add(double startValue, double maxValue, string description)
        {
            if (Thread != null && Thread.IsAlive && Dialog != null)
            {
                return (int)Dialog.Dispatcher.Invoke(new Func<bool, string, double, double, int>(Add), false, description, startValue, maxValue);
            }
            else
            {
                return Show(startValue, maxValue, description);
            }
        }

        /// <summary>
        /// Must run on the dialog's thread. The delimiter goes in before the bar, which keeps the
        /// panel layout as bar0, line, bar1, line, bar2 and so on; RemoveProgressBar relies on that
        /// layout.
        /// </summary>
        private static int Add(bool isIndeterminate, string description, double startValue, double maxValue)
        {
            Dialog.MainPanel.Children.Add(CreateDelimerLine());
            int result;
            Dialog.MainPanel.Children.Add(Dialog.CreteView(isIndeterminate, description, startValue, maxValue, out result));
            return result;
        }

        #endregion

        #region = Remove =

        /// <summary>
        /// When only one bar is left, the whole dialog is hidden instead of leaving an empty
        /// window. Otherwise the last bar and its delimiter are removed on the dialog thread.
        /// </summary>
        public static void Remove()
        {
            if (Dialog != null)
            {
                if (Dialog.ProgressBars.Count == 1)
                {
                    Hide();
                }
                else
                {
                    if (!Dialog.CheckAccess())
                    {
                        Dialog.Dispatcher.Invoke(new Action(Remove));
                    }
                    else
                    {
                        Dialog.RemoveLastProgressBar();
                    }
                }
            }
        }

        /// <summary>
        /// As with Remove(), a dialog holding a single bar is hidden whatever index is passed.
        /// After a removal, the indices of the bars that followed it drop by one.
        /// </summary>
        public static void Remove(int index)
        {
            if (Dialog != null)
            {
                if (Dialog.ProgressBars.Count == 1)
                {
                    Hide();
                }
                else
                {
                    if (!Dialog.CheckAccess())
                    {
                        Dialog.Dispatcher.Invoke(new Action<int>(Remove), index);
                    }
                    else
                    {
                        Dialog.RemoveProgressBar(index);
                    }
                }
            }
            
        }

        #endregion

        #region = Value =

        /// <summary>
        /// Reads or writes the most recently added bar. The getter returns -1 when no dialog is
        /// shown, and the setter then does nothing.
        /// </summary>
        public static double Value
        {
            get
            {
                if (Dialog != null)
                {
                    return GetProgressBarValue(Dialog.GetLastProgressBarIndex());
                }
                else return -1;
            }
            set
            {
                if (Dialog != null)
                {
                    SetProgressBarValue(Dialog.GetLastProgressBarIndex(), value);
                }
            }
        }

        /// <summary>
        /// Calls itself again through the dialog's dispatcher when invoked from another thread, so
        /// the bar is read on the thread that owns it. A failed Invoke is logged and reported as
        /// -1, and so is an index out of range.
        /// </summary>
        public static double GetProgressBarValue(int barIndex)
        {
            if (Dialog != null)
            {
                if (!Dialog.CheckAccess())
                {
                    try
                    {
                        return (double)Dialog.Dispatcher.Invoke(new Func<int, double>(GetProgressBarValue), barIndex);
                    }
                    catch (Exception e)
                    {
                        ApplicationLogger.Log("Strange Dispatcher.Invoke() exception!");
                        ApplicationLogger.Log(e);
                        return -1;
                    }

                }
                else
                {
                    ProgressBarView b = Dialog.GetProgressBar(barIndex);
                    if (b != null)
                    {
                        return b.Value;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Same marshalling pattern as GetProgressBarValue. An index out of range or a failed
        /// Invoke leaves every bar unchanged, and the failure is only logged.
        /// </summary>
        public static void SetProgressBarValue(int barIndex, double value)
        {
            if (Dialog != null)
            {
                if (!Dialog.CheckAccess())
                {
                    try
                    {
                        Dialog.Dispatcher.Invoke(new Action<int, double>(SetProgressBarValue), barIndex, value);
                    }
                    catch (Exception e)
                    {
                        ApplicationLogger.Log("Strange Dispatcher.Invoke() exception!");
                        ApplicationLogger.Log(e);
                    }

                    
                }
                else
                {
                    ProgressBarView b = Dialog.GetProgressBar(barIndex);
                    if (b != null)
                    {
                        b.Value = value;
                    }
                }
            }
        }

        #endregion

        #region = MaxValue =

        /// <summary>
        /// Changes the range of an existing bar, using the same marshalling and error handling as
        /// SetProgressBarValue.
        /// </summary>
        public static void SetProgressBarMaxValue(int barIndex, double maxValue)
        {
            if (Dialog != null)
            {
                if (!Dialog.CheckAccess())
                {
                    try
                    {
                        Dialog.Dispatcher.Invoke(new Action<int, double>(SetProgressBarMaxValue), barIndex, maxValue);
                    }
                    catch (Exception e)
                    {
                        ApplicationLogger.Log("Strange Dispatcher.Invoke() exception!");
                        ApplicationLogger.Log(e);
                    }
                }
                else
                {
                    ProgressBarView b = Dialog.GetProgressBar(barIndex);
                    if (b != null)
                    {
                        b.MaxValue = maxValue;
                    }
                }
            }
        }

        #endregion

        #region = Description =

        /// <summary>
        /// Works on the most recently added bar. It returns an empty string when no dialog is
        /// shown.
        /// </summary>
        public static string Description
        {
            get
            {
                if (Dialog != null)
                    return GetProgressBarDescription(Dialog.GetLastProgressBarIndex());
                else
                    return string.Empty;
            }
            set
            {
                if (Dialog != null)
                    SetProgressBarDescription(Dialog.GetLastProgressBarIndex(), value);
            }
        }

        /// <summary>
        /// Marshals like GetProgressBarValue, but without a try/catch, so an exception from Invoke
        /// reaches the caller.
        /// </summary>
        public static string GetProgressBarDescription(int barIndex)
        {
            if (Dialog != null)
            {
                if (!Dialog.CheckAccess())
                {
                    return (string)Dialog.Dispatcher.Invoke(new Func<int, string>(GetProgressBarDescription), barIndex);
                }
                else
                {
                    ProgressBarView b = Dialog.GetProgressBar(barIndex);
                    if (b != null) return b.Description;
                }

            }
            return string.Empty;
        }

        public static void SetProgressBarDescription(int barIndex, string value)
        {
            if (Dialog != null)
            {
                if (!Dialog.CheckAccess())
                {
                    Dialog.Dispatcher.Invoke(new Action<int, string>(SetProgressBarDescription), barIndex, value);
                }
                else
                {
                    ProgressBarView b = Dialog.GetProgressBar(barIndex);
                    if (b != null) b.Description = value;
                }
            }
        }

        #endregion

        #endregion

        #region - Non-Static Methods -

        /// <summary>
        /// Returns null for any index outside the list, which the static accessors treat as "do
        /// nothing" or as their default result.
        /// </summary>
        private ProgressBarView GetProgressBar(int barIndex)
        {
            if (barIndex >= 0 && barIndex < ProgressBars.Count)
            {
                return ProgressBars[barIndex];
            }
            else return null;
        }

        /// <summary>
        /// On the owning thread this is the count minus one, so it is -1 for an empty list. From
        /// another thread it re-invokes itself through the dispatcher, and if that Invoke fails it
        /// logs the error and returns 0.
        /// </summary>
        private int GetLastProgressBarIndex()
        {
            if (this.CheckAccess())
            {
                return ProgressBars.Count - 1;
            }
            else
            {
                try
                {
                    return (int)this.Dispatcher.Invoke(new Func<int>(GetLastProgressBarIndex));
                }
                catch (Exception e)
                {
                    ApplicationLogger.Log("Strange Dispatcher.Invoke() exception!");
                    ApplicationLogger.Log(e);
                    return 0;
                }

            }
        }

        /// <summary>
        /// A line from X1 = 0 to X2 = 1 with Stretch.Fill spreads across the available width,
        /// capped at 300. Its brush is loaded from the Popups Styles.xaml resource dictionary.
        /// </summary>
        private static Line CreateDelimerLine()
        {
            return new Line()
            {
                Margin = new Thickness(0, 4, 0, 4),
                SnapsToDevicePixels = true,
                Stroke = Utilities.Xaml.XamlUtilites.GetResource<LinearGradientBrush>("ControlLibrary;component\\Popups/Styles.xaml", "HorizontalDelimerLineBrush"),
                Stretch = Stretch.Fill,
                X1 = 0,
                X2 = 1,
                MaxWidth = 300,
                HorizontalAlignment = HorizontalAlignment.Center
            };
        }

        /// <summary>
        /// Appends the bar to ProgressBars and reports its position as the index; the caller is the
        /// one that adds the returned view to MainPanel. With two bars already present, the new one
        /// gets index 2.
        /// </summary>
        private ProgressBarView CreteView(bool isIndeterminate, string description, double startValue, double maxValue, out int index)
        {
            var pb = new ProgressBarView(isIndeterminate, description, startValue, maxValue);
            ProgressBars.Add(pb);
            index = ProgressBars.Count - 1;
            return pb;
        }

        /// <summary>
        /// Bar i sits at child 2i, and for i &gt; 0 its delimiter sits at 2i - 1. Removing twice at
        /// the same position takes out the delimiter and then the bar that slid into its place. For
        /// example, index 2 gives childIndex 3. Index 0 removes bar0 at child 0 and then the
        /// following delimiter, which has moved to 0.
        /// </summary>
        private void RemoveProgressBar(int index)
        {
            if (index >= 0 && index < ProgressBars.Count)
            {
                ProgressBars.RemoveAt(index);
                int childIndex = index * 2;
                if (childIndex > 0) childIndex--;
                MainPanel.Children.RemoveAt(childIndex);
                MainPanel.Children.RemoveAt(childIndex);
            }
        }

        /// <summary>
        /// The last two children are the final bar and the delimiter before it. The guard keeps at
        /// least one bar, because the first bar has no delimiter in front of it.
        /// </summary>
        private void RemoveLastProgressBar()
        {
            if (ProgressBars.Count > 1)
            {
                ProgressBars.Remove(ProgressBars.Last());
                MainPanel.Children.RemoveAt(MainPanel.Children.Count - 1);
                MainPanel.Children.RemoveAt(MainPanel.Children.Count - 1);
            }
        }
        #endregion

        #region - Event Processing Methods -

        /// <summary>
        /// Re-activates the window whenever it loses focus while it is meant to be visible, keeping
        /// it in front of the disabled owner.
        /// </summary>
        private static void Dialog_Deactivated(object sender, EventArgs e)
        {
            if (!isHided)
            {
                ((Window)sender).Activate();
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Blocks every close attempt, including the user's, until Hide has set isHided.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!isHided)
            {
                e.Cancel = true;
            }
            else
            {
                base.OnClosing(e);
            }
        }

        /// <summary>
        /// Switching through Manual makes the property really change, so the window sizes itself to
        /// its content again once the native window exists. Assigning WidthAndHeight again without
        /// the switch would change nothing.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            this.SizeToContent = SizeToContent.Manual;
            this.SizeToContent = SizeToContent.WidthAndHeight;
        }
        private StackPanel mainPanel;
        private List<ProgressBarView> progressBars;
    }
}
