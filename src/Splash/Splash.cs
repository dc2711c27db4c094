using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace ControlLibrary.Splash
{
    /// <summary>
    /// Splash screen holding static interface and singleton instance management.
    /// </summary>
    public class Splash<T> where T : Window, new()
    {
        /// <summary>
        /// Static fields exist once per closed type, so each window type T has its own splash
        /// thread and instance.
        /// </summary>
        static Thread thread;
        static T splash;

        /// <summary>
        /// Start method within a new thread
        /// </summary>
        public static void Start()
        {
            // A thread that ended because the user closed the splash cannot start again.
            if (thread == null || thread.ThreadState == ThreadState.Stopped)
            {
                thread =
                    new Thread(() =>
                    {
                        splash = new T();
                        splash.Show();
                        // Closing the window shuts down this thread's dispatcher, so
                        // Dispatcher.Run returns and the thread ends.
                        splash.Closed += (sender, e) => splash.Dispatcher.InvokeShutdown();
                        Dispatcher.Run();
                    });
                // WPF windows need an STA thread, and the apartment must be set before the thread
                // starts.
                thread.SetApartmentState(ApartmentState.STA);
            }

            // Calling Start while the splash thread is running does nothing.
            if (!thread.IsAlive)
            {
                thread.Start();
            }
        }

        /// <summary>
        /// Stop method implicitly using Closed event
        /// </summary>
        public static void Stop()
        {
            if (thread != null && thread.IsAlive && splash != null)
            {
                // The window belongs to the splash thread, so Close is marshalled there; Invoke
                // waits until it has run.
                splash.Dispatcher.Invoke(
                    (Action)(splash.Close));
                // Clearing the thread lets the next Start create a fresh one.
                thread = null;
                splash = null;
            }
        }

        /// <summary>
        /// Hides the splash screen; Resume shows it again
        /// </summary>
        public static void Pause()
        {
            if (thread != null && thread.IsAlive && splash != null)
            {
                splash.Dispatcher.Invoke(
                    (Action)(splash.Hide));
            }
        }

        public static void Resume()
        {
            if (thread != null && thread.IsAlive && splash != null)
            {
                splash.Dispatcher.Invoke(
                    (Action)(splash.Show));
            }
        }
    }
}
