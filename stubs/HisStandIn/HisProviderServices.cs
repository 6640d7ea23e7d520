// Stand-in Entity Framework 6 provider services for the HIS provider: no EF6 provider for Oracle
// or PostgreSQL is served, so the provider manifest and the SQL come from EF6's own SQL Server
// provider, and the text (brackets and [dbo]. dropped) runs through HisCommand.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.SqlServer;

namespace HisStandIn
{
    public sealed class HisProviderServices : DbProviderServices
    {
        public static readonly HisProviderServices Instance = new HisProviderServices();

        private const string ManifestToken = "2008";

        protected override string GetDbProviderManifestToken(DbConnection connection) => ManifestToken;

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlProviderServices.Instance.GetProviderManifest(ManifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbCommand sql = SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            sql.CommandText = sql.CommandText.Replace("[dbo].", string.Empty).Replace("[", string.Empty).Replace("]", string.Empty);
            return new HisCommandDefinition(sql);
        }

        private sealed class HisCommandDefinition : DbCommandDefinition
        {
            private readonly DbCommand prototype;

            public HisCommandDefinition(DbCommand prototype)
            {
                this.prototype = prototype;
            }

            public override DbCommand CreateCommand()
            {
                var cmd = new HisCommand { CommandText = prototype.CommandText, CommandType = prototype.CommandType };
                foreach (DbParameter p in prototype.Parameters)
                    cmd.Parameters.Add(new HisParameter { ParameterName = p.ParameterName, DbType = p.DbType, Direction = p.Direction, Size = p.Size });
                return cmd;
            }
        }
    }
}
