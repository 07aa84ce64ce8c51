/*
 * Creates and copies Creo projects on top of GTAbstractProjectCreator. It uses the GTDataBase
 * singleton to check names and save, and the GTCreoProjectBuilder passed to the base to turn a
 * saved GTCreoProjectDto into a project object. Both paths first search for a free name, then save
 * the DTO, then build from the saved result. Copy saves the copy with its environment and PSF
 * settings first, and only then asks the user through the messenger whether project group settings
 * should be copied too. CreateNew announces the new project with a GTProjectChangedMessage on the
 * UI thread.
 */
using System.Collections.Concurrent;
using Api.Enums.SUT;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Core.DApp.Creo.Builder;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Generic;
using Shared.DB.Enums;
using MahApps.Metro.Controls.Dialogs;
using Shared.DApp.Generic;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.Messages;

namespace GARDENOR.Shared.DApp.Creo
{
    public class GTCreoProjectCreator : GTAbstractProjectCreator<GTCreoProjectBuilder, GTCreoProjectDto>
    {
        public GTCreoProjectCreator() : base(new GTCreoProjectBuilder())
        {
        }

        public override IGTGenericProject Copy(object tpl)
        {
            // A tpl that is null or not a GTCreoProjectDto is replaced by an empty DTO, so the
            // copy is built from default values.
            var template = tpl as GTCreoProjectDto ?? new GTCreoProjectDto();
            var newProject=CopyProject(template);
            // The question is sent only when the template uses groups. newProject is already saved
            // at this point, so the callback only adds group settings onto it; any answer other
            // than Affirmative leaves the copy without them.
            if (template.BlnUseGroups)
                Messenger.Default.Send(new GTAskUserMessage("Copy_Project_WithProjectgroups_Title",
                    "Copy_Project_WithProjectgroups_Text",
                    MessageDialogStyle.AffirmativeAndNegative, ret =>
                    {
                        if (ret == MessageDialogResult.Affirmative)
                            CopyWithProjectgroup(template,newProject);
                    },
                    GTAskUserMessage.YesNoDialogSettings));
            return newProject;
        }

        public override void CreateNew(GTProjectGroup group)
        {
            // Probes names until CheckProjectName accepts one: "New Project", then "New Project
            // (1)", "New Project (2)" and so on; count starts at 1, so the first suffix is (1).
            var i1 = "New Project";
            int count = 1;
            while (!GTDataBase.GetInstance().CheckProjectName(i1, true))
            {
                i1 = $"New Project ({count})";
                count++;
            }

            var newProject = GenerateNewProject(group, i1);
            // The builder receives the DTO returned by SaveProject, not the unsaved newProject.
            Builder.CreateOne(GTDataBase.GetInstance().SaveProject(newProject));
            
            //das Messaging wird benötigt um die Treeansicht zu aktualisieren wenn von aussen (vs Erweiterung) ein neues Projekt erstellt wird.
            DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(new GTProjectChangedMessage()));
        }

        /// <summary>
        /// Builds an unsaved DTO whose name is used both as project name and as TxtApplProiName,
        /// and whose TxtCreoappid is the group's Pos, so group must not be null. Most options are
        /// null, empty or Inherit, and the project is neither locked, hidden nor group-based.
        /// </summary>
        public static GTCreoProjectDto GenerateNewProject(GTProjectGroup group,string newName)
        { 
            return new GTCreoProjectDto
            {
                TxtProjectName = newName,
                TxtApplprojectdir = string.Empty,
                TxtApplProiName = newName,
                TxtSutData = "",
                TxtComment = "",
                TxtCreoappid = group.Pos.ToString(),
                TxtProeDir = null,
                TxtProeKey = "parametric.psf",
                TxtProeUserDir = null,
                TxtLangId = null,
                TxtToolboxConfigFileName = null,
                BlnLocked = false,
                BlnToolbox = GTYesNo.Inherit,
                TxtProePathId = 12.ToString(),
                TbxConfig = null,
                SutSyncProekeys = GTYesNo.Inherit,
                BlnHidden = false,
                BlnUseGroups = false,
                TbxSearchMode = GTTbxSearchMode.Inherit,
                SutWcSrvName = null,
                SutWcSrvUrl = null,
                SutWcContext = null,
                SutWcContextType = GTSutWcContextType.Inherit,
                SutWcWs = null,
                PtcWfRoot = null,
                PtcWfCache = null,
                CreoAgentHome = null,
                SutAutoReg = GTYesNo.Inherit,
                SutAutoRen = GTYesNo.Inherit,
                SutWcSetOnline = GTYesNo.Inherit,
                SutDtoolsUserDir = null,
                TbxAdmin = GTYesNo.Inherit
            };
        }
        
        /// <summary>
        /// The order matters: the copy is saved first because the environment and PSF settings are
        /// copied by project id, from template.IntProjectId to the id the save produced. Only then
        /// is the saved DTO handed to the builder.
        /// </summary>
        private IGTGenericProject CopyProject(GTCreoProjectDto template)
        {
            GTDataBase.GetInstance().GetProjects(); // workaround for query lost

            // Free-name search: for TxtApplProiName "Base" it tries "Copy of Base", then "Copy (1)
            // of Base", "Copy (2) of Base"; only the prefix that passed is handed on to the static
            // CopyProject.
            var prefix = "Copy of";
            var newProjectName = $"{prefix} {template.TxtApplProiName}";
            var count = 1;
            while (!GTDataBase.GetInstance().CheckProjectName(newProjectName, true))
            {
                prefix = $"Copy ({count}) of";
                newProjectName = $"{prefix} {template.TxtApplProiName}";
                count++;
            }

            var newProject=CopyProject(template,prefix);
            var saved = GTDataBase.GetInstance().SaveProject(newProject);
            GTDataBase.GetInstance().CopyProjectEnvSettings(template.IntProjectId, saved.IntProjectId);
            GTDataBase.GetInstance().CopyProjectPsfSettings(template.IntProjectId, saved.IntProjectId,GTAccessGroupType.Project);
            return Builder.CreateOne(saved);
            
        }
        
        /// <summary>
        /// Copies field by field into a fresh, unsaved DTO. Only TxtProjectName changes, getting
        /// prefix and a space in front, so prefix "Copy of" and name "Base" give "Copy of Base".
        /// IntProjectId and any member not listed keep their defaults, so the copy carries no id of
        /// the template.
        /// </summary>
        public static GTCreoProjectDto CopyProject(
            GTCreoProjectDto template, string prefix)
        {
           return new GTCreoProjectDto()
            {
                TxtProjectName = $"{prefix} {template.TxtProjectName}",
                BlnHidden = template.BlnHidden,
                BlnLocked = template.BlnLocked,
                BlnToolbox = template.BlnToolbox,
                BlnUseGroups = template.BlnUseGroups,
                CreoAgentHome = template.CreoAgentHome,
                DefaultLicBorrowDuration = template.DefaultLicBorrowDuration,
                ExternStartCmd = template.ExternStartCmd,
                ExternStartCmdArgs = template.ExternStartCmdArgs,
                HighestShipCode = template.HighestShipCode,
                LowestShipCode = template.LowestShipCode,
                MaxLicBorrowDuration = template.MaxLicBorrowDuration,
                PsfAggregationType = template.PsfAggregationType,
                PtcDefaultLicServer = template.PtcDefaultLicServer,
                PtcDefaultLicServerBehavior = template.PtcDefaultLicServerBehavior,
                PtcWfCache = template.PtcWfCache,
                PtcWfRoot = template.PtcWfRoot,
                SortPos = template.SortPos,
                SutAutoReg = template.SutAutoReg,
                SutAutoRen = template.SutAutoRen,
                SutDtoolsUserDir = template.SutDtoolsUserDir,
                SutSyncProekeys = template.SutSyncProekeys,
                SutWcContext = template.SutWcContext,
                SutWcContextType = template.SutWcContextType,
                SutWcSetOnline = template.SutWcSetOnline,
                SutWcSrvName = template.SutWcSrvName,
                SutWcSrvUrl = template.SutWcSrvUrl,
                SutWcWs = template.SutWcWs,
                SyncBeforeProjectStart = template.SyncBeforeProjectStart,
                TbxAdmin = template.TbxAdmin,
                TbxConfig = template.TbxConfig,
                TbxSearchMode = template.TbxSearchMode,
                TxtApplProiName = template.TxtApplProiName,
                TxtApplprojectdir = template.TxtApplprojectdir,
                TxtComment = template.TxtComment,
                TxtCreoappid = template.TxtCreoappid,
                TxtLangId = template.TxtLangId,
                TxtProeDir = template.TxtProeDir,
                TxtProeKey = template.TxtProeKey,
                TxtProePathId = template.TxtProePathId,
                TxtProeUserDir = template.TxtProeUserDir,
                TxtProjectImage = template.TxtProjectImage,
                TxtSutData = template.TxtSutData,
                TxtToolboxConfigFileName = template.TxtToolboxConfigFileName,
                UseExternStart = template.UseExternStart
            };
        }

        /// <summary>
        /// Copies the template's project group settings for project type Creo onto the copy,
        /// addressed by the template's IntProjectId and the new project's Id; it is called only
        /// from the dialog callback in Copy.
        /// </summary>
        private static void CopyWithProjectgroup(GTCreoProjectDto template,IGTGenericProject newProject)
        {
            GTDataBase.GetInstance().CopyProjectGroupSettings(template.IntProjectId, newProject.Id,
                GTProjectType.Creo);
        }
    }
}
