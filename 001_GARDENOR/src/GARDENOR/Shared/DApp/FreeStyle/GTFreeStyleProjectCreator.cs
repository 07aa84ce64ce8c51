/*
 * Creates free-style projects by copying a template or starting blank. Both paths probe the
 * database for a free name, save a filled DTO and hand the saved DTO to the builder. Copy returns
 * the built project, while CreateNew runs only after the advanced-extensions license dialog is
 * confirmed and then broadcasts a project-changed message on the UI thread.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Core.DApp.FreeStyle.Builder;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Generic;
using Shared;
using Shared.DApp.Generic;
using Shared.Messages;

namespace GARDENOR.Shared.DApp.FreeStyle
{
    ///<inheritdoc/>
    internal class GTFreeStyleProjectCreator : GTAbstractProjectCreator<GTFreeStyleProjectBuilder, GTFreeStyleProjectDto>
    {
        public GTFreeStyleProjectCreator() : base(new GTFreeStyleProjectBuilder()) {}

        public override IGTGenericProject Copy(object tpl)
        {
            // A template that is not a free-style DTO is replaced by an empty DTO, so the copy is
            // built from default values.
            var p = tpl as GTFreeStyleProjectDto ?? new GTFreeStyleProjectDto();

            var a = "Copy of";
            var name = $"{a} {p.ProjectName}";

            var count = 1;
            // Tries "Copy of X", then "Copy (1) of X", "Copy (2) of X" and so on until the
            // database accepts the name.
            while (!((IGTDataBaseRead) GTDataBase.GetInstance()).CheckFreeStyleProjectName(name, true))
            {
                a = $"Copy ({count}) of";
                name = $"{a} {p.ProjectName}";
                ++count;
            }

            // Copies every listed field from the source except ProjectName; DisplayName keeps the
            // source's value.
            var dto = new GTFreeStyleProjectDto
            {
                Comment = p.Comment,
                DataDir = p.DataDir,
                DisplayName = p.DisplayName,
                Executable = p.Executable,
                Hidden = p.Hidden,
                Locked = p.Locked,
                ProjectDir = p.ProjectDir,
                ProjectName = name,
                UseProjectGroup = p.UseProjectGroup,
                WorkingDir = p.WorkingDir,
                SortPos = p.SortPos,
            };

            // The builder gets the DTO returned by the save, not the local one.
            GTFreeStyleProjectDto value = GTDataBase.GetInstance().SaveFreeStyleProject(dto);

            return Builder.CreateOne(value);
        }

        public override void CreateNew(GTProjectGroup group)
        {
            GTGlobals.CheckAdvancedExtensions("Global_Lic_Warning",
                "Global_Lic_Warning_App",
                ret =>
                {
                    // Any answer other than Affirmative cancels creation without touching the
                    // database.
                    if (ret != MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative)
                        return;

                    var name = "New Project";
                    var count = 1;
                    // Names run "New Project", "New Project (1)", "New Project (2)" until one is
                    // accepted.
                    while (!((IGTDataBaseRead) GTDataBase.GetInstance()).CheckFreeStyleProjectName(name, true))
                    {
                        name = $"New Project ({count})";
                        ++count;
                    }

                    var dto = new GTFreeStyleProjectDto
                    {
                        ProjectName = name,
                        DisplayName = name,
                        Comment = "New Project",
                        DataDir = string.Empty,
                        Executable = string.Empty,
                        Hidden = false,
                        Locked = false,
                        ProjectDir = string.Empty,
                        UseProjectGroup = false,
                        WorkingDir = string.Empty,
                        SortPos = -1,
                    };

                    GTFreeStyleProjectDto value = GTDataBase.GetInstance().SaveFreeStyleProject(dto);

                    Builder.CreateOne(value);
                    // Sends directly when already on the UI thread, otherwise queues the send to
                    // the dispatcher.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(new GTProjectChangedMessage()));
                }
            );
        }
    }
}
