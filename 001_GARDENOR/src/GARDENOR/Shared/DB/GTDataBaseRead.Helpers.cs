/*
 * Helpers for the partial GTDataBaseRead class. One method files a Creo project under the project
 * group names a user may see. Others clear the sync server tables and reset the SQLite row counter
 * before a new server row is inserted, and one builds an in-memory placeholder user. Errors in the
 * project check and in the table clearing are swallowed, so callers never see them.
 */
using System.Collections.Generic;
using System.Linq;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.Model;
using Shared.DB.Enums;

namespace GARDENOR.Shared.DB
{
    public abstract partial class GTDataBaseRead : GTDataBaseCacheQuery
    {
        /// <summary>
        /// Skips locked projects, and group-restricted projects whose user list lacks the
        /// lower-cased name. An unrestricted project goes under the empty-string key.
        /// </summary>
        private void CheckAddProjectToDict(IDictionary<string, List<GTCreoProjectDto>> filteredPrjs,
            GTCreoProjectDto prj, string userName)
        {
            try
            {
                if (prj.BlnLocked ||
                    (prj.BlnUseGroups && !GetUsersForProject(prj.IntProjectId, GTProjectType.Creo).Contains(userName.ToLower())))
                    return;

                if (prj.BlnUseGroups)
                {
                    var userId = this.GetUserByName(userName).IntUserId;
                    // Yields the names of project groups that give rights on this project through
                    // project-rights access groups listing the user as a User member.
                    var groups = (from pr in Cache.TblProjectrightsDto
                        join pg in Cache.TblProjectgroupDto on pr.IntProjectGroupId equals
                            pg.IntProjectGroupId
                        join agu in Cache.TblAccessGroupUsageDto on pr.IntProjectGroupId
                            equals agu.UserId
                        join agm in Cache.TblAccessGroupMembersDto on agu.GroupId equals agm
                            .IntGroupId
                        where
                            agu.UsageType == GTAccessGroupType.ProjectRights &&
                            agm.AccessType == GTAccessType.User &&
                            agm.IntMemberId == userId && pr.IntProjectId == prj.IntProjectId
                        select pg.TxtProjectGroupName);
                    // Distinct keeps a group reached through several access groups from adding the
                    // project twice under one key.
                    foreach (var group in groups.Distinct())
                    {
                        AddPrjToDict(filteredPrjs, group, prj);
                    }
                }
                else
                {
                    AddPrjToDict(filteredPrjs, "", prj);
                }
            }
            catch
            {
                //swallow!
            }
        }

        

        private GTSyncServer CreateServer(long id)
        {
            // Existing server and relation rows are queued for removal first. SaveChanges then
            // commits those removals together with the insert.
            DeleteSyncServerAndReset();
            DeleteSyncServerRelationAndReset();
            var server = new GTSyncServer {IntId = id};
            Entities.TblSyncserver.Add(server);
            Entities.SaveChanges();
            return server;
        }

        private void DeleteSyncServerAndReset()
        {
            try
            {
                Entities.TblSyncserver.RemoveRange(Entities.TblSyncserver.ToList());
                Entities.Database.ExecuteSqlCommand(
                    "UPDATE SQLITE_SEQUENCE SET SEQ=0 WHERE NAME='tblSYNCSERVER'");
            }
            catch{
                //swallow!
            }
        }

        private void DeleteSyncServerRelationAndReset()
        {
            try
            {

                Entities.TblSyncserverenvrelation.RemoveRange(Entities.TblSyncserverenvrelation.ToList());
                Entities.Database.ExecuteSqlCommand(
                    "UPDATE SQLITE_SEQUENCE SET SEQ=0 WHERE NAME='tblSYNCSERVER'");
            }
            catch { 
                //swallow! sqlite ef6 is not first class citizen
            }
        }
        /// <summary>
        /// Builds an "Everyone" user with id -1 in memory only; it is never added to Entities.
        /// </summary>
        private static GTTblUserDto GenerateEverybody()
        {
            var everybody=new GTTblUserDto();
            everybody.IntUserId = -1;
            everybody.TxtUserName = "Everyone";
            return everybody;
        }

        

    }
}
