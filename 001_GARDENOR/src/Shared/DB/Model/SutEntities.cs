using System;
using System.Data.Entity;
using System.Data.SQLite;
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DB;
using Shared.Messages;
using Shared.Util;

namespace Shared.DB.Model
{
    /// <summary>
    /// The context of sut.db, the central configuration. The schema is not created here: the
    /// database is used as it stands.
    /// </summary>
    internal class SutEntities : DbContext
    {
        public virtual DbSet<GTSyncServerUsage> SyncServerUsage { get; set; }
        public virtual DbSet<GTTblAccessGroup> TblAccessGroup { get; set; }
        public virtual DbSet<GTTblAccessGroupMember> TblAccessGroupMembers { get; set; }
        public virtual DbSet<GTTblAccessGroupUsage> TblAccessGroupUsage { get; set; }
        public virtual DbSet<GTTblComputer> TblComputer { get; set; }
        public virtual DbSet<GTTblComputerGroup> TblComputergroup { get; set; }
        public virtual DbSet<GTTblCreoLicFiles> TblCreoLicFiles { get; set; }
        public virtual DbSet<GTTblCreoLicServer> TblCreoLicServer { get; set; }
        public virtual DbSet<GTTblProjectGrouping> TblCustomProjectGroup { get; set; }
        public virtual DbSet<GTTblCustomProjectGroupAssociation> TblCustomProjectGroupAssociation { get; set; }
        public virtual DbSet<GTTblFreeStyleProject> TblFreeStyleProject { get; set; }
        public virtual DbSet<GARDENORLicServer> TblGARDENORLicServer { get; set; }
        public virtual DbSet<GTTblGardenorStatus> TblGardenorStatus { get; set; }
        public virtual DbSet<GTLdapQuery> TblLdapQuery { get; set; }
        public virtual DbSet<GTTblMultiUnitUnit> TblMultiUnitAggregation { get; set; }
        public virtual DbSet<GTTblProject> TblProject { get; set; }
        public virtual DbSet<GTTblProjectEnvAdd> TblProjectenvadd { get; set; }
        public virtual DbSet<GTTblProjectGroup> TblProjectgroup { get; set; }
        public virtual DbSet<GTTblProjectGroupDetails> TblProjectgroupdetails { get; set; }
        public virtual DbSet<GTTblProjectRights> TblProjectrights { get; set; }
        public virtual DbSet<GTTblPsfFileAggregation> TblPsfFileAggregation { get; set; }
        public virtual DbSet<GTRightGroups> TblRightGroup { get; set; }
        public virtual DbSet<GTRightRightGroupAssociation> TblRightRightGroupAssociation { get; set; }
        public virtual DbSet<GTShadowUser> TblShadowUser { get; set; }
        public virtual DbSet<GTSyncServer> TblSyncserver { get; set; }
        public virtual DbSet<GTSyncServerEnvRelation> TblSyncserverenvrelation { get; set; }
        public virtual DbSet<GTTblSystemEnv> TblSystemenv { get; set; }
        public virtual DbSet<GTTblSystemEnvAdd> TblSystemenvadd { get; set; }
        public virtual DbSet<GTUnit> TblUnit { get; set; }
        public virtual DbSet<GTTblUser> TblUser { get; set; }
        public virtual DbSet<GTUserRightGroupAssociation> TblUserRightGroupAssociation { get; set; }
        public virtual DbSet<GTTblUserGroup> TblUsergroup { get; set; }

        /// <summary>
        /// The context owns the SQLite connection and disposes it with itself.
        /// </summary>
        private SutEntities(string connectionString) :
            base(new SQLiteConnection { ConnectionString = connectionString }, true)
        {
            Database.SetInitializer<SutEntities>(null);
        }

        public static SutEntities Create(string db)
        {
            return new SutEntities("data source=" + db + ";Version=3;Password=" + GTAbstractDataBase.Pwd);
        }

        /// <summary>
        /// Copies the database file into the folder dst, as a time-stamped backup when backup is
        /// set; false when the copy fails.
        /// </summary>
        public static bool CopyDbToServer(string src, string dst, bool backup)
        {
            try
            {
                var name = backup
                    ? Path.GetFileNameWithoutExtension(src) + DateTime.Now.ToString("_yyyyMMddHHmmss") + Path.GetExtension(src)
                    : Path.GetFileName(src);
                GTFileUtil.Copy(src, Path.Combine(dst, name));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Every save is announced with GTDbAfterSaveMessage: it marks the database changed and
        /// enables the Configurator's Save item.
        /// </summary>
        public override int SaveChanges()
        {
            var count = base.SaveChanges();
            Messenger.Default.Send(new GTDbAfterSaveMessage());
            return count;
        }

        public void Close()
        {
            Database.Connection.Close();
            Dispose();
        }
    }
}
