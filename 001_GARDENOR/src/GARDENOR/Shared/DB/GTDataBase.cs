namespace GARDENOR.Shared.DB
{
    /// <summary>
    /// This Class Stores DataBase Access MethodsFor GARDENOR Application.
    /// </summary>
    public sealed class GTDataBase : GTDataBaseDelete
    {
        /// <summary>
        /// This Class Stores DataBase Access MethodsFor GARDENOR Application.
        /// </summary>
        private GTDataBase()
        {

        }

        /// <summary>
        /// Store Database Cache.
        /// </summary>
        public static IGTDataBaseCache GetCacheCreate()
        {
            // The cache is built by GTDataBaseCacheQuery, so every caller shares the same
            // CacheManager and its fetched tables.
            return GTDataBaseCacheQuery.CacheManager;
        }

        /// <summary>
        /// Returns the shared instance of the GardenorDataBase Methods Query Database.
        /// </summary>
        public static IGTDataBase GetInstance()
        {
            // Always the one object built at type load, so no locking is needed to create it.
            return Instance;
        }
        
        /// <summary>
        /// The single instance of the <see cref="GTDataBase"/> class.
        /// </summary>
        private static readonly GTAbstractDataBase Instance = new GTDataBase();
    }
}
