/*
 * Thin wrapper that reads and writes per-project key/value customizations in the shared GTConfigDb
 * instance, keyed by project id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARDENOR.Shared.Config;

namespace Shared.DApp.Generic {
    public class GTUserCustomizations {
        private readonly GTConfigDb _db = GTConfigDb.Instance;

        public void AddUserCustomization(long pid, string key, string value) {
            _db.AddToCustomContext(pid, key, value);
        }

        public List<GTTblProjectCustom> GetCustomizations(long pid) => _db.GetCustomizations(pid);

        public void RemoveUserCustomization(long pid, string key) {
            // The removal runs on a thread-pool task that is not awaited, so it may still be
            // pending when this returns, and its exceptions never reach the caller.
            Task.Run(() => _db.RemoveUserCustomization(pid, key));
        }
    }
}
