using Shared;
using Shared.AppStatus;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.DTO;
using Shared.DB.Model;
using System;
using System.Data.Entity;
using System.Linq;

namespace GARDENOR.Shared.DB
{
    /// <summary>
    /// CacheManager is static, so every derived instance shares it. Each constructor call replaces
    /// it, and it queries the most recently constructed database.
    /// </summary>
    public abstract class GTDataBaseCacheQuery : GTAbstractDataBase
    {
        /// <summary>
        /// Instance of <see cref="IGTDataBaseCache"/>
        /// </summary>
        protected static IGTDataBaseCache CacheManager { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GTDataBaseCacheQuery"/> class.
        /// </summary>
        protected GTDataBaseCacheQuery()
        {
            var appInstance = GTAbstractGlobals.CmdArgs;
            var appStatus = GTGlobals.AppStatus;

            // Admin mode is set by either the application state or a "gardenor:admin" command-line
            // key. Either one selects the tracking cache.
            if (appStatus.Contains(GTAppStates.Admin) || appInstance.ContainsKey("gardenor:admin"))
                CacheManager = new GTCacheQueriesTracking(this);
            else
                CacheManager = new GTCacheQueriesNonTracking(this);
        }
    }
}
