/*
 * Holds one named group of projects for display, and both properties raise change notifications.
 * GTUserProjectDetailsViewModel creates one of these per group name and fills Projects from the
 * project registry.
 */
using System.Collections.ObjectModel;
using GARDENOR.Core;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;
using Shared.DB.Model;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
    public class GTGroupedProjectViewModel : GTBindableBaseNoValidation
    {
        public string GroupName
        {
            get { return _groupName; }
            set { SetProperty(ref _groupName, value); }
        }

        public ObservableCollection<IGTGenericProject> Projects
        {
            get { return _projects; }
            set { SetProperty(ref _projects, value); }
        }

        private string _groupName;
        private ObservableCollection<IGTGenericProject> _projects;
    }
}
