using System.Collections.Generic;
using System.Windows;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Enums;
using Shared.ViewModel;

namespace Shared.DApp.Generic {


    /// <summary>
    /// Non-generic project contract used by the UI, grouping and starter code without knowing the
    /// project's configuration types.
    /// </summary>
    public interface IGTGenericProject {



        /// <summary>
        /// Kept as a string, so callers format and parse the date themselves.
        /// </summary>
        string BorrowEndDate { get; set; }

        UIElement ConfigArea { get; }

        string Description { get; set; }

        Visibility DescriptionVisibility { get; set; }

        string DisplayName { get; set; }

        GTErrorObject ErrorObject { get; set; }

        /// <summary>
        /// Free license count held as display text, not a number.
        /// </summary>
        string FreeLics { get; set; }

        /// <summary>
        /// GroupPos, SortPos and StarterGroupPos together order the project within its group and in
        /// starter mode.
        /// </summary>
        int GroupPos { get; set; }

        bool HasErrors { get; set; }

        bool HasWarnings { get; set; }

        long Id { get; set; }

        UIElement InformationUi { get; }

        bool IsBorrowed { get; set; }

        bool IsDebug { get; set; }

        bool IsHidden { get; set; }

        bool IsLocked { get; set; }

        bool IsSyncRunning { get; }

        string Name { get; set; }

        string PrjName { get; set; }

        int ProjectType { get; }

        string Release { get; set; }

        int SortPos { get; set; }

        int StarterGroupPos { get; set; }

        /// <summary>
        /// Gets or sets the license context in starter mode
        /// </summary>
        /// <value>
        /// The starter license context.
        /// </value>
        Shared.License.GTAbstractLicenseContext StarterLicenseContext { get; set; }

        #region Methods


        /// <summary>
        /// Checks of project is in the current project group in Starter mode
        /// </summary>
        /// <returns></returns>
        bool ContainsToCurrentGroup();

        GTProjectGrouping GetDefaultGrouping();

        string GetDescription();

        GTProjectGroup GetGroup();

        bool GetHidden();

        UIElement GetInformationUi();

        long GetKey();

        bool GetLocked();

        string GetName();

        IGTIsSortable GetNewSortableViewModel();

        void RefreshCustomGroups();

        /// <summary>
        /// Passing true requests a full validation; false allows a lighter check.
        /// </summary>
        void ReValidateProject(bool fullValidation);


        /// <summary>
        /// Sends the progress detail message.
        /// </summary>
        /// <param name="msg">The message.</param>
        void SendProgressDetail(string msg);

        void SetError(GTErrorObject error);

        /// <summary>
        /// Starts the project
        /// </summary>
        /// <param name="starterContext">The starter context.</param>
        void Start(Shared.License.GTAbstractLicenseContext starterContext);

        #endregion

    }

    /// <summary>
    /// Creates projects; force asks for creation even where a cached result might otherwise be
    /// reused.
    /// </summary>
    public interface IGTGenericProjectBuilder {
        /// <summary>
        ///     Create a list of project
        /// </summary>
        /// <returns>List of project</returns>
        IEnumerable<IGTGenericProject> Create(bool force);
        /// <summary>
        /// DoCreate returns a concrete list, while Create exposes the sequence only.
        /// </summary>
        List<IGTGenericProject> DoCreate(bool force);
    }

    /// <summary>
    /// Sortable view model; FetchData loads its data by project id.
    /// </summary>
    public interface IGTIsSortable {
        int GroupPos { get; set; }

        int SortPos { get; set; }

        void FetchData(long id);
    }
}
