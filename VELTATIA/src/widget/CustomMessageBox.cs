/*
 * Defines the button sets, icons and results for the panel's message boxes, plus static helpers
 * that each pass one fixed button and icon choice to MessageBoxWindow.Show and return whatever it
 * reports.
 */
using System.Windows;
using System.Windows.Controls;

namespace VELTATIA.widget
{
    public enum CustomMessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel
    }

    public enum CustomMessageBoxIcon
    {
        None,
        Error,
        Question,
        Warning,
        Info
    }

    public enum CustomMessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        Understood
    }

    /// <summary>
    /// The panel's message boxes, each shown modally through MessageBoxWindow.
    /// </summary>
    public static class CustomMessageBox
    {
        /// <summary>
        /// Info icon with a lone OK button; the final false leaves the check box out.
        /// </summary>
        public static CustomMessageBoxResult ShowOk(string messageBoxText, string caption)
        {
            return MessageBoxWindow.Show(messageBoxText, caption, CustomMessageBoxButton.OK, CustomMessageBoxIcon.Info, false);
        }

        /// <summary>
        /// Question icon, since the caller must choose; the returned value tells which button
        /// closed the box.
        /// </summary>
        public static CustomMessageBoxResult ShowOkCancel(string messageBoxText, string caption)
        {
            return MessageBoxWindow.Show(messageBoxText, caption, CustomMessageBoxButton.OKCancel, CustomMessageBoxIcon.Question, false);
        }

        /// <summary>
        /// OK gives OK only once "do not show again" is ticked; the × gives Cancel.
        /// </summary>
        public static CustomMessageBoxResult ShowWithCheckBox(string messageBoxText, string caption)
        {
            // Same button and icon as ShowOk; only the final true flag differs, and it is what
            // adds the check box.
            return MessageBoxWindow.Show(messageBoxText, caption, CustomMessageBoxButton.OK, CustomMessageBoxIcon.Info, true);
        }
    }
}
