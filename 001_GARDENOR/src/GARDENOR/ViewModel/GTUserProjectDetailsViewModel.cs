/*
 * Builds a read-only view of one user's projects, grouped by group name, together with the user's
 * display name. The database returns group-name keys, each with its project records. Each record
 * is matched by IntProjectId against the keys of the GTProjectRegistry resolved from SimpleIoc,
 * and only matched registry entries are shown.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using GARDENOR.Core;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;
using Shared.Extensions;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
    public class GTUserProjectDetailsViewModel : GTBindableBaseNoValidation
    {
        public ObservableCollection<GTGroupedProjectViewModel> ProjectGroups
        {
            get { return _projectGroups; }
            set { SetProperty(ref _projectGroups, value); }
        }

        public string UserName
        {
            get { return _userName; }
            set { SetProperty(ref _userName, value); }
        }

        public GTUserProjectDetailsViewModel(long userId)
        {
            var user = GTDataBase.GetInstance().GetUserById(userId);

            ProjectGroups = new ObservableCollection<GTGroupedProjectViewModel>();

            // get every project
            var allSpprojects = GTDataBase.GetInstance().GetProjectForUser(user.TxtUserName);

            var registry = SimpleIoc.Default.GetInstance<GTProjectRegistry>();

            foreach (var kvp in allSpprojects)
            {
                try
                {
                    var grouped = new GTGroupedProjectViewModel();
                    // The group is added before it is filled, so it stays in the list even if none
                    // of its projects is found in the registry.
                    ProjectGroups.Add(grouped);

                    // An empty key is shown under the name No Group.
                    grouped.GroupName = kvp.Key.IsEmpty() ? "No Group" : kvp.Key;
                    grouped.Projects = new ObservableCollection<IGTGenericProject>();

                    foreach (var project in kvp.Value)
                    {
                        try
                        {
                            // A project with no registry entry makes First throw; the catch skips
                            // that project and the loop goes on.
                            grouped.Projects.Add(registry.First(x => x.GetKey() == project.IntProjectId));
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }

            // Prefers the long alias, then the alias, then the login name, taking the first that
            // is not null.
            UserName = user.TxtSutAliasLong ?? user.TxtSutAlias ?? user.TxtUserName;
        }

        private ObservableCollection<GTGroupedProjectViewModel> _projectGroups;
        private string _userName;
    }
}
