/*
 * Works out which of nine rights apply to one user and exposes each as a bindable flag, alongside
 * the user's display name. Rights granted to everybody are combined with rights granted to the
 * user. Each flag is OR'd over every matching entry, so a single entry with value 1 grants the
 * right and no later entry can take it back. An unknown user gets an empty name and only the
 * everybody rights.
 */
using System;
using System.Collections.Generic;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.Enums;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
    public class GTUserRightDetailsViewModel : GTBindableBaseNoValidation
    {
        public bool CanBorrowLicenses
        {
            get { return _canBorrowLicenses; }
            set { SetProperty(ref _canBorrowLicenses, value); }
        }

        public bool CanDisableConfigs
        {
            get { return _canDisableConfigs; }
            set { SetProperty(ref _canDisableConfigs, value); }
        }

        public bool CanSeeAnalyze
        {
            get { return _canSeeAnalyze; }
            set { SetProperty(ref _canSeeAnalyze, value); }
        }

        public bool CanSeeAutoProjects
        {
            get { return _canSeeAutoProjects; }
            set { SetProperty(ref _canSeeAutoProjects, value); }
        }

        public bool CanSeeLicenses
        {
            get { return _canSeeLicenses; }
            set { SetProperty(ref _canSeeLicenses, value); }
        }

        public bool CanWorkOnServerRight
        {
            get { return _canWorkOnServerRight; }
            set { SetProperty(ref _canWorkOnServerRight, value); }
        }

        public bool GtfcAdminRight
        {
            get { return _gtfcAdminRight; }
            set { SetProperty(ref _gtfcAdminRight, value); }
        }

        public bool PauseSyncRight
        {
            get { return _pauseSyncRight; }
            set { SetProperty(ref _pauseSyncRight, value); }
        }

        public bool ProjectConfigRight
        {
            get { return _projectConfigRight; }
            set { SetProperty(ref _projectConfigRight, value); }
        }

        public string UserName
        {
            get { return _userName; }
            set { SetProperty(ref _userName, value); }
        }

        public GTUserRightDetailsViewModel(long userId)
        {
            var user = GTDataBase.GetInstance().GetUserById(userId);

            // The display name falls back from long alias to alias to login name; an unknown id
            // gives an empty string.
            UserName = user != null ? user.TxtSutAliasLong ?? user.TxtSutAlias ?? user.TxtUserName : string.Empty;

            var rightsList = new List<GTRightRightGroupAssociationDto>(GTDataBase.GetInstance().GetEverybodyRights());

            if (user != null)
            {
                // The user's own rights are looked up by the lower-cased login name.
                rightsList.AddRange(GTDataBase.GetInstance().GetUserRights(user.TxtUserName.ToLower()));
            }

            // When the count of project config rights is zero, this flag starts true, so everyone
            // may add project configs. Otherwise it starts false, like the other flags, which keep
            // their field default.
            ProjectConfigRight = GTDataBase.GetInstance().CountProjectConfigRights() == 0;

            foreach(var right in rightsList)
            {
                var enumVal = right.IntRightId;

                // Right ids that match none of the cases are ignored.
                switch (enumVal)
                {
                    case (long) GTRights.AddProjectConfig:
                        // Only the exact text 1 sets a flag. For example, an everybody entry of 0
                        // followed by a user entry of 1 gives true, and the reverse order also
                        // gives true, since |= never clears a flag.
                        ProjectConfigRight |= right.TxtValue == "1";
                        break;
                    case (long) GTRights.PauseSynchronize:
                        PauseSyncRight |= right.TxtValue == "1";
                        break;
                    case (long) GTRights.AdministrateGtfc:
                        GtfcAdminRight |= right.TxtValue == "1";
                        break;
                    case (long) GTRights.WorkOnServerIW:
                        CanWorkOnServerRight |= right.TxtValue == "1";
                        break;
                    case (long) GTRights.CanBorrowLicences:
                        CanBorrowLicenses |= right.TxtValue == "1";
                        break;
                    case (long) GTRights.CanDeactivateConfigs:
                        CanDisableConfigs |= right.TxtValue == "1";
                        break;
                    case (long) GTRights.CanSeeLicences:
                        CanSeeLicenses |= right.TxtValue == "1";
                        break;
                    case (long) GTRights.CanSeeProjectsAutomatic:
                        CanSeeAutoProjects |= right.TxtValue == "1";
                        break;
                    case (long) GTRights.CanSeeAnalyzeTab:
                        CanSeeAnalyze |= right.TxtValue == "1";
                        break;
                }
            }
        }

        private bool _canBorrowLicenses;
        private bool _canDisableConfigs;
        private bool _canSeeAnalyze;
        private bool _canSeeAutoProjects;
        private bool _canSeeLicenses;
        private bool _canWorkOnServerRight;
        private bool _gtfcAdminRight;
        private bool _pauseSyncRight;
        private bool _projectConfigRight;
        private string _userName;
    }
}
