/*
 * Backs an authorization group editor. It loads every access group from the database, keeps one
 * selected group, and points three member controls at that group's id. Any assignment to
 * CurrentGroup refetches all three controls, so changing the selection always reloads the members
 * too. Creating or deleting a group goes to the database first; the list is then reloaded and a
 * group is selected again.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Configurator.UI;
using GARDENOR.Configurator.UI.Controls;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.Util;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
    public class GTAuthorizationGroupViewModel : GTBindableBaseNoValidation, IGTHasFetch
    {
        public ObservableCollection<GTTblAccessGroupDto> AccessGroups
        {
            get => _accessGroups;
            set => SetProperty(ref _accessGroups, value);
        }

        public GTTblAccessGroupDto CurrentGroup
        {
            get => _currentGroup;
            set
            {
                // The member controls are refetched on every assignment, even when the same group
                // is set again. A null group makes them fetch with id 0.
                SetProperty(ref _currentGroup, value);
                FetchMembers();
            }
        }

        public GTLdapMemberControl LdpaContent
        {
            get => _ldpaContent;
            set => SetProperty(ref _ldpaContent, value);
        }

        public GTNamedUserGrid UserContent
        {
            get => _userContent;
            set => SetProperty(ref _userContent, value);
        }

        public GTNamedComputerGrid ComputerContent
        {
            get => _computerContent;
            set => SetProperty(ref _computerContent, value);
        }


        public GTAuthorizationGroupViewModel()
        {
            // CurrentGroup is still null here, so each control starts on id 0. The controls must
            // exist before FetchData runs, because the selection it makes calls FetchMembers,
            // which skips any control that is null.
            LdpaContent = new GTLdapMemberControl(CurrentGroup?.IntId ?? 0, true);
            UserContent = new GTNamedUserGrid(CurrentGroup?.IntId ?? 0, true);
            ComputerContent = new GTNamedComputerGrid(CurrentGroup?.IntId ?? 0, true);

            FetchData();

            SelectFirstMember();
        }

        public void FetchData()
        {
            // _accessGroups is created by its field initializer, which runs before the constructor
            // body, so the collection exists on the first call. The list is cleared and refilled
            // in place, so bindings keep the same collection.
            AccessGroups.Clear();
            foreach (var group in GTDataBase.GetInstance().GetAllAuthorizationGroupViewModel())
            {
                AccessGroups.Add(group);
            }

            if (_currentGroup != null)
            {
                try
                {
                    // Replaces the old selection with the matching instance from the fresh list,
                    // using the DTO's Equals. If nothing matches, First throws and the catch picks
                    // the first group, or null when the list is empty.
                    CurrentGroup = AccessGroups.First(x => x.Equals(CurrentGroup));
                }
                catch
                {
                    CurrentGroup = AccessGroups.Count > 0 ? AccessGroups.First() : null;
                }
            }
            else CurrentGroup = AccessGroups.Count > 0 ? AccessGroups.First() : null;
        }

        public void CreateNewGroup()
        {
            var newEntity = GTDataBase.GetInstance().CreateAccessGroup();

            FetchData();

            // FirstOrDefault gives null if the new entity is not found after reloading; the
            // members are then fetched with id 0.
            CurrentGroup = AccessGroups.FirstOrDefault(x => x.Equals(newEntity));
        }

        public void OnDelete(GTTblAccessGroupDto groupToDelete)
        {
            GTDataBase.GetInstance().DeleteAccessGroup(groupToDelete);

            FetchData();

            // FetchData has already moved the selection off a deleted group. If the list became
            // empty the selection is null, so this check fails and SelectFirstMember runs.
            if (AccessGroups.Contains(CurrentGroup)) return;

            SelectFirstMember();
        }

        private void FetchMembers()
        {
            LdpaContent?.Fetch(CurrentGroup?.IntId ?? 0);

            UserContent?.Fetch(CurrentGroup?.IntId ?? 0);

            ComputerContent?.Fetch(CurrentGroup?.IntId ?? 0);
        }

        private void SelectFirstMember()
        {
            try
            {
                CurrentGroup = AccessGroups.First();
            }
            catch
            {
                // With no groups, the selection becomes a new empty DTO rather than null, and the
                // member controls are fetched with that DTO's id.
                CurrentGroup = new GTTblAccessGroupDto();
            }
        }

        private ObservableCollection<GTTblAccessGroupDto> _accessGroups = new ObservableCollection<GTTblAccessGroupDto>();
        private GTTblAccessGroupDto _currentGroup;
        private GTLdapMemberControl _ldpaContent;
        private GTNamedUserGrid _userContent;
        private GTNamedComputerGrid _computerContent;
    }
}
