/*
 * Works out which actions the current user may perform, using database right records and the
 * application state, and logs the rights that were granted. The constructor subscribes to
 * database-loaded and app-status-changed messages, then reads the rights once straight away. Each
 * read clears every flag and collects right records from four sources: everyone, the current
 * Windows user name, the machine name and LDAP. Each recognised right whose value is "1" is ORed
 * into its flag, then the Local/Hotline overrides are applied and the result is logged. A status
 * change on its own only adds rights on top of the current flags and never clears any.
 */
using System;
using NLog;
using System.Collections.Generic;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared;
using Shared.AppStatus;
using Shared.Messages;
using GalaSoft.MvvmLight.Messaging;

namespace GARDENOR
{
    public class GTUserRights
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Every flag has a private setter, so only ClearUserRights, ReadRights and
        /// AfterAppStatusChanged change them.
        /// </summary>
        public bool CanBorrowLicenses { get; private set; }

        public bool CanCreateProjectReport { get; private set; }

        public bool CanDisableConfigs { get; private set; }

        public bool CanDisableUserConfigs { get; private set; }

        public bool CanEnterProjectConfigurator { get; private set; }


        public bool CanPauseSync { get; private set; }


        public bool CanSeeAnalyze { get; private set; }


        public bool CanSeeAutoProject { get; private set; }


        public bool CanSeeConfigs { get; private set; }


        public bool CanSeeLicenses { get; private set; }


        public bool CanSeeProjectInformation { get; private set; }


        public bool CanSeeUserCustomUi { get; private set; }


        public bool CanWorkOnServer { get; private set; }


        public bool IsGtfcAdmin { get; private set; }

        //Hotline and Local mode have admin rights.
        private void AfterAppStatusChanged(GTAppStatusChangedMessage msg)
        {
            if (GTGlobals.AppStatus.Contains(GTAppStates.Local) || GTGlobals.AppStatus.Contains(GTAppStates.Hotline))
            {
                CanEnterProjectConfigurator = true;

                //HOTLINE has all the rights.
                if (GTGlobals.AppStatus.Contains(GTAppStates.Hotline))
                {
                    CanSeeProjectInformation = true;
                    CanPauseSync = true;
                    IsGtfcAdmin = true;
                    CanWorkOnServer = true;
                    CanBorrowLicenses = true;
                    CanSeeConfigs = true;
                    CanDisableConfigs = true;
                    CanDisableUserConfigs = true;
                    CanSeeLicenses = true;
                    CanSeeAutoProject = true;
                    CanSeeAnalyze = true;
                    CanSeeUserCustomUi = true;
                    CanCreateProjectReport = true;
                }
            }
        }

        /// <summary>
        /// Needed before every read because ReadRights merges with OR, so a right revoked in the
        /// database would otherwise stay true after a reload.
        /// </summary>
        private void ClearUserRights()
        {
            CanEnterProjectConfigurator = false;
            CanPauseSync = false;
            IsGtfcAdmin = false;
            CanWorkOnServer = false;
            CanBorrowLicenses = false;
            CanSeeConfigs = false;
            CanDisableConfigs = false;
            CanDisableUserConfigs = false;
            CanSeeLicenses = false;
            CanSeeAutoProject = false;
            CanSeeAnalyze = false;
            CanSeeUserCustomUi = false;
            CanCreateProjectReport = false;
            CanSeeProjectInformation = false;
        }

        /// <summary>
        /// Only granted rights are written, each indented by five spaces and a dash, for example "
        /// -Can borrow licenses".
        /// </summary>
        private static void LogRight(bool right, string txt)
        {
            if (right)
                Logger.Info("{0}{1}{2}", new string(' ', 5), '-', txt);
        }

        private void LogUserRights()
        {
            Logger.Info("{0}", "User has rights: ");
            LogRight(CanEnterProjectConfigurator, "Can enter project configurator");
            LogRight(CanPauseSync, "Can pause synchronization");
            LogRight(IsGtfcAdmin, "Is GTFC Admin");
            LogRight(CanWorkOnServer, "Can work on server");
            LogRight(CanBorrowLicenses, "Can borrow licenses");
            LogRight(CanDisableConfigs, "Can disable configs");
            LogRight(CanSeeLicenses, "Can see licenses");
            LogRight(CanSeeAutoProject, "Can see auto projects");
            LogRight(CanSeeAnalyze, "Can analyze projects");
            LogRight(CanSeeUserCustomUi, "Can see user customization ui tab");
            LogRight(CanCreateProjectReport, "Can create project report");
            LogRight(CanSeeProjectInformation, "Can see project information");
        }


        /// <summary>
        /// Handlers are registered before the first read, and that read reaches the database right
        /// away, so GTDataBase.GetInstance() must already be usable when this object is built.
        /// </summary>
        public GTUserRights()
        {
            Messenger.Default.Register<GTDatabaseLoaded>(this, ReadRights);
            Messenger.Default.Register<GTAppStatusChangedMessage>(this, AfterAppStatusChanged);
            ReadRights();
        }

        /// <summary>
        /// The parameter is unused and defaults to null so that the constructor can call this
        /// directly as well as through the message.
        /// </summary>
        private void ReadRights(GTDatabaseLoaded obj = null)
        {
            // Reset all rights.
            ClearUserRights();

            // Because the flags are merged with OR, duplicate records across sources do no harm. A
            // right set to "1" by any source stays granted even if another source holds "0" for
            // it.
            List<GTRightRightGroupAssociationDto> rights = new List<GTRightRightGroupAssociationDto>(
                GTDataBase.GetInstance().GetEverybodyRights()
            );
            rights.AddRange(GTDataBase.GetInstance().GetUserRights(System.Environment.UserName));
            rights.AddRange(GTDataBase.GetInstance().GetUserRightsForComputer(System.Environment.MachineName));
            rights.AddRange(GTDataBase.GetInstance().GetUserRightsForLdap());

            // If there are no project config rights, project configurator can be entered.
            CanEnterProjectConfigurator = GTDataBase.GetInstance().CountProjectConfigRights() == 0;
            foreach (GTRightRightGroupAssociationDto driDto in rights)
           {
                // Ids outside 0–13 fall through and are ignored. Only the exact text "1" grants a
                // right, so values like "true" or " 1" do not.
                switch (driDto.IntRightId)
                {
                    case 0:
                        CanEnterProjectConfigurator |= driDto.TxtValue == "1";
                        break;
                    case 1:
                        CanPauseSync |= driDto.TxtValue == "1";
                        break;
                    case 2:
                        IsGtfcAdmin |= driDto.TxtValue == "1";
                        break;
                    case 3:
                        CanWorkOnServer |= driDto.TxtValue == "1";
                        break;
                    case 4:
                        CanBorrowLicenses |= driDto.TxtValue == "1";
                        break;
                    case 5:
                        CanSeeConfigs |= driDto.TxtValue == "1";
                        break;
                    case 6:
                        CanDisableConfigs |= driDto.TxtValue == "1";
                        break;
                    case 7:
                        CanDisableUserConfigs |= driDto.TxtValue == "1";
                        break;
                    case 8:
                        CanSeeLicenses |= driDto.TxtValue == "1";
                        break;
                    case 9:
                        CanSeeAutoProject |= driDto.TxtValue == "1";
                        break;
                    case 10:
                        CanSeeAnalyze |= driDto.TxtValue == "1";
                        break;
                    case 11:
                        CanSeeUserCustomUi |= driDto.TxtValue == "1";
                        break;
                    case 12:
                        CanCreateProjectReport |= driDto.TxtValue == "1";
                        break;
                    case 13:
                        CanSeeProjectInformation |= driDto.TxtValue == "1";
                        break;
                }
            }

            // The overrides run after the database rights because ClearUserRights wiped any
            // Local/Hotline grants at the start of this read.
            AfterAppStatusChanged(null);

            // Logging comes last so that it reflects the final flags, including the status
            // overrides.
            LogUserRights();
        }
    }
}
