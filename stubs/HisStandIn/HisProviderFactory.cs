// Stand-in ADO.NET provider for the hospital's HIS database (an Oracle server that can't be had
// here). It hands every command on to Npgsql against the PostgreSQL stand-in in stubs/his and
// adapts only what PostgreSQL can't take from Oracle's text: bare SYSDATE, name.NEXTVAL and
// stored-procedure commands (run as a positional CALL, as ODP.NET binds by position). Text
// parameters go as untyped literals so PostgreSQL converts them as Oracle would; empty strings
// go as NULL, as Oracle stores them. Registered in App.config as provider "HisStandIn".
using System.Data.Common;

namespace HisStandIn
{
    public sealed class HisProviderFactory : DbProviderFactory
    {
        public static readonly HisProviderFactory Instance = new HisProviderFactory();

        public override DbConnection CreateConnection() => new HisConnection();

        public override DbCommand CreateCommand() => new HisCommand();

        public override DbParameter CreateParameter() => new HisParameter();
    }
}
