/*
 * Holds display values for a free-style project, all computed once in the constructor from the
 * project, its app and its stored DTO. Only the error and warning members raise change
 * notifications through SetProperty; the rest are plain properties, and setting changes and data
 * fetches do nothing.
 */
using GARDENOR.Core.DApp.FreeStyle;
using GARDENOR.Shared.DApp.Generic.ViewModel;

namespace GARDENOR.Shared.DApp.FreeStyle.UI
{
    public class GTFreeStyleInfoViewModel : GTGenericInfoViewModel
    {
        private string _errorMsg;

        private bool _hasErrors;

        private bool _hasWarnings;

        private string _warningMsg;

        public string DataDir { get; set; }

        public string Dir { get; set; }

        public string ErrorMsg
        {
            get => _errorMsg;
            set => SetProperty(ref _errorMsg, value);
        }

        public string Executable { get; set; }

        public bool HasErrors
        {
            get => _hasErrors;
            set => SetProperty(ref _hasErrors, value);
        }

        public bool HasWarnings
        {
            get => _hasWarnings;
            set => SetProperty(ref _hasWarnings, value);
        }

        public string Information { get; set; }
        public string Name { get; set; }
        public GTFreeStyleProject Prj { get; }
        public string ProjectDir { get; set; }

        public override int SortPos { get; set; }

        public string WarningMsg
        {
            get => _warningMsg;
            set => SetProperty(ref _warningMsg, value);
        }

        public string WorkingDir { get; set; }

        public GTFreeStyleInfoViewModel(GTFreeStyleProject prj) : base(prj.SysEnv.UserConfigDir)
        {
            Prj = prj;
            // A null execution file or data dir becomes an empty string before
            // ResolveSutEnvSetting is applied.
            Executable = GTFreeStyleProject.ResolveSutEnvSetting(prj.App.GetExecutionFile() ?? "", Prj);
            Name = Prj.Prj.DisplayName;
            // Dir holds the definition's GetExecFile result, while WorkingDir holds the app's
            // execution dir.
            Dir = Prj.App.AppDefinition.GetExecFile();
            DataDir = GTFreeStyleProject.ResolveSutEnvSetting(Prj.Prj.DataDir ?? "", Prj);
            ProjectDir = Prj.Prj.ProjectDir;
            WorkingDir = Prj.App.GetExecutionDir();
            Information = Prj.Prj.Comment;
            // Both messages read the same ErrorObject.Error text; each is filled only when its
            // flag is set and an error object exists, otherwise it is empty.
            ErrorMsg = Prj.ErrorObject != null && Prj.HasErrors ? Prj.ErrorObject.Error : "";
            WarningMsg = Prj.ErrorObject != null && Prj.HasWarnings ? Prj.ErrorObject.Error : "";
            HasErrors = Prj.HasErrors;
            HasWarnings = Prj.HasWarnings;
        }

        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
        }

        public override void FetchData(long id)
        {
        }
    }
}
