/*
 * Turns off sync in a SQLite file: it opens the file with the shared password, then in one
 * transaction marks every tblSYNCSERVER row inactive and clears its path and server name.
 */
using System.Data.SQLite;
using Shared.Util;

namespace GARDENOR.Shared.DB.GARDENORMig
{
    public static class GTToLocalMigrator
    {
        public static void RemoveSyncServer(string db)
        {
            var path = $"Data Source={GTFileUtil.NormalizePath(db)};Version=3;Password={GTAbstractDataBase.Pwd};";

            SQLiteConnection con =
                new SQLiteConnection(path);
            // Waiting on OpenAsync blocks until the connection is open, so an open failure
            // surfaces before any transaction begins.
            con.OpenAsync().Wait();

            SQLiteTransaction transaction = null;

            try
            {
                transaction = con.BeginTransaction();

                new SQLiteCommand("UPDATE tblSYNCSERVER SET active = 0;", con, transaction)
                    .ExecuteNonQuery();
                new SQLiteCommand("UPDATE tblSYNCSERVER SET txtPath = NULL;", con, transaction)
                    .ExecuteNonQuery();
                new SQLiteCommand("UPDATE tblSYNCSERVER SET txtServername = NULL;", con, transaction)
                    .ExecuteNonQuery();

                transaction.Commit();
            }
            catch
            {
                // The exception is rethrown, so the caller can tell that the rows did not
                // change.
                transaction?.Rollback();
                throw;
            }
            finally
            {
                // Runs on both success and failure, after any rollback, so the connection is
                // closed either way.
                con.Close();
            }
        }
    }
}
