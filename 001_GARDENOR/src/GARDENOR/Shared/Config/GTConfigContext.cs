/*
 * Entity Framework 6 context over an SQLite configuration database with ten tables, ranging from
 * config entries and hashes to LDAP responses and read messages. Instances come only from Create,
 * which builds the connection string and turns on automatic migration through
 * GTConfigDbConfiguration. The constructor fixes the loading and validation settings, and
 * OnModelCreating marks selected string columns as non-Unicode.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SQLite;

namespace GARDENOR.Shared.Config {
    using Model;

    internal class GTConfigContext : DbContext {
        public virtual DbSet<GTTblConfig> TblConfig { get; set; }
        public virtual DbSet<GTTblConfigHash> TblConfigHash { get; set; }
        public virtual DbSet<GTCreoPrjAnalysis> TblCreoPrjAnalysis { get; set; }
        public virtual DbSet<GTTblLastSyncServer> TblLastSyncServer { get; set; }
        public virtual DbSet<GTTblLastUnits> TblLastUnits { get; set; }
        public virtual DbSet<GTLdapResponses> TblLdapResponses { get; set; }
        public virtual DbSet<GTTblProjectCustom> TblProjectCustom { get; set; }
        public virtual DbSet<GTTblProjectStarts> TblProjectStarts { get; set; }
        public virtual DbSet<GTProtkDatEntries> TblProtkDatEntries { get; set; }
        public virtual DbSet<GTTblReadMessage> TblReadMessages { get; set; }

        private GTConfigContext(string connectionString, bool activateAutoMigration) :
            base(new SQLiteConnection { ConnectionString = connectionString }, true) {
            if (activateAutoMigration) {
                // SetInitializer is static per context type, so the most recently built context
                // decides for all of them. Passing true makes migrations use this context's
                // connection instead of a default one.
                Database.SetInitializer(new MigrateDatabaseToLatestVersion<GTConfigContext, GTConfigDbConfiguration>(
                    true));
            }
            else {
                Database.SetInitializer<GTConfigContext>(null);
            }
            // With proxies and lazy loading off, related entities are not loaded on access and
            // must be loaded explicitly, for example with Include.
            Configuration.ProxyCreationEnabled = false;
            Configuration.LazyLoadingEnabled = false;
            Configuration.AutoDetectChangesEnabled = true;
            Configuration.ValidateOnSaveEnabled = false;
        }


        protected override void OnModelCreating(DbModelBuilder modelBuilder) {
            base.OnModelCreating(modelBuilder);

            modelBuilder.Entity<GTTblConfig>().Property(e => e.Key)
                .IsUnicode(false);

            modelBuilder.Entity<GTTblConfig>().Property(e => e.Value)
                .IsUnicode(false);

            modelBuilder.Entity<GTTblConfigHash>().Property(e => e.Hash)
                .IsUnicode(false);

            modelBuilder.Entity<GTTblConfigHash>().Property(e => e.File)
                .IsUnicode(false);

            modelBuilder.Entity<GTTblLastSyncServer>().Property(e => e.ServerPath)
                .IsUnicode(false);

            modelBuilder.Entity<GTTblLastSyncServer>().Property(e => e.Destination)
                .IsUnicode(false);

            modelBuilder.Entity<GTTblProjectCustom>().Property(e => e.Key)
                .IsUnicode(false);

            modelBuilder.Entity<GTTblProjectCustom>().Property(e => e.Value)
                .IsUnicode(false);

            modelBuilder.Entity<GTLdapResponses>().Property(e => e.Dn)
                .IsUnicode(false);

            modelBuilder.Entity<GTLdapResponses>().Property(e => e.GroupName);
        }

        public static GTConfigContext Create(string db) {
            // Each pair of backslashes in the path becomes four, so a path that begins with two
            // backslashes, such as a network share, begins with four in the connection string.
            return new GTConfigContext("data source=" + db.Replace("\\\\", "\\\\\\\\") +
                                       ";Version=3;Password=<DB_PASSWORD>", true);
        }
    }
}
