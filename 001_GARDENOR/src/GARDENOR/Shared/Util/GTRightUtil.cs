/*
 * Decides whether a computer or user may use a project or unit by comparing its name with the
 * lists the database returns. An entry matches when it equals the name ignoring case or, read as a
 * regex anchored at both ends, matches the whole name. Inside the try blocks, First throwing on no
 * match becomes false, as does any other exception there. The Everyone and LDAP checks take their
 * answer from the database and the config.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.Config;


namespace GARDENOR.Shared.Util
{
    public static class GTRightUtil
    {
        /// <summary>
        /// A cheap case-insensitive Contains runs first and returns true without building any
        /// Regex. Only on a miss is the list fetched again and scanned as patterns. A null
        /// computername means the local machine name.
        /// </summary>
        public static bool ComputerHasProjectRights(long projectId, GTProjectType prjType, string computername = null)
        {

            if (GTDataBase.GetInstance().GetComputerForProject(projectId, prjType).Contains(computername ?? Environment.MachineName, StringComparer.OrdinalIgnoreCase))
            {
                return true;
            }

            try
            {
                //check for regex
                GTDataBase.GetInstance().GetComputerForProject(projectId, prjType).First(x =>
                {
                    if (string.Equals(x, computername ?? Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }

                    // The regex is case-sensitive, unlike the equality test. The entry "PC-.*"
                    // becomes "^PC-.*$", which matches "PC-07" but not "pc-07".
                    return new Regex("^" + x + "$").Matches(computername ?? Environment.MachineName).Count > 0;
                });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same rule for units, but with no Contains pre-check, so every call goes through the
        /// First scan and its exception path.
        /// </summary>
        public static bool ComputerHasUnitRights(long unitId, string computername = null)
        {
            try
            {
                GTDataBase.GetInstance().GetComputerForUnit(unitId).First(x =>
                {
                    if (string.Equals(x.TxtComputerName, computername ?? Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }

                    if (new Regex("^" + x.TxtComputerName + "$").Matches(computername ?? Environment.MachineName).Count > 0)
                    {
                        return true;
                    }

                    return false;
                });
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool EveryoneHasProjectRights(long projectId, GTProjectType prjType)
        {
            return GTDataBase.GetInstance().CheckEveryoneForProject(projectId, prjType);
        }

        public static bool LdapHasProjectRights(long projectId, GTProjectType prjType)
        {
            // True as soon as IsValidLdapGroup accepts any LDAP query assigned to the project. An
            // empty list gives false.
            return GTDataBase.GetInstance().GetLdapQueriesForProject(projectId, prjType).Any(query => GTConfigDb.Instance.IsValidLdapGroup(query));
        }

        public static bool LdapHasUnitRights(long unitId)
        {
            return GTDataBase.GetInstance().GetLdapForUnit(unitId).Any(query => GTConfigDb.Instance.IsValidLdapGroup(query));
        }

        public static bool UserHasProjectRights(long projectId, GTProjectType prjType, string username = null)
        {
            if (GTDataBase.GetInstance().GetUsersForProject(projectId, prjType).Contains(username ?? Environment.UserName, StringComparer.OrdinalIgnoreCase))
            {
                return true;
            }

            try
            {
                //check for regex
                GTDataBase.GetInstance().GetUsersForProject(projectId, prjType).First(x =>
                {
                    if (string.Equals(x, username ?? Environment.UserName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }

                    return new Regex("^" + x + "$").Matches(username ?? Environment.UserName).Count > 0;
                });
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool UserHasUnitRights(long unitId, string username = null)
        {
            try
            {
                GTDataBase.GetInstance().GetUsersForUnit(unitId).First(x =>
                {
                    // An entry whose IntUserId is -1 matches every user name, so such an
                    // assignment opens the unit to everyone.
                    if (string.Equals(x.TxtUserName, username ?? Environment.UserName, StringComparison.OrdinalIgnoreCase) || x.IntUserId == -1)
                    {
                        return true;
                    }

                    return new Regex("^" + x.TxtUserName + "$").Matches(username ?? Environment.UserName).Count > 0;
                });
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
