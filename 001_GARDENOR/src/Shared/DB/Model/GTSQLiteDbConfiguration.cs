using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.SQLite;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace Shared.DB.Model
{
    /// <summary>
    /// Registers System.Data.SQLite for Entity Framework under the invariant name the migrations
    /// configuration uses ("System.Data.SQLite"): the ADO.NET factory and the EF provider services.
    /// EF finds this class in the assembly of SutEntities and GTConfigContext.
    /// </summary>
    public class GTSQLiteDbConfiguration : DbConfiguration
    {
        public GTSQLiteDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderServices("System.Data.SQLite", new GTSQLiteProviderServices());
        }
    }

    /// <summary>
    /// A bridge between two served package versions. System.Data.SQLite.EF6 1.0.115.5 was built
    /// against System.Data.SQLite 1.0.115.5; GARDENOR runs on System.Data.SQLite 2.0.4 (with the
    /// SQLite3MC native library for the password). Of all it uses, only the provider manifest's
    /// constructor breaks: it calls SQLiteConnection.ParseConnectionString(string, bool, bool), which
    /// 2.0.4 has with a fourth parameter (MissingMethodException). So everything is handed on to the
    /// served SQLiteProviderServices, and the served SQLiteProviderManifest is made here without that
    /// call: its base is built from the served manifest XML and its options are set from the token
    /// parsed by 2.0.4's own overload.
    /// </summary>
    internal sealed class GTSQLiteProviderServices : DbProviderServices
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly DbProviderServices Served = (DbProviderServices)((IServiceProvider)System.Data.SQLite.EF6.SQLiteProviderFactory.Instance)
            .GetService(typeof(DbProviderServices));

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return Served.CreateCommandDefinition(providerManifest, commandTree);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return Served.GetProviderManifestToken(connection);
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            var type = Served.GetType().Assembly.GetType("System.Data.SQLite.EF6.SQLiteProviderManifest", true);
            var manifest = FormatterServices.GetUninitializedObject(type);
            var xml = (XmlReader)type.GetMethod("GetProviderManifest", Members).Invoke(null, null);
            typeof(DbXmlEnabledProviderManifest).GetConstructor(Members, null, new[] { typeof(XmlReader) }, null)
                .Invoke(manifest, new object[] { xml });
            var options = typeof(SQLiteConnection).GetMethod("ParseConnectionString", Members, null,
                    new[] { typeof(string), typeof(bool), typeof(bool), typeof(bool) }, null)
                .Invoke(null, new object[] { manifestToken, false, true, false });
            type.GetMethod("SetFromOptions", Members).Invoke(manifest, new[] { options });
            return (DbProviderManifest)manifest;
        }
    }
}
