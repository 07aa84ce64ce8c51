using System.Collections.ObjectModel;
using System.Linq;
using Api.Enums.SUT;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.UI;
using Shared.Enums.SUT;
using Shared.Util;
using Shared.ViewModel;

namespace GARDENOR.AnalyzeMain.Utils
{
    /// <summary>
    /// The config files and batch files of one Creo project, read once from its application when
    /// the project information page opens.
    /// </summary>
    public class GTProjectDetailViewModel : GTBindableBaseNoValidation
    {
        /// <summary>
        /// The order in which the appender writes the layers; the sup layers follow.
        /// </summary>
        private static readonly GTConfigProType[] ConfigTypes =
        {
            GTConfigProType.Global, GTConfigProType.Searchmode, GTConfigProType.Unit, GTConfigProType.UnitSearchmode,
            GTConfigProType.Project, GTConfigProType.ProjectSearchmode, GTConfigProType.UserFolder,
            GTConfigProType.UserSearchmode, GTConfigProType.User, GTConfigProType.GlobalSup,
            GTConfigProType.SearchmodeSup, GTConfigProType.ProjectSup, GTConfigProType.ProjectSearchmodeSup
        };

        public ObservableCollection<GTProjectDetail> Batches { get; } = new ObservableCollection<GTProjectDetail>();

        public ObservableCollection<GTConfgProDetail> ConfigPros { get; } = new ObservableCollection<GTConfgProDetail>();

        public GTProjectDetailViewModel(GTCreoInfoViewModel model)
        {
            // Without a live project both lists stay empty.
            if (!model.Prj.TryGetTarget(out var prj)) return;

            foreach (var type in ConfigTypes)
            {
                // Unit layers hold one list per unit folder.
                var lists = type == GTConfigProType.Unit || type == GTConfigProType.UnitSearchmode
                    ? prj.App.GetUnitCproViewModel(type).Select(x => x.Value)
                    : new[] { prj.App.GetCproViewModel(type) };
                foreach (var info in lists.SelectMany(x => x))
                    ConfigPros.Add(new GTConfgProDetail(info.Cpro, type.ToString(), info.EnabledConfig));
            }

            AddBatches(prj, "Prestart Batch", "prestart_", "Prestart_");
            AddBatches(prj, "Start Batch", "start_", "Start_");
            if (GTGlobals.SystemEnv.EnableStopBatches == GTYesNo.Yes)
                AddBatches(prj, "Stop Batch", "stop_", "Stop_");
        }

        /// <summary>
        /// Lists the batches in the order they run: standard, units, project, user.
        /// </summary>
        private void AddBatches(GTCreoProject prj, string type, string prefix, string alterPrefix)
        {
            prj.App.GetPreStartBatches(GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir),
                prj.Prj.TbxSearchMode == GTTbxSearchMode.Yes, prefix, alterPrefix,
                out var standardFiles, out var unitFiles, out var userFiles, out var projectFiles);
            foreach (var file in standardFiles.Concat(unitFiles).Concat(projectFiles).Concat(userFiles))
                Batches.Add(new GTProjectDetail(file, type));
        }
    }
}
