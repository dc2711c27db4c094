using System;
using System.Collections.Generic;
using System.Windows;
using Utilities;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace ControlLibrary.Popups.MessageBox
{    
    /// <summary>
    /// Static entry points for modal message dialogs, callable from any thread. Every public
    /// overload ends in the private Show that takes isShowCheck. Overloads with an out flag pass
    /// true and show the "don't show again" box; overloads without one pass false and hide it.
    /// </summary>
    public class MessageDialog
    {
        #region static members

        /// <summary>
        /// PlayBeep ignores the return value, so a failed beep never affects the dialog. CharSet
        /// has no effect here because the function takes no strings.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool MessageBeep(UInt32 type);


        #region Show Error

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна по умолчанию и кнопку подтверждения OK.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult Show(string messageBoxText)
        {
            // Empty caption and no icon, so no beep is played. With four arguments the call
            // resolves to the overload whose additionalInfo defaults to null.
            return Show(messageBoxText, string.Empty, MessageDialogButton.Ok, MessageBoxImage.None);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопку подтверждения OK.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult Show(string messageBoxText, string caption)
        {
            return Show(messageBoxText, caption, MessageDialogButton.Ok, MessageBoxImage.None);
        }


        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопки, которые необходимо использовать.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="button">кнопки подтвержения</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// MessageDialogResult.Cancel: в случае нажатия на кнопку "Отмена"
        /// </returns>
        public static MessageDialogResult Show(string messageBoxText, string caption, MessageDialogButton button)
        {
            // The caller picks the buttons, so a Cancel result is possible here as well as OK.
            return Show(messageBoxText, caption, button, MessageBoxImage.None);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна по умолчанию и кнопку подтверждения OK.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="additionalAction">события, выполняемое при нажатия на ссыку об отправлении отчета</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult Show(string messageBoxText, Action additionalAction)
        {
            // The caption is empty here. ShowError instead takes its caption from the
            // MessageDialogRes.Error resource.
            return Show(messageBoxText, string.Empty, MessageDialogButton.Ok, MessageBoxImage.None, additionalAction);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопку подтверждения OK.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="additionalAction">события, выполняемое при нажатия на ссыку об отправлении отчета</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult Show(string messageBoxText, string caption, Action additionalAction)
        {
            return Show(messageBoxText, caption, MessageDialogButton.Ok, MessageBoxImage.None, additionalAction);
        }


        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопки, которые необходимо использовать.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="button">кнопки подтвержения</param>
        /// <param name="additionalAction">события, выполняемое при нажатия на ссыку об отправлении отчета</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// MessageDialogResult.Cancel: в случае нажатия на кнопку "Отмена"
        /// </returns>
        public static MessageDialogResult Show(string messageBoxText, string caption, MessageDialogButton button, Action additionalAction)
        {
            // No icon, so the action link is the only addition to a plain dialog.
            return Show(messageBoxText, caption, button, MessageBoxImage.None, additionalAction);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна по умолчанию и кнопку подтверждения OK.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult Show(
            string messageBoxText,
            out bool isCancelToShowInFuture)
        {
            // Shows the "don't show again" box. isCancelToShowInFuture reports its state when the
            // dialog closed. Remembering it between calls is left to the caller.
            return Show(
                messageBoxText,
                string.Empty,
                MessageDialogButton.Ok,
                MessageBoxImage.None,
                true,
                out isCancelToShowInFuture,
                null);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопку подтверждения OK.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult Show(
            string messageBoxText,
            string caption,
            out bool isCancelToShowInFuture)
        {
            return Show(
                messageBoxText,
                caption,
                MessageDialogButton.Ok,
                MessageBoxImage.None,
                true,
                out isCancelToShowInFuture,
                null);
        }


        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопки, которые необходимо использовать.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="button">кнопки подтвержения</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// MessageDialogResult.Cancel: в случае нажатия на кнопку "Отмена"
        /// </returns>
        public static MessageDialogResult Show(
            string messageBoxText,
            string caption,
            MessageDialogButton button,
            out bool isCancelToShowInFuture)
        {
            return Show(
                messageBoxText,
                caption,
                button,
                MessageBoxImage.None,
                true,
                out isCancelToShowInFuture,
                null);
        }

        #endregion


        #region Show with icons

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопки, которые необходимо использовать, и иконку.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="button">кнопки подтвержения</param>
        /// <param name="icon">иконка сообщения</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// MessageDialogResult.Cancel: в случае нажатия на кнопку "Отмена"
        /// </returns>
        public static MessageDialogResult Show(
            string messageBoxText,
            string caption,
            MessageDialogButton button,
            MessageBoxImage icon,
            string additionalInfo = null)
        {
            // This is the only public path that carries additionalInfo; every other overload
            // passes null. The flag is a throwaway because the check box is hidden here. A literal
            // null as the fifth argument matches both this overload and the Action overload and
            // does not compile, so cast it to string or Action.
            bool isCancelToShowInFuture;
            return Show(
                messageBoxText,
                caption,
                button,
                icon,
                false,
                out isCancelToShowInFuture,
                null,
                additionalInfo);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопки, которые необходимо использовать, и иконку.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="button">кнопки подтвержения</param>
        /// <param name="icon">иконка сообщения</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// MessageDialogResult.Cancel: в случае нажатия на кнопку "Отмена"
        /// </returns>
        public static MessageDialogResult Show(
            string messageBoxText,
            string caption,
            MessageDialogButton button,
            MessageBoxImage icon,
            out bool isCancelToShowInFuture)
        {
            // Icon and check box together; the beep still follows the icon.
            return Show(
                messageBoxText,
                caption,
                button,
                icon,
                true,
                out isCancelToShowInFuture,
                null);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна по умолчанию и кнопку подтверждения OK.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult Show(
            string messageBoxText,
            out bool isCancelToShowInFuture,
            Action additionalAction)
        {
            // Combines the check box and the action link on an otherwise plain OK dialog.
            return Show(
                messageBoxText,
                string.Empty,
                MessageDialogButton.Ok,
                MessageBoxImage.None,
                true,
                out isCancelToShowInFuture,
                additionalAction);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопку подтверждения OK.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult Show(
            string messageBoxText,
            string caption,
            out bool isCancelToShowInFuture,
            Action additionalAction)
        {
            return Show(
                messageBoxText,
                caption,
                MessageDialogButton.Ok,
                MessageBoxImage.None,
                true,
                out isCancelToShowInFuture,
                additionalAction);
        }


        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопки, которые необходимо использовать.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="button">кнопки подтвержения</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// MessageDialogResult.Cancel: в случае нажатия на кнопку "Отмена"
        /// </returns>
        public static MessageDialogResult Show(
            string messageBoxText,
            string caption,
            MessageDialogButton button,
            out bool isCancelToShowInFuture,
            Action additionalAction)
        {
            return Show(
                messageBoxText,
                caption,
                button,
                MessageBoxImage.None,
                true,
                out isCancelToShowInFuture,
                additionalAction);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопки, которые необходимо использовать, и иконку.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="button">кнопки подтвержения</param>
        /// <param name="icon">иконка сообщения</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// MessageDialogResult.Cancel: в случае нажатия на кнопку "Отмена"
        /// </returns>
        public static MessageDialogResult Show(
            string messageBoxText,
            string caption,
            MessageDialogButton button,
            MessageBoxImage icon,
            Action additionalAction)
        {
            // Throwaway flag, because isShowCheck is false and the box is not shown.
            bool isCancelToShowInFuture;
            return Show(
                messageBoxText,
                caption,
                button,
                icon,
                false,
                out isCancelToShowInFuture,
                additionalAction);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопки, которые необходимо использовать, и иконку.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="button">кнопки подтвержения</param>
        /// <param name="icon">иконка сообщения</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// MessageDialogResult.Cancel: в случае нажатия на кнопку "Отмена"
        /// </returns>
        public static MessageDialogResult Show(
            string messageBoxText,
            string caption,
            MessageDialogButton button,
            MessageBoxImage icon,
            out bool isCancelToShowInFuture,
            Action additionalAction)
        {
            // Most complete public form; every argument passes through unchanged.
            return Show(
                messageBoxText,
                caption,
                button,
                icon,
                true,
                out isCancelToShowInFuture,
                additionalAction);
        }

        private static MessageDialogResult Show(
            string messageBoxText,
            string caption,
            MessageDialogButton button,
            MessageBoxImage icon,
            bool isShowCheck,
            out bool isCancelToShowInFuture,
            Action additionalAction,
            string additionalInfo = null)
        {
            // Marshal only when an Application exists and this is not its dispatcher thread. On
            // the UI thread, or with no Application.Current, the dialog is built on the calling
            // thread, which then has to be able to own WPF windows.
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                // Dispatcher.Invoke is synchronous, so the worker thread waits here until the user
                // closes the dialog, and the result and flag are ready when it returns. The
                // arguments travel as an object array in the order of DoShowAction's parameters. A
                // mismatch in order or type fails at run time, not at compile time, so change both
                // sides together.
                var result = (DoShowResult)Application.Current.Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new DoShowAction(DoShow),
                    messageBoxText,
                    caption,
                    button,
                    icon,
                    isShowCheck,
                    additionalAction,
                    additionalInfo);
                // The flag is unpacked here because the dispatched delegate has no out parameter
                // to write it to.
                isCancelToShowInFuture = result.IsCancelToShowInFuture;
                return result.Result;
            }

            // Inline path, where the out flag is filled directly by the adapter overload below.
            return DoShow(
                messageBoxText,
                caption,
                button,
                icon,
                isShowCheck,
                out isCancelToShowInFuture,
                additionalAction,
                additionalInfo);
        }

        /// <summary>
        /// Adapter for the inline path. It unpacks DoShowResult into the out parameter so both
        /// paths give callers the same shape.
        /// </summary>
        private static MessageDialogResult DoShow(
            string messageBoxText,
            string caption,
            MessageDialogButton button,
            MessageBoxImage icon,
            bool isShowCheck,
            out bool isCancelToShowInFuture,
            Action additionalAction,
            string additionalInfo = null)
        {
            var result = DoShow(
                messageBoxText,
                caption,
                button,
                icon,
                isShowCheck,
                additionalAction, 
                additionalInfo);

            isCancelToShowInFuture = result.IsCancelToShowInFuture;
            return result.Result;
        }

        /// <summary>
        /// Same parameters as the DoShow that returns DoShowResult, without the out flag. Arguments
        /// passed through the dispatcher go in an object array, so an out value could not come back
        /// to the caller. The flag returns inside the result object instead. The method group
        /// DoShow binds to this delegate only through that overload.
        /// </summary>
        private delegate DoShowResult DoShowAction(
            string messageBoxText,
            string caption,
            MessageDialogButton button,
            MessageBoxImage icon,
            bool isShowCheck,
            Action additionalAction,
            string additionalInfo);

        /// <summary>
        /// Carries both outputs of one dialog back through Dispatcher.Invoke, which hands back a
        /// single object.
        /// </summary>
        private class DoShowResult
        {
            public bool IsCancelToShowInFuture { get; set; }
            public MessageDialogResult Result { get; set; }
        }

        /// <summary>
        /// Builds one view model and shows it modally on the current thread. It returns only after
        /// the window has closed. A fresh view model per call means no state carries over between
        /// dialogs.
        /// </summary>
        private static DoShowResult DoShow(
            string messageBoxText,
            string caption,
            MessageDialogButton button,
            MessageBoxImage icon,
            bool isShowCheck,
            Action additionalAction,
            string additionalInfo = null)
        {
            // When isShowCheck is false the check box is collapsed, not hidden, so it takes no
            // layout space. IsCancelToShowInFuture is still read back afterwards. Overloads
            // without an out parameter drop it.
            var messageDialogViewModel = new MessageDialogViewModel
            {
                DisplayName = caption,
                Text = messageBoxText,
                MessageDialogButton = button,
                MessageBoxImage = icon,
                CheckVisibility = isShowCheck ? Visibility.Visible : Visibility.Collapsed,
                AdditionalInfo = additionalInfo
            };
            // Subscribed only when given, so a null action adds no handler. The view model is
            // local to this call, so the subscription does not outlive the dialog.
            if (additionalAction != null)
                messageDialogViewModel.AdditionalActionExecuted += additionalAction;

            // The beep comes before the window opens. ShowDialog blocks until close, so a beep
            // after it would play only once the user had answered.
            PlayBeep(icon);

            var dialog = PopupDialog.CreateMinimized(messageDialogViewModel);
            dialog.WindowStyle = WindowStyle.SingleBorderWindow;
            // Must stay before ShowDialog. That call blocks until the dialog closes, so anything
            // placed after it would run only after the user's answer.
            ProgressBarDialog.Remove();
            dialog.ShowDialog();

            // Both values are read after ShowDialog has returned, so they reflect the state the
            // user left the dialog in.
            return new DoShowResult {IsCancelToShowInFuture = messageDialogViewModel.IsCancelToShowInFuture, Result = messageDialogViewModel.MessageDialogResult};
        }

        #endregion


        #region ShowInfo

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна по умолчанию, кнопку подтверждения OK и иконку с информационным сообщением.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowInfo(string messageBoxText)
        {
            // The Asterisk icon also selects the matching beep in PlayBeep.
            return Show(messageBoxText, string.Empty, MessageDialogButton.Ok, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна по умолчанию, кнопку подтверждения OK и иконку с информационным сообщением.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowInfo(string messageBoxText, out bool isCancelToShowInFuture)
        {
            // Same as ShowInfo(messageBoxText), plus the check box and its state on return.
            return Show(messageBoxText,
                string.Empty,
                MessageDialogButton.Ok,
                MessageBoxImage.Asterisk,
                true,
                out isCancelToShowInFuture,
                null);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопку подтверждения OK и иконку с информационным сообщением.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowInfo(
            string messageBoxText,
            string caption)
        {
            return Show(messageBoxText, caption, MessageDialogButton.Ok, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопку подтверждения OK и иконку с информационным сообщением.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowInfo(
            string messageBoxText,
            string caption,
            out bool isCancelToShowInFuture)
        {
            return Show(
                messageBoxText,
                caption,
                MessageDialogButton.Ok,
                MessageBoxImage.Asterisk,
                true,
                out isCancelToShowInFuture,
                null);
        }

        #endregion


        #region ShowWarning
        
        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна по умолчанию, кнопку подтверждения OK и иконку с предупреждением.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowWarning(string messageBoxText)
        {
            // The Exclamation icon also selects the matching beep.
            return Show(messageBoxText, string.Empty, MessageDialogButton.Ok, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна по умолчанию, кнопку подтверждения OK и иконку с предупреждением.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowWarning(string messageBoxText, out bool isCancelToShowInFuture)
        {
            return Show(messageBoxText,
                string.Empty,
                MessageDialogButton.Ok,
                MessageBoxImage.Exclamation,
                true,
                out isCancelToShowInFuture,
                null);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопку подтверждения OK и иконку с предупреждением.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowWarning(
            string messageBoxText,
            string caption)
        {
            return Show(messageBoxText, caption, MessageDialogButton.Ok, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопку подтверждения OK и иконку с предупреждением.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowWarning(
            string messageBoxText,
            string caption,
            out bool isCancelToShowInFuture)
        {
            return Show(
                messageBoxText,
                caption,
                MessageDialogButton.Ok,
                MessageBoxImage.Exclamation,
                true,
                out isCancelToShowInFuture,
                null);
        }

        #endregion


        #region ShowError

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна по умолчанию, кнопку подтверждения OK и иконку с сообщением об ошибке.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowError(string messageBoxText)
        {
            // The caption comes from the MessageDialogRes.Error resource instead of being empty.
            // Overloads that take a caption replace it.
            return Show(messageBoxText, MessageDialogRes.Error, MessageDialogButton.Ok, MessageBoxImage.Error);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна по умолчанию, кнопку подтверждения OK и иконку с сообщением об ошибке.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowError(string messageBoxText, out bool isCancelToShowInFuture)
        {
            return Show(messageBoxText,
                MessageDialogRes.Error,
                MessageDialogButton.Ok,
                MessageBoxImage.Error,
                true,
                out isCancelToShowInFuture,
                null);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопку подтверждения OK и иконку с сообщением об ошибке.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowError(
            string messageBoxText,
            string caption)
        {
            return Show(messageBoxText, caption, MessageDialogButton.Ok, MessageBoxImage.Error);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопку подтверждения OK и иконку с сообщением об ошибке.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowError(
            string messageBoxText,
            string caption,
            out bool isCancelToShowInFuture)
        {
            return Show(
                messageBoxText,
                caption,
                MessageDialogButton.Ok,
                MessageBoxImage.Error,
                true,
                out isCancelToShowInFuture,
                null);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна по умолчанию, кнопку подтверждения OK и иконку с сообщением об ошибке.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="additionalAction">события, выполняемое при нажатия на ссыку об отправлении отчета</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowError(string messageBoxText, Action additionalAction)
        {
            // Keeps the resource caption and adds the action link; the check box stays hidden.
            return Show(messageBoxText, MessageDialogRes.Error, MessageDialogButton.Ok,
                        MessageBoxImage.Error, additionalAction);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна по умолчанию, кнопку подтверждения OK и иконку с сообщением об ошибке.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <param name="additionalAction">события, выполняемое при нажатия на ссыку об отправлении отчета</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowError(string messageBoxText, out bool isCancelToShowInFuture, Action additionalAction)
        {
            // Resource caption, check box and action link together.
            return Show(messageBoxText, MessageDialogRes.Error, MessageDialogButton.Ok, MessageBoxImage.Error, true, out isCancelToShowInFuture, additionalAction);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопку подтверждения OK и иконку с сообщением об ошибке.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="additionalAction">события, выполняемое при нажатия на ссыку об отправлении отчета</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowError(string messageBoxText, string caption, Action additionalAction)
        {
            return Show(messageBoxText, caption, MessageDialogButton.Ok, MessageBoxImage.Error, additionalAction);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст сообщения, заголовок окна и кнопку подтверждения OK и иконку с сообщением об ошибке.
        /// </summary>
        /// <param name="messageBoxText">текст сообщения</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <param name="additionalAction">события, выполняемое при нажатия на ссыку об отправлении отчета</param>
        /// <returns>
        /// MessageDialogResult.OK: в случае нажатия на кнопку "OK"
        /// </returns>
        public static MessageDialogResult ShowError(
            string messageBoxText,
            string caption,
            out bool isCancelToShowInFuture, Action additionalAction)
        {
            return Show(
                messageBoxText,
                caption,
                MessageDialogButton.Ok,
                MessageBoxImage.Error,
                true,
                out isCancelToShowInFuture,
                additionalAction);
        }

        #endregion


        #region AskQuestion

        /// <summary>
        /// метод выводит окно, содержащее текст вопроса, заголовок окна по умолчанию, кнопки подтверждения YES и NO и иконку с вопросом.
        /// </summary>
        /// <param name="messageBoxText">текст вопроса</param>
        /// <returns>
        /// true: в случае нажатия на кнопку "YES"
        /// false: в случае нажатия на кнопку "NO"
        /// </returns>
        public static bool AskQuestion(string messageBoxText)
        {
            // Only Yes maps to true; No and every other result give false.
            return Show(messageBoxText, string.Empty, MessageDialogButton.YesNo, MessageBoxImage.Question) == MessageDialogResult.Yes;
        }

        /// <summary>
        /// метод выводит окно, содержащее текст вопроса, заголовок окна по умолчанию, кнопки подтверждения YES и NO и иконку с вопросом.
        /// </summary>
        /// <param name="messageBoxText">текст вопроса</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// true: в случае нажатия на кнопку "YES"
        /// false: в случае нажатия на кнопку "NO"
        /// </returns>
        public static bool AskQuestion(string messageBoxText, out bool isCancelToShowInFuture)
        {
            // Same mapping to bool, with the check box state returned separately.
            return Show(
                messageBoxText,
                string.Empty,
                MessageDialogButton.YesNo,
                MessageBoxImage.Question,
                true,
                out isCancelToShowInFuture,
                null) == MessageDialogResult.Yes;
        }

        /// <summary>
        /// метод выводит окно, содержащее текст вопроса, заголовок окна и кнопки подтверждения YES и NO и иконку с вопросом.
        /// </summary>
        /// <param name="messageBoxText">текст вопроса</param>
        /// <param name="caption">заголовок окна</param>
        /// <returns>
        /// true: в случае нажатия на кнопку "YES"
        /// false: в случае нажатия на кнопку "NO"
        /// </returns>
        public static bool AskQuestion(string messageBoxText, string caption)
        {
            return Show(messageBoxText, caption, MessageDialogButton.YesNo, MessageBoxImage.Question) == MessageDialogResult.Yes;
        }

        /// <summary>
        /// метод выводит окно, содержащее текст вопроса, заголовок окна и кнопки подтверждения YES и NO и иконку с вопросом.
        /// </summary>
        /// <param name="messageBoxText">текст вопроса</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// true: в случае нажатия на кнопку "YES"
        /// false: в случае нажатия на кнопку "NO"
        /// </returns>
        public static bool AskQuestion(
            string messageBoxText,
            string caption,
            out bool isCancelToShowInFuture)
        {
            return Show(
                messageBoxText,
                caption,
                MessageDialogButton.YesNo,
                MessageBoxImage.Question,
                true,
                out isCancelToShowInFuture,
                null) == MessageDialogResult.Yes;
        }

        /// <summary>
        /// метод выводит окно, содержащее текст вопроса, заголовок окна и кнопки, которые необходимо использовать, и иконку с вопросом.
        /// </summary>
        /// <param name="messageBoxText">текст вопроса</param>
        /// <param name="buttons">кнопки подтвержения</param>
        /// <returns>
        /// результат, соответствующий нажатой кнопке
        /// </returns>
        public static MessageDialogResult AskQuestion(string messageBoxText, MessageDialogButton buttons)
        {
            // The caller chooses the buttons, so the raw result is returned instead of a bool. The
            // icon and beep stay Question.
            return Show(messageBoxText, string.Empty, buttons, MessageBoxImage.Question);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст вопроса, заголовок окна и кнопки, которые необходимо использовать, и иконку с вопросом.
        /// </summary>
        /// <param name="messageBoxText">текст вопроса</param>
        /// <param name="buttons">кнопки подтвержения</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// результат, соответствующий нажатой кнопке
        /// </returns>
        public static MessageDialogResult AskQuestion(string messageBoxText, MessageDialogButton buttons, out bool isCancelToShowInFuture)
        {
            // Raw result plus check box state, for question dialogs with more than two answers.
            return Show(messageBoxText, string.Empty, buttons, MessageBoxImage.Question, true, out isCancelToShowInFuture, null);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст вопроса, заголовок окна и кнопки, которые необходимо использовать, и иконку с вопросом.
        /// </summary>
        /// <param name="messageBoxText">текст вопроса</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="buttons">кнопки подтвержения</param>
        /// <returns>
        /// результат, соответствующий нажатой кнопке
        /// </returns>
        public static MessageDialogResult AskQuestion(string messageBoxText, string caption, MessageDialogButton buttons)
        {
            return Show(messageBoxText, caption, buttons, MessageBoxImage.Question);
        }

        /// <summary>
        /// метод выводит окно, содержащее текст вопроса, заголовок окна и кнопки, которые необходимо использовать, и иконку с вопросом.
        /// </summary>
        /// <param name="messageBoxText">текст вопроса</param>
        /// <param name="caption">заголовок окна</param>
        /// <param name="buttons">кнопки подтвержения</param>
        /// <param name="isCancelToShowInFuture">true, если был выбран вариант не показывать больше (только в случае isShowCheck = true)</param>
        /// <returns>
        /// результат, соответствующий нажатой кнопке
        /// </returns>
        public static MessageDialogResult AskQuestion(string messageBoxText, string caption, MessageDialogButton buttons, out bool isCancelToShowInFuture)
        {
            return Show(messageBoxText, caption, buttons, MessageBoxImage.Question, true, out isCancelToShowInFuture, null);
        }

        #endregion

        /// <summary>
        /// Maps the icon to a system beep. MessageBoxImage aliases share numbers with these cases:
        /// Hand and Stop equal Error, Warning equals Exclamation, Information equals Asterisk. They
        /// therefore beep the same way. None, and any value without a case, plays nothing, since
        /// there is no default branch.
        /// </summary>
        private static void PlayBeep(MessageBoxImage image)
        {
            switch(image)
            {
            case MessageBoxImage.None:
                break;
            case MessageBoxImage.Error:
                MessageBeep((uint)MessageBoxImage.Error);
                break;
            case MessageBoxImage.Question:
                MessageBeep((uint)MessageBoxImage.Question);
                break;
            case MessageBoxImage.Exclamation:
                MessageBeep((uint)MessageBoxImage.Exclamation);
                break;
            case MessageBoxImage.Asterisk:
                MessageBeep((uint)MessageBoxImage.Asterisk);
                break;
            }
        }

        #endregion
    }
}
