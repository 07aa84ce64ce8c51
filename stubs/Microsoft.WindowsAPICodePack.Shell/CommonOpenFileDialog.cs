// Stand-in for Microsoft.WindowsAPICodePack.Shell (not served here): CommonOpenFileDialog, handed on
// to the Windows Forms folder dialog (IsFolderPicker) or open file dialog.
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        /// <summary>
        /// The chosen folder or file; null until a choice was confirmed.
        /// </summary>
        public string FileName { get; private set; }

        public string InitialDirectory { get; set; }

        public bool IsFolderPicker { get; set; }

        public bool Multiselect { get; set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var folderDialog = new FolderBrowserDialog { SelectedPath = InitialDirectory ?? string.Empty })
                {
                    if (folderDialog.ShowDialog() != DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = folderDialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }

            using (var fileDialog = new OpenFileDialog { InitialDirectory = InitialDirectory ?? string.Empty, Multiselect = Multiselect })
            {
                if (fileDialog.ShowDialog() != DialogResult.OK)
                    return CommonFileDialogResult.Cancel;
                FileName = fileDialog.FileName;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
