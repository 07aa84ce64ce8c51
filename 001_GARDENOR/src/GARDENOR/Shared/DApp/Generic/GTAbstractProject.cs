/*
 * Bindable view model base for a project that an app starts, that tracks grouping positions and
 * that carries error, warning and sync states. Start stores the starter license context and hands
 * a new thread to DoAsyncStart, which either calls DoStart directly or passes it to a progress
 * dialog message; DoStart then drives the app's before, start and after hooks. Messenger
 * registrations made in the constructor feed GroupingSelectionChanged and OnPropertyChanged, and
 * Dispose removes them. GroupPosHolder maps grouping ids to this project's position and is read
 * through the current grouping id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DApp.Generic.UI;
using GARDENOR.Shared.Enums;
using GARDENOR.Shared.Messages;
using GARDENOR.Shared.Util;
using GARDENOR.Shared.ViewModel;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Const;
using Shared.DApp;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.Enums;
using Shared.Extensions;
using Shared.i18n;
using Shared.License;
using Shared.Messages;
using Shared.Util;
using Shared.ViewModel;

namespace GARDENOR.Shared.DApp.Generic
{
    public abstract class GTAbstractProject<A, P, S, M, Lc, Ac> : global::Shared.ViewModel.GTBindableBase, IGTProject<P, S, M, Lc, Ac>
        where A : IGTApp<P, S, M, Lc, Ac>
        where P : IGTProjectConfiguration
        where S : GTSystemConfiguration
        where M : GTAppViewModel
        where Lc : GTAbstractLicenseContext
        where Ac : GTAbstractActivatorContext
    {
        protected readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Maps a grouping id to this project's position in that grouping; an id missing here means
        /// the project is not in that grouping.
        /// </summary>
        protected readonly Dictionary<long, int> GroupPosHolder;
        /// <summary>
        /// Updated by GroupingSelectionChanged; starts at 0.
        /// </summary>
        private long _currentGroupingId;

        private string _description;

        private GTErrorObject _errorObject;

        private bool _hasErrors;

        private bool _hasWarnings;

        private bool _isDebug;

        private bool _isLocked;

        private bool _isSyncRunning;

        private int _starterGroupPos;

        protected GTAbstractProject(A app, P prj, S sysEnv, Lc licAutoProjectContext)
        {
            App = app;
            Prj = prj;
            PrjName = Name;
            SysEnv = sysEnv;
            LicenseContext = licAutoProjectContext;

            FreeLics = "*";

            // Status-change messages are subscribed only when both a project configuration and a
            // system environment were given, so otherwise IsSyncRunning stays false.
            if (!EqualityComparer<P>.Default.Equals(prj, default(P)) && sysEnv != null)
            {
                Messenger.Default.Register<GTAppStatusChangedMessage>(this, OnPropertyChanged);
            }

            GroupPosHolder = new Dictionary<long, int>();

            // Grouping changes are always subscribed; Dispose unregisters both message types.
            Messenger.Default.Register<GTGroupingSelectionChanged>(this, GroupingSelectionChanged);
        }

        public Ac ActivatorContext { get; }
        public A App { get; protected set; }
        public abstract string BorrowEndDate { get; set; }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                // Visibility is recomputed on every assignment, so the view hides the description
                // when it is empty.
                DescriptionVisibility = _description.IsEmpty() ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public abstract UIElement ConfigArea { get; }
        public abstract UIElement CustomizationUi { get; set; }
        public abstract string DisplayName { get; set; }
        public Visibility DescriptionVisibility { get; set; }

        /// <summary>
        /// Error and the indexer report no validation error for the object or for any column.
        /// </summary>
        public override string Error => string.Empty;

        public GTErrorObject ErrorObject
        {
            get { return _errorObject; }
            set
            {
                // Every assignment recomputes HasErrors and HasWarnings through CheckHasErrors.
                SetProperty(ref _errorObject, value);
                CheckHasErrors();
            }
        }

        public string FreeLics { get; set; }

        public GTProjectGroup Group { get; set; }

        public int GroupPos
        {
            get
            {
                // A project absent from the current grouping reports int.MaxValue.
                return GroupPosHolder.ContainsKey(_currentGroupingId) ? GroupPosHolder[_currentGroupingId] : int.MaxValue;
            }
            set
            {
                // RefreshCustomGroups runs before the lookup; the value is stored only when the
                // current grouping id is already a key and is otherwise dropped, never added.
                RefreshCustomGroups();
                if (GroupPosHolder.ContainsKey(_currentGroupingId))
                    GroupPosHolder[_currentGroupingId] = value;
            }
        }

        public bool HasErrors
        {
            get { return _hasErrors; }
            set { SetProperty(ref _hasErrors, value); }
        }

        public bool HasWarnings
        {
            get { return _hasWarnings; }
            set { SetProperty(ref _hasWarnings, value); }
        }

        public long Id { get; set; }
        public string Img { get; protected set; }

        public UIElement InformationUi => GetInformationUi();

        public bool IsBorrowed { get; set; }

        public bool IsDebug
        {
            get { return _isDebug; }
            set { SetProperty(ref _isDebug, value); }
        }

        public bool IsHidden { get; set; }

        public bool IsLocked
        {
            get { return _isLocked; }
            set { SetProperty(ref _isLocked, value); }
        }

        public bool IsSyncRunning
        {
            get { return _isSyncRunning; }
            // Only OnPropertyChanged sets this, from the app status.
            private set
            {
                SetProperty(ref _isSyncRunning, value);
            }
        }

        public override string this[string columnName] => null;

        public Lc LicenseContext { get; }

        public abstract string Release { get; set; }

        public M Model { get; protected set; }

        public string Name
        {
            get; set;
        }

        public P Prj { get; protected set; }

        public string PrjName { get; set; }

        public abstract int ProjectType { get; }

        public abstract string GetDescription();

        public bool ContainsToCurrentGroup()
        {
            return GroupPosHolder.ContainsKey(_currentGroupingId);
        }

        /// <summary>
        ///     Liefert das Menu für die Durchsicht der Projektinformation
        /// </summary>
        /// <returns></returns>
        public abstract UIElement GetInformationUi();


        /// <summary>
        ///     Liefert den Projektschlüssel zurück
        /// </summary>
        /// <returns></returns>
        public abstract long GetKey();

        public abstract string GetName();

        public abstract IGTIsSortable GetNewSortableViewModel();

        public int SortPos { get; set; }

        public int StarterGroupPos
        {
            get { return _starterGroupPos; }
            // The assigned value is used as a grouping id, not as a position: with GroupPosHolder
            // {7: 3}, setting 7 stores 3, and an unknown id stores int.MaxValue.
            set { SetProperty(ref _starterGroupPos, GroupPosHolder.ContainsKey(value) ? GroupPosHolder[value] : int.MaxValue); }
        }

        public GTAbstractLicenseContext StarterLicenseContext { get; set; }

        public S SysEnv { get; }

        public CreoApp.DApp.Creo.GTTagList TagList { get; set; }

        /// <summary>
        /// Standard dispose pattern: Dispose(true) unregisters the messenger handlers and the
        /// finalizer is suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public GTProjectGroup GetGroup()
        {
            // Returns the app's auto group, not the Group property.
            return App.GetAutoGroup();
        }

        public void SendProgressDetail(string msg)
        {
            Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Project, msg));
        }

        public void SetError(GTErrorObject error)
        {
            ErrorObject = error;
        }

        public void Start(GTAbstractLicenseContext starterContext)
        {
            StarterLicenseContext = starterContext;
            Logger.Info("");
            Logger.Info(new string('-', 68));
            Logger.Info("");
            Logger.Info("Starting Project {0}", GetName());

            // The start runs on a new thread, so Start returns before the app hooks run; the
            // starter context is stored before that thread exists.
            Thread thread = new Thread(DoAsyncStart);
            thread.Start();
        }


        /// <summary>
        ///     Erneute Validierung eines Projektes
        /// </summary>
        public virtual void ReValidateProject(bool fullValidation)
        {
            // Delegates validation to the app, passing this project.
            App.OnValidate(this);
        }

        /// <summary>
        ///     hook for events to reset configuration
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="oldValue"></param>
        /// <typeparam name="O"></typeparam>
        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            // Nothing is released on the finalizer path, where disposing is false.
            if (!disposing) return;
            // get your managed resources to dispose here.
            ReleaseUnmanagedResources();
        }

        /// <summary>
        ///     Release all unmanaged resources here
        /// </summary>
        protected void ReleaseUnmanagedResources()
        {
            // Removes both registrations made in the constructor so the messenger stops calling
            // this project.
            Messenger.Default.Unregister<GTAppStatusChangedMessage>(this);
            Messenger.Default.Unregister<GTGroupingSelectionChanged>(this);
        }


        public virtual void CreateViewModel(A app)
        {
            // CheckBeginInvokeOnUI creates the control at once when already on the UI thread and
            // otherwise queues it to the dispatcher, because a WPF control must be created on the
            // UI thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() => { CustomizationUi = new GTGenericCustomizationUi(); });
        }

        /// <summary>
        ///     Liefert <c>true</c> wenn das Projekt bzw Software nicht vollständig installiert ist.
        /// </summary>
        /// <returns></returns>
        public bool HasWarning()
        {
            // Unlike HasWarnings, this reads ErrorObject directly and is false when it is null.
            return ErrorObject?.Severity == GTErrorObject.GTSeverity.Warning;
        }

        /// <summary>
        /// Called from the ErrorObject setter so both flags follow every assignment; both are false
        /// for NoError.
        /// </summary>
        private void CheckHasErrors()
        {
            // An error is any severity other than NoError and Warning, and a warning is exactly
            // Warning. A null error object clears both flags.
            HasErrors = ErrorObject != null &&
                        ErrorObject.Severity != GTErrorObject.GTSeverity.NoError &&
                        ErrorObject.Severity != GTErrorObject.GTSeverity.Warning;

            HasWarnings = ErrorObject != null &&
                          ErrorObject.Severity != GTErrorObject.GTSeverity.NoError &&
                          ErrorObject.Severity == GTErrorObject.GTSeverity.Warning;
        }

        private void DoAsyncStart()
        {
            // With NoGui status, DoStart runs straight on the start thread; otherwise a progress
            // dialog is opened and given DoStart as the action to run.
            if (GTGlobals.AppStatus.Contains(GTAppStates.NoGui))
                DoStart();
            else
                Messenger.Default.Send(new GTOpenProgressDialogMessage(GTShowMessageConst.Project, Name,
                    GTLangUtil.GetTranslation("Starting_project"), DoStart));
        }

        private void DoStart()
        {
            try
            {
                // The hooks run in the order before, start, after; an exception in one skips the
                // later ones and is only logged.
                App.OnBeforeStart(this);
                App.OnStart(this);
                App.OnAfterStart(this);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            finally
            {
                // Runs whether or not the hooks threw: it closes the project progress dialog and
                // minimizes the window, and for a borrowing app it also sends a restart message
                // with false.
                Messenger.Default.Send(new GTCloseProgressDialogMessage(GTShowMessageConst.Project));
                Messenger.Default.Send(new GTWindowStateMessage(WindowState.Minimized));
                if (App.Borrow)
                {
                    Messenger.Default.Send(new GTDoRestartMessage(false));
                }
            }
        }

        private void GroupingSelectionChanged(GTGroupingSelectionChanged obj)
        {
            // Raising GroupPos lets bindings re-read the position for the newly selected grouping.
            _currentGroupingId = obj.CurrentGroupingId;
            RaisePropertyChanged(() => GroupPos);
        }

        private void OnPropertyChanged(GTAppStatusChangedMessage sender)
        {
            // IsSyncRunning is true while the app status contains the definition's sync-running
            // flag; without a definition it keeps its current value.
            if (App.GetAppDefinition() != null)
                IsSyncRunning = GTGlobals.AppStatus.Contains(App.GetAppDefinition().GetSyncRunningFlag());
        }

        public abstract bool GetHidden();

        public abstract bool GetLocked();


        public abstract GTProjectGrouping GetDefaultGrouping();

        public abstract void RefreshCustomGroups();
    }
}
