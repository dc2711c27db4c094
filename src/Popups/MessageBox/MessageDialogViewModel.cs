using System;
using System.CodeDom;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media.Imaging;
using ControlLibrary.Popups.MessageBox;
using Utilities.MVVM;
using Utilities.Utils;
using Binding = System.Windows.Data.Binding;

namespace ControlLibrary.Popups.MessageBox {
    /// <summary>
    /// Model of message dialog
    /// </summary>
    public class MessageDialogViewModel : MultiViewWorkspace<MessageDialogView> {
        #region Properties

        /// <summary>
        /// Maps the WPF image kind to a System.Drawing system icon. Any value not listed below,
        /// including None, yields no image.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage Image {
            get {
                switch (MessageBoxImage) {
                    case System.Windows.MessageBoxImage.Asterisk:
                        return ModuleUtilites.ConvertToBitmapImage(System.Drawing.SystemIcons.Asterisk);
                    // Hand is shown with the Error system icon.
                    case System.Windows.MessageBoxImage.Hand:
                        return ModuleUtilites.ConvertToBitmapImage(System.Drawing.SystemIcons.Error);
                    case System.Windows.MessageBoxImage.Question:
                        return ModuleUtilites.ConvertToBitmapImage(System.Drawing.SystemIcons.Question);
                    case System.Windows.MessageBoxImage.Exclamation:
                        return ModuleUtilites.ConvertToBitmapImage(System.Drawing.SystemIcons.Exclamation);
                }



                // The view receives null here and shows no image.
                return null;
            }
        }

        private string text;

        /// <summary>
        /// The text of the message box
        /// </summary>

        public string Text {
            get { return text; }
            set { text = value; }
        }

        private string additionalInfo;

        /// <summary>
        /// Additional message information of the message box
        /// Can be null
        /// </summary>
        public string AdditionalInfo {
            get { return additionalInfo; }
            set { additionalInfo = value; }
        }

        private MessageDialogButton messageDialogButton;

        /// <summary>
        /// Buttons that will be shown at message box
        /// </summary>
        public MessageDialogButton MessageDialogButton {
            get { return messageDialogButton; }
            set { messageDialogButton = value; }
        }

        private MessageDialogResult messageDialogResult;

        /// <summary>
        /// Result that was taken from user interaction
        /// </summary>
        public MessageDialogResult MessageDialogResult {
            get { return messageDialogResult; }
            private set { messageDialogResult = value; }
        }

        private MessageBoxImage messageBoxImage;

        /// <summary>
        /// Image that must be shown
        /// </summary>
        public MessageBoxImage MessageBoxImage {
            get { return messageBoxImage; }
            set { messageBoxImage = value; }
        }

        private Visibility checkVisibility;

        /// <summary>
        /// The visibility of the integrated check box ("Don't show this message in the future")
        /// </summary>
        public Visibility CheckVisibility {
            get { return checkVisibility; }
            set { checkVisibility = value; }
        }

        private bool isCancelToShowInFuture;

        /// <summary>
        /// Should this message be shown later (setting when integrated check box "Don't show
        /// this message in the future" was pressed)
        /// </summary>
        public bool IsCancelToShowInFuture {
            get { return isCancelToShowInFuture; }
            set { isCancelToShowInFuture = value; }
        }

        /// <summary>
        /// Null and empty additional text both hide the details area.
        /// </summary>
        public Visibility AdditionalInfoVisibility {
            get { return String.IsNullOrEmpty(AdditionalInfo) ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility AdditionalActionButtonVisibility {
            // The button is shown only while at least one handler is subscribed. The value is read
            // when the view binds, so subscribing later is not reflected without a refresh.
            get { return AdditionalActionExecuted != null ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility OkButtonVisibility {
            // MessageDialogButton is treated as bit flags, so one value can show several buttons.
            // Each button is visible only when all bits of its flag are set.
            get { return (MessageDialogButton & MessageDialogButton.Ok) == MessageDialogButton.Ok ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility YesButtonVisibility {
            get { return (MessageDialogButton & MessageDialogButton.Yes) == MessageDialogButton.Yes ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility NoButtonVisibility {
            get { return (MessageDialogButton & MessageDialogButton.No) == MessageDialogButton.No ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility CancelButtonVisibility {
            get { return (MessageDialogButton & MessageDialogButton.Cancel) == MessageDialogButton.Cancel ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility YesToAllButtonVisibility {
            get { return (MessageDialogButton & MessageDialogButton.YesToAll) == MessageDialogButton.YesToAll ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility NoToAllButtonVisibility {
            get { return (MessageDialogButton & MessageDialogButton.NoToAll) == MessageDialogButton.NoToAll ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Command to close dialog with corresponding result
        /// </summary>
        public RelayCommand<MessageDialogResult> FinishCommand {
            // A new command is created on every read. The view should therefore bind once rather
            // than rely on getting the same instance back.
            get {
                return new RelayCommand<MessageDialogResult>(o => {
                                                                 // The result must be stored before closing, so that
                                                                 // code reacting to the close reads the chosen result
                                                                 // and not None.
                                                                 MessageDialogResult = o;
                                                                 CloseCommand.Execute(null);
                                                             });
            }
        }

        #endregion Properties

        /// <summary>
        /// Additional action on message dialog that is executed by regular button click
        /// </summary>
        public event Action AdditionalActionExecuted;

        /// <summary>
        /// Command to execute additional action on message dialog
        /// </summary>
        public ObjectRelayCommand AdditionalActionCommand {
            get {
                // A new command is created on every read, like FinishCommand. Executing it with no
                // subscribers does nothing.
                return new ObjectRelayCommand(o => {
                                                  if (AdditionalActionExecuted != null) {
                                                      AdditionalActionExecuted();
                                                  }
                                              });
            }
        }

        #region Constructor

        /// <summary>
        /// Until a Finish button sets a result, the result stays None. This includes a dialog
        /// closed by other means.
        /// </summary>
        public MessageDialogViewModel() {
            MessageDialogResult = MessageDialogResult.None;
            // The "don't show again" check box stays hidden unless the caller shows it.
            CheckVisibility = Visibility.Collapsed;
        }
        #endregion Constructor
    }
}
