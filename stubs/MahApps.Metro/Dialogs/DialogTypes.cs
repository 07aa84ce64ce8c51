// Stand-in for MahApps.Metro (not served here): the settings and results of the message dialogs.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative,
        AffirmativeAndNegativeAndSingleAuxiliary
    }

    public enum MessageDialogResult
    {
        Canceled,
        Negative,
        Affirmative,
        FirstAuxiliary
    }

    public enum MetroDialogColorScheme
    {
        Theme,
        Accented
    }

    /// <summary>
    /// Button texts and looks of a dialog. The message boxes of this stand-in show the system's
    /// button texts, so only the choice of buttons matters.
    /// </summary>
    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "OK";

        public bool AnimateHide { get; set; } = true;

        public bool AnimateShow { get; set; } = true;

        public MetroDialogColorScheme ColorScheme { get; set; } = MetroDialogColorScheme.Theme;

        public string FirstAuxiliaryButtonText { get; set; }

        public string NegativeButtonText { get; set; } = "Cancel";
    }
}
