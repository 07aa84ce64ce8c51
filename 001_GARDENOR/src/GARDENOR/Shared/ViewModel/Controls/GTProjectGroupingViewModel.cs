/*
 * Lets the user pick, reorder and illustrate project groupings, and filters the project list to
 * match the chosen grouping. Groupings are read from the database and split into custom ones (type
 * below 100) and automatic ones (100 and up). Either selection property feeds CurrentGrouping,
 * which rebuilds FilterFunc and broadcasts the grouping id. Drag and drop either renumbers the
 * groupings or renumbers the projects inside the current grouping, saves the new positions and
 * sends a sort-changed message. The image command opens a file dialog, copies the chosen picture
 * into the project image folder and stores its file name on the current grouping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.IO;
using GalaSoft.MvvmLight.Ioc;
using GongSolutions.Wpf.DragDrop;
using GARDENOR.Core;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Core.DApp.FreeStyle;
using GARDENOR.Shared.DApp;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Microsoft.Win32;
using MahApps.Metro.Controls.Dialogs;
using Shared.DApp.Generic;
using Shared.DB.Model;
using Shared.Enums;
using Shared.Enums.SUT;
using Shared.Messages;
using Shared.Util;
using Shared.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace GARDENOR.Shared.ViewModel.Controls
{
    #pragma warning disable 1591
    /// <summary>
    /// Acts as the drop handler for both the grouping list and the project list, telling the two
    /// apart by the type of the dragged item.
    /// </summary>
    public class GTProjectGroupingViewModel : GTBindableBaseNoValidation, IGTHasFetch, IDropTarget
    {
        private readonly GTProjectRegistry _registry;
        private System.Collections.ObjectModel.ObservableCollection<GTProjectGroupingDto> _autoProjectGroups;
        private GTProjectGroupingDto _currentAutoProjectGrouping;
        private GTProjectGroupingDto _currentGrouping;
        private GTProjectGroupingDto _currentProjectGrouping;
        private System.Collections.ObjectModel.ObservableCollection<IGTGenericProject> _prjList;
        private System.Collections.ObjectModel.ObservableCollection<GTProjectGroupingDto> _projectGroups;
        private IGTGenericProject _selectedPrj;
        private ICommand _txTBoxButtonCmdWithParameter;

        public ObservableCollection<GTProjectGroupingDto> AutoProjectGroups
        {
            get { return _autoProjectGroups; }
            set { SetProperty(ref _autoProjectGroups, value); }
        }

        public GTProjectGroupingDto CurrentAutoProjectGrouping
        {
            get { return _currentAutoProjectGrouping; }
            set
            {
                SetProperty(ref _currentAutoProjectGrouping, value);
                // Both selection properties write through to CurrentGrouping, so whichever list
                // was clicked last decides the active grouping.
                CurrentGrouping = value;
            }
        }

        public GTProjectGroupingDto CurrentGrouping
        {
            get { return _currentGrouping; }
            set
            {
                // SetProperty returns false when the value is unchanged, so reselecting the same
                // grouping neither rebuilds the filter nor sends the message again.
                if (!SetProperty(ref _currentGrouping, value)) return;
                FilterProjects();
                if (value != null)
                    Messenger.Default.Send(new GTGroupingSelectionChanged(_currentGrouping.IntId));
            }
        }

        public GTProjectGroupingDto CurrentProjectGrouping
        {
            get { return _currentProjectGrouping; }
            set
            {
                SetProperty(ref _currentProjectGrouping, value);
                CurrentGrouping = value;
            }
        }

        /// <summary>
        /// Replaced by FilterProjects on each grouping change, and takes the project object to
        /// test, not its id.
        /// </summary>
        public Func<object, bool> FilterFunc { get; private set; }

        public ObservableCollection<IGTGenericProject> PrjList
        {
            get { return _prjList; }
            set { SetProperty(ref _prjList, value); }
        }

        public ObservableCollection<GTProjectGroupingDto> ProjectGroups
        {
            get { return _projectGroups; }
            set { SetProperty(ref _projectGroups, value); }
        }

        public IGTGenericProject SelectedPrj
        {
            get { return _selectedPrj; }
            set { SetProperty(ref _selectedPrj, value); }
        }

        public ICommand TextBoxButtonCmdWithParameter
        {
            get
            {
                // The command is built once on first access and then reused.
                return _txTBoxButtonCmdWithParameter ?? (_txTBoxButtonCmdWithParameter = new GTSimpleCommand
                {
                    CanExecuteDelegate = x => true,
                    ExecuteDelegate = x =>
                    {
                        // Only the parameter's type is checked; its string value plays no part in
                        // ChangeImage.
                        if (!(x is string)) return;
                        ChangeImage();
                    }
                });
            }
        }

        public GTProjectGroupingViewModel()
        {
            // The collections must exist before FetchData and LoadProjects, which clear and refill
            // them rather than create them.
            AutoProjectGroups = new ObservableCollection<GTProjectGroupingDto>();
            ProjectGroups = new ObservableCollection<GTProjectGroupingDto>();
            _registry = SimpleIoc.Default.GetInstance<GTProjectRegistry>();
            PrjList = new ObservableCollection<IGTGenericProject>();
            FetchData();
            LoadProjects();
            // Assigning CurrentGrouping here builds the first filter and sends the first selection
            // message; First throws if the database holds no custom grouping.
            CurrentGrouping = ProjectGroups.First();
        }

        public void DragOver(IDropInfo dropInfo)
        {
            // Every drag is accepted as an insert-and-move, whatever the payload; Drop then
            // ignores payloads that are neither a grouping nor a project.
            dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            dropInfo.Effects = DragDropEffects.Move;
        }

        public void Drop(IDropInfo dropInfo)
        {
            var group = dropInfo.Data as GTProjectGroupingDto;
            if (group != null)
            {
                DoDrop(group, dropInfo);
                return;
            }

            var prj = dropInfo.Data as IGTGenericProject;
            if (prj != null)
            {
                DoDrop(prj, dropInfo);
            }
        }

        public void FetchData()
        {
            // Both lists are emptied first, so calling this again reloads them instead of adding
            // duplicates.
            ProjectGroups.Clear();
            AutoProjectGroups.Clear();
            // Custom groupings are those with GroupType below 100; ties in Pos are broken by Name
            // and then IntId, which is the same order DoDrop uses.
            var custom =
                GTDataBase.GetInstance().GetProjectGrouping().Where(x => (int) x.GroupType < 100).OrderBy(
                    x => x.Pos).ThenBy(x => x.Name).ThenBy(x => x.IntId);
            foreach (var el in custom)
            {
                ProjectGroups.Add(el);
            }
            var auto =
                GTDataBase.GetInstance().GetProjectGrouping().Where(x => (int)x.GroupType >= 100).OrderBy(
                    x => x.Pos).ThenBy(x => x.Name).ThenBy(x => x.IntId);
            foreach (var el in auto)
            {
                AutoProjectGroups.Add(el);
            }
            // Raised explicitly even though the collections notify on Add, so bindings that watch
            // the properties themselves also refresh.
            RaisePropertyChanged(nameof(ProjectGroups));
            RaisePropertyChanged(nameof(AutoProjectGroups));
        }

        public void CreateNew()
        {
            var newEntity = GTDataBase.GetInstance().CreateProjectGrouping();
            FetchData();
            // The new grouping is looked up in the reloaded list by IntId, so the selected object
            // is the one ProjectGroups holds.
            CurrentProjectGrouping = ProjectGroups.First(x => x.IntId == newEntity.IntId);
        }

        public void LoadProjects()
        {
            PrjList.Clear();
            foreach (var el in _registry)
            {
                PrjList.Add(el);
            }
        }

        public void OnDelete(GTProjectGroupingDto key)
        {
            if (key == null) return;
            GTDataBase.GetInstance().DeleteProjectGrouping(key);
            FetchData();
            // If the deleted grouping was the selected one, selection falls back to the first
            // remaining custom grouping.
            if (!ProjectGroups.Contains(CurrentGrouping))
                CurrentGrouping = ProjectGroups.First();
        }

        private void ChangeImage()
        {
            // Receives an empty string when the dialog is cancelled or the folder cannot be
            // created.
            CurrentGrouping.Image = OpenFileDialogForImg();
        }

        private void DoDrop(GTProjectGroupingDto sourceItem, IDropInfo dropInfo)
        {
            // Pos is treated as the item's current index, and removing the item shifts later slots
            // down by one. Example: with A,B,C,D at Pos 0 to 3, dropping B at InsertIndex 3 gives
            // 2; after removal [A,C,D], inserting at 2 yields A,C,B,D.
            var insertIndex = dropInfo.InsertIndex > sourceItem.Pos ? dropInfo.InsertIndex - 1 : dropInfo.InsertIndex;
            var targetList =
                ProjectGroups.Cast<object>().Select(o => o as GTProjectGroupingDto).OrderBy(x => x.Pos).ThenBy(x => x.Name).ThenBy(x => x.IntId).ToList();

            targetList.Remove(sourceItem);
            // An InsertIndex of -1 puts the item first, and an index past the end appends it.
            if (insertIndex == -1)
                targetList.Insert(0, sourceItem);

            else if (insertIndex > targetList.Count)
                targetList.Add(sourceItem);
            else
                targetList.Insert(insertIndex, sourceItem);

            // Every grouping gets its index in the reordered list as its new Pos and is saved, so
            // positions become 0..n-1 without gaps.
            foreach (var item in
                ProjectGroups.Cast<object>().Select(o => o as GTProjectGroupingDto).OrderBy(x => x.Pos).ThenBy(x => x.Name).ThenBy(x => x.IntId))
            {
                item.Pos = targetList.IndexOf(item);
                GTDataBase.GetInstance().SaveProjectGrouping(item);
            }
            Messenger.Default.Send(new GTSortChangedMessage());
        }

        private void DoDrop(IGTGenericProject sourceItem, IDropInfo dropInfo)
        {
            // Custom groupings keep a per-grouping position for each project; all other grouping
            // types use the project's own SortPos.
            if (_currentGrouping.GroupType == GTProjectGrouping.Custom)
                DoSortCustomGrouping(sourceItem, dropInfo);
            else
                DoSortStandardGrouping(sourceItem, dropInfo);
            Messenger.Default.Send(new GTSortChangedMessage());
        }

        private void DoSortCustomGrouping(IGTGenericProject sourceItem, IDropInfo dropInfo)
        {
            // The same remove-then-insert shift as in grouping reordering, measured against the
            // project's GroupPos within the current grouping.
            var insertIndex = dropInfo.InsertIndex > sourceItem.GroupPos ? dropInfo.InsertIndex - 1 : dropInfo.InsertIndex;
            var targetList =
                PrjList.Cast<object>()
                    .Select(o => o as IGTGenericProject)
                    .Where(x => {
                        // Custom memberships are refreshed for each project before the membership
                        // test, and the second loop below reads the state this pass leaves behind.
                        x.RefreshCustomGroups();
                        return x.ContainsToCurrentGroup(); })
                    .OrderBy(x => x.GroupPos).ThenBy(x => x.Name).ThenBy(x => x.Id)
                    .ToList();

            targetList.Remove(sourceItem);
            if (insertIndex == -1)
                targetList.Insert(0, sourceItem);

            else if (insertIndex > targetList.Count)
                targetList.Add(sourceItem);
            else
                targetList.Insert(insertIndex, sourceItem);

            // The order of this loop does not matter, because each position is taken from
            // targetList.
            foreach (var item in
                PrjList.Cast<object>()
                    .Select(o => o as IGTGenericProject)
                    .OrderBy(x => x.GroupPos).ThenBy(x => x.Name).ThenBy(x => x.Id)
                    .Where(p => p.ContainsToCurrentGroup()))
            {
                item.GroupPos = targetList.IndexOf(item);
                // The position is saved against the project id, its project type and the current
                // grouping's IntId.
                GTDataBase.GetInstance()
                    .SavePosToProjectGrouping(item.Id, item.ProjectType, _currentGrouping.IntId, targetList.IndexOf(item));
            }
            Messenger.Default.Send(new GTSortChangedMessage());
        }

        private void DoSortStandardGrouping(IGTGenericProject sourceItem, IDropInfo dropInfo)
        {
            // Same shift rule as above, using SortPos; projects outside the current grouping are
            // skipped by GetForCurrentGroup.
            var insertIndex = dropInfo.InsertIndex > sourceItem.SortPos ? dropInfo.InsertIndex - 1 : dropInfo.InsertIndex;
            var targetList =
                PrjList.Cast<object>()
                    .Select(o => o as IGTGenericProject)
                    .Where(GetForCurrentGroup)
                    .OrderBy(x => x?.SortPos ?? int.MaxValue)
                    .ToList();

            targetList.Remove(sourceItem);
            if (insertIndex == -1)
                targetList.Insert(0, sourceItem);

            else if (insertIndex > targetList.Count)
                targetList.Add(sourceItem);
            else
                targetList.Insert(insertIndex, sourceItem);

            // The sortable view model comes from the dragged project and is reused for every
            // project, loading each one by id before its new SortPos is assigned.
            var db = sourceItem.GetNewSortableViewModel();
            foreach (var prj in
                PrjList.Cast<object>()
                    .Select(o => o as IGTGenericProject)
                    .Where(GetForCurrentGroup)
                    .Where(p => p != null))
            {
                prj.SortPos = targetList.IndexOf(prj);
                db.FetchData(prj.Id);
                db.SortPos = prj.SortPos;
            }
            Messenger.Default.Send(new GTSortChangedMessage());
        }

        private void FilterCustomGroup()
        {
            FilterFunc = o =>
            {
                // The association query runs on every call of the filter, that is once per project
                // tested; without a current grouping it asks for grouping -1.
                var associations = GTDataBase.GetInstance()
                    .GetProjectsForCustomGroup(CurrentGrouping?.IntId ?? -1);
                if (!(o is IGTGenericProject p))
                    return false;
                var assoc =
                    associations.Where(x => x.PrjId == p.Id).ToList();
                // A project matches if one of its stored associations has its id and a project
                // type its runtime type is assignable from.
                return assoc.Select(x => GTProjectEnumHelper.GetProjectType(x.PrjType))
                    .Any(t => p.GetType().IsAssignableFrom(t));
            };
        }

        private void FilterProjects()
        {
            if (CurrentGrouping == null) return;
            // Group types without a case here leave the previous FilterFunc in place.
            switch (CurrentGrouping.GroupType)
            {
                case GTProjectGrouping.Custom:
                    FilterCustomGroup();
                    break;
                case GTProjectGrouping.Parametric:
                    // Each Creo grouping admits only GTCreoProject instances whose app definition
                    // carries the matching app id.
                    FilterFunc = o =>
                    {
                        var prj = o as GTCreoProject;
                        return prj != null && prj.App.AppDefinition.AppId == Api.Enums.SUT.GTCreoAppId.Parametric;
                    };
                    break;
                case GTProjectGrouping.Direct:
                    FilterFunc = o =>
                    {
                        var prj = o as GTCreoProject;
                        return prj != null && prj.App.AppDefinition.AppId == Api.Enums.SUT.GTCreoAppId.Direct;
                    };
                    break;
                case GTProjectGrouping.Simulate:
                    FilterFunc = o =>
                    {
                        var prj = o as GTCreoProject;
                        return prj != null && prj.App.AppDefinition.AppId == Api.Enums.SUT.GTCreoAppId.Simulate;
                    };
                    break;
                case GTProjectGrouping.Layout:
                    FilterFunc = o =>
                    {
                        var prj = o as GTCreoProject;
                        return prj != null && prj.App.AppDefinition.AppId == Api.Enums.SUT.GTCreoAppId.Layout;
                    };
                    break;
                case GTProjectGrouping.OptionsModeler:
                    FilterFunc = o =>
                    {
                        var prj = o as GTCreoProject;
                        return prj != null && prj.App.AppDefinition.AppId == Api.Enums.SUT.GTCreoAppId.OptionsModeler;
                    };
                    break;
                case GTProjectGrouping.Apps:
                    FilterFunc = o =>
                    {
                        return o.GetType()
                            .IsAssignableFrom(typeof(GTFreeStyleProject));
                    };
                    break;
            }
        }

        /// <summary>
        /// Applies the same per-type tests as FilterProjects but as a plain predicate; Custom and
        /// unknown types fall to the default and yield false, so standard sorting finds no projects
        /// for them.
        /// </summary>
        private bool GetForCurrentGroup(IGTGenericProject o)
        {
            if (CurrentGrouping == null) return false;
            switch (CurrentGrouping.GroupType)
            {
                case GTProjectGrouping.Parametric:
                    var prjParam = o as GTCreoProject;
                    return prjParam != null && prjParam.App.AppDefinition.AppId == Api.Enums.SUT.GTCreoAppId.Parametric;
                case GTProjectGrouping.Direct:
                    var prjDirect = o as GTCreoProject;
                    return prjDirect != null && prjDirect.App.AppDefinition.AppId == Api.Enums.SUT.GTCreoAppId.Direct;
                case GTProjectGrouping.Simulate:
                    var prjSim = o as GTCreoProject;
                    return prjSim != null && prjSim.App.AppDefinition.AppId == Api.Enums.SUT.GTCreoAppId.Simulate;
                case GTProjectGrouping.Layout:
                    var prjLayout = o as GTCreoProject;
                    return prjLayout != null && prjLayout.App.AppDefinition.AppId == Api.Enums.SUT.GTCreoAppId.Layout;
                case GTProjectGrouping.OptionsModeler:
                    var prjOptions = o as GTCreoProject;
                    return prjOptions != null && prjOptions.App.AppDefinition.AppId == Api.Enums.SUT.GTCreoAppId.OptionsModeler;
                case GTProjectGrouping.Apps:
                    return o.GetType().IsAssignableFrom(typeof(GTFreeStyleProject));
                default:
                    return false;
            }
        }


        private static string OpenFileDialogForImg()
        {
            // Sync server 1 is used when it has a path, is marked active, and the app status lacks
            // Local or Network; otherwise images live in the local project image folder.
            var syncServer = GTDataBase.GetInstance().GetSyncServer(1);
            var projectsImageFolder = GTAppUtil.GetProjectsImageFolder(null, false);
            if (syncServer?.TxtPath != null 
                && syncServer.Active == GTYesNo.Yes
                && (!GTGlobals.AppStatus.Contains(global::Shared.AppStatus.GTAppStates.Local)
                    || !GTGlobals.AppStatus.Contains(global::Shared.AppStatus.GTAppStates.Network)))
                projectsImageFolder = GTAppUtil.GetProjectsImageFolder(syncServer.TxtPath, true);

            // A missing folder is created first; if that fails the user is told and an empty name
            // is returned, which clears the grouping's image.
            if (!GTFileUtil.DirectoryExists(projectsImageFolder))
            {
                try
                {
                    Directory.CreateDirectory(projectsImageFolder);
                }
                catch
                {
                    MessageBox.Show("Can not create folder " + projectsImageFolder + ". Please check permissions.");
                    return string.Empty;
                }
            }
            var fileDialog = new OpenFileDialog { InitialDirectory = projectsImageFolder, Filter = "Image files (*.jpg, *.png) | *.jpg; *.png" };
            var dialogResult = fileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, so both false and null count as cancelled.
            if (dialogResult != true) return string.Empty;

            var chosenFile = fileDialog.FileName;
            var directoryOfChosenFile = Path.GetFullPath(Directory.GetParent(chosenFile)?.FullName ?? string.Empty);
            var directoryOfProjectImages = Path.GetFullPath(projectsImageFolder);
            // The check is on full paths and ignores case, so a file picked from inside the image
            // folder is used in place without copying.
            if (string.Equals(directoryOfChosenFile, directoryOfProjectImages, StringComparison.OrdinalIgnoreCase))
            {
                // the user has chosen a file that already is present in his local tex images folder
                return chosenFile.Substring(projectsImageFolder.Length + 1);
            }

            String destFileName = Path.Combine(projectsImageFolder, Path.GetFileName(chosenFile));
            // An existing file of the same name is only overwritten after the user answers yes in
            // the dialog sent through the messenger.
            if (File.Exists(destFileName))
            {
                Messenger.Default.Send(new GTAskUserMessage("Dialog_File_Already_Exists",
                    "Dialog_File_Already_Exists_Overwrite",
                    MessageDialogStyle.AffirmativeAndNegative,
                    ret =>
                    {
                        if (ret == MessageDialogResult.Affirmative)
                        {
                            // The copy and the local mirror happen inside the answer callback, so
                            // nothing is copied on a "no".
                            File.Copy(chosenFile, destFileName, true);
                            chosenFile = destFileName;
                            CopyToLocalImageFolder(chosenFile, chosenFile.Substring(projectsImageFolder.Length + 1));
                        }
                    },
                    GTAskUserMessage.YesNoDialogSettings));
            }
            else
            {
                // With no name clash the file is copied at once and mirrored into the local folder
                // as well.
                File.Copy(chosenFile, destFileName, true);
                chosenFile = destFileName;
                CopyToLocalImageFolder(chosenFile, chosenFile.Substring(projectsImageFolder.Length + 1));
            }

            // Returns the name relative to the image folder. Example: folder "C:\img" and file
            // "C:\img\a.png" give "a.png". When the user declines an overwrite, the file already
            // in the folder under that name is kept and used.
            return Path.GetFileName(destFileName);
        }

        /// <summary>
        /// Keeps a local copy of images that were written to the shared sync folder.
        /// </summary>
        private static void CopyToLocalImageFolder(string file, string relativeName)
        {
            var localFile = Path.Combine(GTAppUtil.GetProjectsImageFolder(null, false), relativeName);
            // When the shared folder is not in use the target is the same file, so the copy is
            // skipped to avoid copying a file onto itself.
            if (!string.Equals(Path.GetFullPath(localFile), Path.GetFullPath(file), StringComparison.OrdinalIgnoreCase))
                File.Copy(file, localFile, true);
        }
    }
}
