/*
 * Extension methods that turn computer and user DTO lists into import records. Fields are copied
 * one to one, and each group id is replaced by that group's name read from the database. Output
 * order and count match the input.
 */
using System;
using System.Collections.Generic;

using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Import;

namespace GARDENOR.Shared.Util
{
    public static class GTExportUtil
    {
        public static List<GTImportCmp> AsImportCmp(this List<GTTblComputerDto> dto)
        {
            var result = new List<GTImportCmp>(dto.Count);
            foreach (var cmp in dto)
            {
                // A null group id gives an empty group name. Otherwise one database lookup runs
                // per item, so 100 grouped computers cost 100 group queries.
                result.Add(new GTImportCmp
                {
                    COMPUTERGROUP = cmp.IntComputerGroupId != null ? GTDataBase.GetInstance().GetComputerGroup((long)cmp.IntComputerGroupId).TxtComputerGroupName : "",
                    COMPUTERNAME = cmp.TxtComputerName,
                    DESCRIPTION = cmp.TxtComment
                });
            }

            return result;
        }

        /// <summary>
        /// Same mapping for users. The list is sized from dto.Count first, so a null list throws at
        /// once.
        /// </summary>
        public static List<GTImportUsr> AsImportUser(this List<GTTblUserDto> dto)
        {
            var result = new List<GTImportUsr>(dto.Count);
            foreach (var usr in dto)
            {
                result.Add(new GTImportUsr
                {
                    USERNAME = usr.TxtUserName,
                    EMAIL = usr.TxtEmail,
                    USERGROUP = usr.IntUserGroupId != null ? GTDataBase.GetInstance().GetUserGroup((long)usr.IntUserGroupId).TxtUserGroupName : "",
                    ALIAS = usr.TxtSutAlias,
                    ALIASLONG = usr.TxtSutAliasLong,
                    ALIASSHORT = usr.TxtSutAliasShort,
                    DESCRIPTION = usr.TxtComment
                });
            }

            return result;
        }
    }
}
