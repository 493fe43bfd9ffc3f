using System.Windows;
using System.Windows.Controls;

namespace VELTATIA.widget
{
    /// <summary>
    /// OK is 0, the default.
    /// </summary>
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

    /// <summary>
    /// None is 0, so an unset result reads as None.
    /// </summary>
    public enum CustomMessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        Understood
    }
}
