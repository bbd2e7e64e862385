namespace RENVINIX.Atlas.Api.Presentation.Dialogs
{
    /// <summary>
    ///     This is a copy of WinForm's DialogResult enum.
    ///     Winforms was removed from most of atlas.
    /// </summary>
    /// <remarks>https://referencesource.microsoft.com/#system.windows.forms/winforms/managed/system/winforms/DialogResult.cs,88bdf144ed74ff4e </remarks>
    public enum DialogResult
    {
        // Nothing is returned from the dialog box.This means that the modal 
        // dialog continues running.
        None = 0,

        // The dialog box return value is OK (usually sent from a button labeled OK).
        OK = 1,

        // The dialog box return value is Cancel (usually sent from a button labeled Cancel).
        Cancel = 2,

        // The dialog box return value is Yes (usually sent from a button labeled Yes).
        Yes = 6,

        // The dialog box return value is No (usually sent from a button labeled No).
        No = 7,

        Ok = OK,
    }
}
