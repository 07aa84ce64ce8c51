/*
 * Edits one free-style project record held in _tblFreeStyleDto. FetchData loads the record from
 * the database and copies it into bindable properties while _isInit is false, so loading triggers
 * neither the builder calls nor the save in ChangeSetting. After that, giving Comment,
 * DisplayName, Hidden, Locked, ProjectImage or ProjectName a new value rebuilds the project
 * through GTFreeStyleProjectBuilder.CreateOne. ChangeSetting writes every field back to the record
 * and saves it. The text-box button command opens file and folder dialogs that fill the path
 * properties.
 */
using GARDENOR.Core.DApp.FreeStyle.Builder;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.ViewModel;
using Shared.DApp.Generic;
using Shared.Extensions;
using Shared.Util;
using System;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace GARDENOR.ViewModel {
    public class GTFreeStyleProjectViewModel : GTGenericProjectAdminViewModel, IGTIsSortable {
        private string _commandArgs;
        private string _comment;
        private bool _commentFocus;
        private string _dataDir;
        private string _displayName;
        private string _executable;
        private int _groupPos;
        private bool _hidden;
        private long _intId;
        /// <summary>
        /// False while FetchData copies the record in; the builder calls in the setters and the
        /// save in ChangeSetting run only when it is true.
        /// </summary>
        private bool _isInit;
        private bool _locked;
        private string _projectDir;
        private string _projectImage;
        private string _projectName;
        private bool _projectNameFocus;
        private int _sortPos;
        /// <summary>
        /// Null until FetchData runs; edits made before then are not saved, because _isInit is
        /// still false.
        /// </summary>
        private GTFreeStyleProjectDto _tblFreeStyleDto;
        private bool _useProjectGroup;
        private string _workingDir;

        public string CommandArgs {
            get => _commandArgs;
            set => SetProperty(ref _commandArgs, value);
        }

        public string Comment {
            get => _comment;
            set {
                // The rebuild runs only when SetProperty returns true and loading has finished;
                // the other setters that call CreateOne follow the same pattern.
                if (SetProperty(ref _comment, value) && _isInit) {
                    var projectBuilder = new GTFreeStyleProjectBuilder();
                    projectBuilder.CreateOne(_tblFreeStyleDto);
                }
            }
        }

        public bool CommentFocus {
            get => _commentFocus;
            set {
                // CommentFocus and ProjectNameFocus exclude each other: each can be changed, even
                // back to false, only while the other is false.
                if (!ProjectNameFocus) {
                    SetProperty(ref _commentFocus, value);
                }
            }
        }

        public string DataDir {
            get => _dataDir;
            set => SetProperty(ref _dataDir, value);
        }

        public string DisplayName {
            get => _displayName;
            set {
                if (SetProperty(ref _displayName, value) && _isInit) {
                    var projectBuilder = new GTFreeStyleProjectBuilder();
                    projectBuilder.CreateOne(_tblFreeStyleDto);
                }
            }
        }

        /// <summary>
        /// Error and the indexer report no validation errors, either for the object or for any
        /// column.
        /// </summary>
        public override string Error => string.Empty;

        public string Executable {
            get => _executable;
            set => SetProperty(ref _executable, value);
        }

        public int GroupPos {
            get => _groupPos;
            set => SetProperty(ref _groupPos, value);
        }

        public bool Hidden {
            get => _hidden;
            set {
                if (SetProperty(ref _hidden, value) && _isInit) {
                    var projectBuilder = new GTFreeStyleProjectBuilder();
                    projectBuilder.CreateOne(_tblFreeStyleDto);
                }
            }
        }

        public long IntId {
            get => _intId;
            set => SetProperty(ref _intId, value);
        }

        public override string this[string columnName] => null;

        public bool Locked {
            get => _locked;
            set {
                if (SetProperty(ref _locked, value) && _isInit) {
                    var projectBuilder = new GTFreeStyleProjectBuilder();
                    projectBuilder.CreateOne(_tblFreeStyleDto);
                }
            }
        }

        public string ProjectDir {
            get => _projectDir;
            set => SetProperty(ref _projectDir, value);
        }

        public string ProjectImage {
            get => _projectImage;
            set {
                if (SetProperty(ref _projectImage, value) && _isInit) {
                    var projectBuilder = new GTFreeStyleProjectBuilder();
                    projectBuilder.CreateOne(_tblFreeStyleDto);
                }
            }
        }

        public string ProjectName {
            get => _projectName;
            set {
                if (SetProperty(ref _projectName, value) && _isInit) {
                    var projectBuilder = new GTFreeStyleProjectBuilder();
                    projectBuilder.CreateOne(_tblFreeStyleDto);
                }
            }
        }

        public bool ProjectNameFocus {
            get => _projectNameFocus;
            set {
                if (!CommentFocus) {
                    SetProperty(ref _projectNameFocus, value);
                }
            }
        }

        public int SortPos {
            get => _sortPos;
            set => SetProperty(ref _sortPos, value);
        }

        public ICommand TextBoxButtonCmdWithParameter {
            get {
                // The command is created on first access and cached in
                // TxTBoxButtonCmdWithParameter. Its parameter must be a property-name string; any
                // name other than the five handled here does nothing.
                return TxTBoxButtonCmdWithParameter ??= new GTSimpleCommand {
                    CanExecuteDelegate = x => true,
                    ExecuteDelegate = x => {
                        if (x is not string memberName) {
                            return;
                        }

                        if (memberName == "ProjectImage") {
                            ChangeImage();
                        }
                        if (memberName == "ProjectDir") {
                            ChangeProjectDir();
                        }
                        if (memberName == "DataDir") {
                            ChangeDataFolder();
                        }
                        
                        if (memberName == "Executable") {
                            ChangeExecutable();
                        }
                        
                        if (memberName == "WorkingDir") {
                            ChangeWorkingDir();
                        }
                    },
                };
            }
        }

        public bool UseProjectGroup {
            get => _useProjectGroup;
            set => SetProperty(ref _useProjectGroup, value);
        }

        public string WorkingDir {
            get => _workingDir;
            set => SetProperty(ref _workingDir, value);
        }

        public void FetchData(long id) {
            // Cleared first so that assigning the loaded values below neither rebuilds nor saves
            // the project.
            _isInit = false;

            _tblFreeStyleDto = GTDataBase.GetInstance().GetFreeStyleProjectById(id);

            IntId = _tblFreeStyleDto.IntId;
            Comment = _tblFreeStyleDto.Comment;
            DataDir = _tblFreeStyleDto.DataDir;
            CommandArgs = _tblFreeStyleDto.CommandArgs;
            DisplayName = _tblFreeStyleDto.DisplayName;
            Executable = _tblFreeStyleDto.Executable;
            Hidden = _tblFreeStyleDto.Hidden;
            Locked = _tblFreeStyleDto.Locked;
            ProjectDir = _tblFreeStyleDto.ProjectDir;
            ProjectName = _tblFreeStyleDto.ProjectName;
            SortPos = _tblFreeStyleDto.SortPos;
            UseProjectGroup = _tblFreeStyleDto.UseProjectGroup;
            WorkingDir = _tblFreeStyleDto.WorkingDir;
            ProjectImage = _tblFreeStyleDto.CustomImage;

            // Set before the DataDir adjustment below, so ChangeSetting's _isInit guard does not
            // block that change.
            _isInit = true;

            // An empty DataDir needs no adjustment.
            if (GTExtensions.IsEmpty(DataDir)) {
                return;
            }

            // A path under the application data folder is shortened to its last segment; e.g. with
            // data folder D, a DataDir of D\Proj1 becomes Proj1. ChangeDataFolder stores picked
            // folders the same way.
            if (DataDir.StartsWith(GTCreoAppUtil.GetDataFolder())) {
                DataDir = Path.GetFileName(DataDir);
            }
        }

        protected override void ChangeSetting<O>(string propertyName, O oldValue) {
            // Nothing is saved before FetchData finishes, and changes to IsValid are ignored.
            if (!_isInit) {
                return;
            }

            if (propertyName == nameof(IsValid)) {
                return;
            }

            // Copies every editable field, not only the one that changed, so the record matches
            // the view model; IntId and GroupPos are not written back.
            _tblFreeStyleDto.Comment = _comment;
            _tblFreeStyleDto.DataDir = _dataDir;
            _tblFreeStyleDto.DisplayName = _displayName;
            _tblFreeStyleDto.Executable = _executable;
            _tblFreeStyleDto.Hidden = _hidden;
            _tblFreeStyleDto.Locked = _locked;
            _tblFreeStyleDto.ProjectDir = _projectDir;
            _tblFreeStyleDto.ProjectName = _projectName;
            _tblFreeStyleDto.SortPos = _sortPos;
            _tblFreeStyleDto.UseProjectGroup = _useProjectGroup;
            _tblFreeStyleDto.WorkingDir = _workingDir;
            _tblFreeStyleDto.CustomImage = _projectImage;
            // CommandArgs is read through its property, which returns the same field.
            _tblFreeStyleDto.CommandArgs = CommandArgs;

            // Saves the whole record each time any other property changes after loading.
            GTDataBase.GetInstance().SaveFreeStyleProject(_tblFreeStyleDto);
        }


        private void ChangeDataFolder() {
            // A null result leaves DataDir unchanged. A folder inside the data folder is stored by
            // name only; any other folder is stored as a full path.
            var newProjectDir = OpenFolderDialog(GTCreoAppUtil.GetDataFolder(), false);
            if (newProjectDir == null) {
                return;
            }

            if (newProjectDir.StartsWith(GTCreoAppUtil.GetDataFolder())) {
                DataDir = Path.GetFileName(newProjectDir);
            } else {
                DataDir = newProjectDir;
            }
        }

        private void ChangeExecutable() {
            // Starts the file dialog in the user profile folder; a null result keeps the current
            // Executable.
            var newProjectDir = OpenFileDialog(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
            if (newProjectDir == null) {
                return;
            }
            Executable = newProjectDir;
        }

        private void ChangeImage() {
            // Assigns whatever OpenFileDialogForImg returns; through the ProjectImage setter, a
            // changed value also triggers a rebuild.
            ProjectImage = OpenFileDialogForImg();
        }

        private void ChangeProjectDir() {
            // Starts in the projects folder; a null result keeps the current ProjectDir.
            var newProjectDir = OpenFolderDialog(GTAppUtil.GetProjectsFolder(), true);
            if (newProjectDir == null) {
                return;
            }
            
            ProjectDir = newProjectDir;
        }

        private void ChangeWorkingDir() {
            // Starts in the user profile folder; a null result keeps the current WorkingDir.
            var newProjectDir = OpenFolderDialog(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), false);
            if (newProjectDir == null) {
                return;
            }

            WorkingDir = newProjectDir;
        }
    }
}
