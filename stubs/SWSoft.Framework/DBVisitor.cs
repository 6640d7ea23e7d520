// Stand-in for the outside data-access framework's DBVisitor (SWSoft.Framework), which the
// adapter uses for plain SQL reads. Own code written from its callers: ConnectionString takes the
// connection-string entry the OSPMenZhen constructor hands it; ExecuteTable runs the SQL through the
// ADO.NET provider that entry names and returns the rows as a DataTable, binding Params.Items.
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace SWSoft.Framework
{
    public static class DBVisitor
    {
        public static ConnectionStringSettings ConnectionString { get; set; }

        public static DataTable ExecuteTable(string sql)
        {
            return ExecuteTable(sql, string.Empty);
        }

        /// <summary>Runs the query; tableName names the returned table when given.</summary>
        public static DataTable ExecuteTable(string sql, string tableName)
        {
            if (ConnectionString == null)
                throw new InvalidOperationException("DBVisitor.ConnectionString is not set");
            DbProviderFactory factory = DbProviderFactories.GetFactory(ConnectionString.ProviderName);
            using (DbConnection conn = factory.CreateConnection())
            {
                conn.ConnectionString = ConnectionString.ConnectionString;
                conn.Open();
                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    foreach (Parameter item in Params.Items)
                    {
                        DbParameter p = cmd.CreateParameter();
                        p.ParameterName = item.Name;
                        p.Value = item.Value ?? DBNull.Value;
                        cmd.Parameters.Add(p);
                    }
                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        return ReadTable(reader, tableName);
                    }
                }
            }
        }

        /// <summary>Copies a reader's rows into a DataTable with the reader's column names and types.</summary>
        public static DataTable ReadTable(DbDataReader reader, string tableName = "")
        {
            DataTable table = string.IsNullOrEmpty(tableName) ? new DataTable() : new DataTable(tableName);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                if (table.Columns.Contains(name))
                    name = name + "_" + i;
                table.Columns.Add(name, reader.GetFieldType(i));
            }
            object[] values = new object[reader.FieldCount];
            while (reader.Read())
            {
                reader.GetValues(values);
                table.Rows.Add(values);
            }
            return table;
        }
    }
}
