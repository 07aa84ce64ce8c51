using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.SQLite.EF6.Migrations;

namespace Shared.Migrations
{
    /// <summary>
    /// Configuration for the migration of the databasemodel
    /// </summary>
    /// <typeparam name="C"></typeparam>
    internal abstract class Configuration<C> : DbMigrationsConfiguration<C> where C : DbContext
    {
        /// <inheritdoc />
        /// <summary>
        /// Configuration
        /// </summary>
        protected Configuration()
        {
            // Model changes are applied without explicit migration classes. A change that would
            // lose data makes the migration throw instead.
            AutomaticMigrationsEnabled = true; //Enable automatic database migration
            AutomaticMigrationDataLossAllowed = false; //Disallow data loss

            // Registers the SQLite SQL generator for the System.Data.SQLite provider.
            SetSqlGenerator("System.Data.SQLite", new SQLiteMigrationSqlGenerator());
        }
    }
}
