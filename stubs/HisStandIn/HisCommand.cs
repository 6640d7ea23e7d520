// Stand-in command for the HIS provider (see HisProviderFactory): rewrites the few Oracle-only
// pieces of the text and runs it through Npgsql.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace HisStandIn
{
    public sealed class HisCommand : DbCommand
    {
        private static readonly Regex SysDate = new Regex(@"\bSYSDATE\b", RegexOptions.IgnoreCase);
        private static readonly Regex NextVal = new Regex(@"\b(\w+)\.NEXTVAL\b", RegexOptions.IgnoreCase);
        private readonly HisParameterCollection parameters = new HisParameterCollection();

        public override string CommandText { get; set; } = string.Empty;

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection { get; set; }

        protected override DbParameterCollection DbParameterCollection => parameters;

        protected override DbTransaction DbTransaction { get; set; }

        /// <summary>
        /// Does nothing, so a running statement keeps going, whereas DbCommand.Cancel is meant to
        /// try to stop the command being run.
        /// </summary>
        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter() => new HisParameter();

        public override int ExecuteNonQuery()
        {
            if (CommandType == CommandType.StoredProcedure)
            {
                CallProcedure();
                return -1;
            }
            using (NpgsqlCommand cmd = BuildTextCommand())
                return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Ignores CommandType, so a stored-procedure command is sent as plain text instead of
        /// being called; the real provider calls the procedure here, as ExecuteNonQuery does in
        /// this stub.
        /// </summary>
        public override object ExecuteScalar()
        {
            using (NpgsqlCommand cmd = BuildTextCommand())
                return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Also ignores CommandType, so a stored procedure is not called through a reader either.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            NpgsqlCommand cmd = BuildTextCommand();
            return cmd.ExecuteReader(behavior);
        }

        private NpgsqlCommand NewInner(string text)
        {
            HisConnection conn = (HisConnection)Connection;
            var cmd = new NpgsqlCommand(text, conn.Inner) { CommandTimeout = CommandTimeout };
            if (Transaction != null)
                cmd.Transaction = ((HisTransaction)Transaction).Inner;
            return cmd;
        }

        private NpgsqlCommand BuildTextCommand()
        {
            NpgsqlCommand cmd = NewInner(Rewrite(CommandText));
            foreach (DbParameter p in parameters)
                cmd.Parameters.Add(ToNpgsql(p, p.ParameterName));
            return cmd;
        }

        /// <summary>CALL pkg.proc(inputs by position, NULL for outputs); the row returned holds the outputs in order.</summary>
        private void CallProcedure()
        {
            var args = new List<string>();
            var outputs = new List<DbParameter>();
            NpgsqlCommand cmd = NewInner(string.Empty);
            foreach (DbParameter p in parameters)
            {
                // A ReturnValue parameter becomes one more NULL argument to CALL and takes a
                // column of the returned row; the real provider calls a function and binds its
                // result to that parameter.
                if (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.ReturnValue)
                {
                    args.Add("NULL");
                    outputs.Add(p);
                    continue;
                }
                if (p.Direction == ParameterDirection.InputOutput)
                    outputs.Add(p);
                cmd.Parameters.Add(ToNpgsql(p, string.Empty));
                args.Add("$" + cmd.Parameters.Count);
            }
            cmd.CommandText = "CALL " + CommandText + "(" + string.Join(", ", args) + ")";
            using (cmd)
            using (NpgsqlDataReader reader = cmd.ExecuteReader())
            {
                if (outputs.Count > 0 && reader.Read())
                {
                    // Outputs past the row's last column keep their old value, whereas the real
                    // provider sets every output parameter after the call.
                    for (int i = 0; i < outputs.Count && i < reader.FieldCount; i++)
                        outputs[i].Value = reader.GetValue(i);
                }
            }
        }

        private static NpgsqlParameter ToNpgsql(DbParameter p, string name)
        {
            var result = new NpgsqlParameter { ParameterName = name };
            object value = p.Value;
            if (value == null || value == DBNull.Value || (value is string s && s.Length == 0))
            {
                result.Value = DBNull.Value;
                return result;
            }
            CultureInfo culture = CultureInfo.CurrentCulture;
            switch (p.DbType)
            {
                case DbType.AnsiString:
                case DbType.String:
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                    result.NpgsqlDbType = NpgsqlDbType.Unknown;
                    result.Value = Convert.ToString(value, culture);
                    break;
                case DbType.Int16:
                case DbType.Int32:
                    result.NpgsqlDbType = NpgsqlDbType.Integer;
                    result.Value = Convert.ToInt32(value, culture);
                    break;
                case DbType.Int64:
                    result.NpgsqlDbType = NpgsqlDbType.Bigint;
                    result.Value = Convert.ToInt64(value, culture);
                    break;
                case DbType.Decimal:
                case DbType.Double:
                case DbType.Single:
                case DbType.Currency:
                case DbType.VarNumeric:
                    result.NpgsqlDbType = NpgsqlDbType.Numeric;
                    result.Value = Convert.ToDecimal(value, culture);
                    break;
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTime2:
                    result.NpgsqlDbType = NpgsqlDbType.Timestamp;
                    result.Value = Convert.ToDateTime(value, culture);
                    break;
                default:
                    result.DbType = p.DbType;
                    result.Value = value;
                    break;
            }
            return result;
        }

        /// <summary>Replaces bare SYSDATE and name.NEXTVAL outside quoted literals.</summary>
        internal static string Rewrite(string sql)
        {
            var sb = new StringBuilder();
            string[] parts = sql.Split('\'');
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                    sb.Append('\'');
                sb.Append(i % 2 == 1 ? parts[i] : NextVal.Replace(SysDate.Replace(parts[i], "LOCALTIMESTAMP(0)"), "nextval('$1')"));
            }
            return sb.ToString();
        }
    }
}
