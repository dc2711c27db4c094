using System;

namespace ControlLibrary.Popups.MessageBox
{
    /// <summary>
    /// The buttons a MessageDialog shows; flags, so one value can show several.
    /// </summary>
    [Flags]
    public enum MessageDialogButton
    {
        Ok = 1,
        Yes = 2,
        No = 4,
        Cancel = 8,
        YesToAll = 16,
        NoToAll = 32,
        YesNo = Yes | No
    }
}
