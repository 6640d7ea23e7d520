/*
 * Runs SQL against a configured connection string through the provider factory that the entry
 * names. Every public command or query goes through Run, which opens a fresh connection, executes
 * one command and disposes both, so no connection or transaction spans two calls. Query turns a
 * reader into a DataTable, and ExecuteList and ExecuteSingle shape that table into objects or a
 * scalar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Globalization;
using SWSoft.Framework;

namespace Brivivia.CSPAdapter.ORM
{
    /// <summary>
    /// HIS数据库访问：按连接串名称使用其指定的数据提供程序，每次调用在自己的连接上执行并提交
    /// </summary>
    public class DBAccessor : IDisposable
    {
        private readonly ConnectionStringSettings settings;
        /// <summary>
        /// Resolved once in the constructor and reused for every connection and parameter this
        /// instance creates.
        /// </summary>
        private readonly DbProviderFactory factory;

        public DBAccessor(string connectionName)
        {
            // Indexing by a name missing from the config returns null, hence the explicit check.
            settings = ConfigurationManager.ConnectionStrings[connectionName];
            if (settings == null)
                throw new ConfigurationErrorsException("未配置连接串：" + connectionName);
            factory = DbProviderFactories.GetFactory(settings.ProviderName);
        }

        public DbParameter CreateParameter(string name, DbType type, object value, ParameterDirection direction)
        {
            return NewParameter(factory, name, type, value, direction);
        }

        internal static DbParameter NewParameter(DbProviderFactory factory, string name, DbType type, object value, ParameterDirection direction)
        {
            DbParameter parameter = factory.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = type;
            parameter.Direction = direction;
            // In ADO.NET a null Value means no value was supplied; DBNull.Value sends SQL NULL
            // instead.
            parameter.Value = value ?? DBNull.Value;
            // Strings get an explicit Size equal to their length, so "ABCDE" gives 5; other values
            // leave Size to the provider.
            if (value is string text)
                parameter.Size = text.Length;
            return parameter;
        }

        public IList<T> ExecuteList<T>(string sql, params DbParameter[] parameters) where T : new()
        {
            // T needs a parameterless constructor; ModelConvertHelper does the row-to-object
            // conversion.
            return ModelConvertHelper<T>.DataTableToModel(Query(sql, parameters));
        }

        /// <summary>
        /// 简单类型取第一行第一列，实体类型取第一行；无数据时返回默认值
        /// </summary>
        public T ExecuteSingle<T>(string sql, params DbParameter[] parameters)
        {
            DataTable table = Query(sql, parameters);
            if (table.Rows.Count == 0)
                return default(T);
            // Unwrapping Nullable lets int? and similar types share the scalar path, because
            // Convert.ChangeType cannot target Nullable<int> and throws InvalidCastException.
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // IsPrimitive covers int, long, bool, double and the like, but not string, decimal or
            // DateTime, so those are listed separately.
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime))
            {
                object value = table.Rows[0][0];
                if (value == DBNull.Value)
                    return default(T);
                // For T = int?, a decimal cell of 3 converts to int 3, which then unboxes to int?.
                // The invariant culture turns decimal 1.5 into "1.5", never "1,5".
                return (T)(type == typeof(string) ? Convert.ToString(value, CultureInfo.InvariantCulture) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
            }
            // Reflection builds ModelConvertHelper<T> at run time, so this method needs no new()
            // constraint like ExecuteList has. list[0] relies on the row count checked above.
            IList list = (IList)typeof(ModelConvertHelper<>).MakeGenericType(typeof(T)).GetMethod("DataTableToModel").Invoke(null, new object[] { table });
            return (T)list[0];
        }

        public int ExecuteSql(string sql, params DbParameter[] parameters)
        {
            return Run(sql, parameters, cmd => cmd.ExecuteNonQuery());
        }

        public int ExecuteNonQuery(string sql)
        {
            return ExecuteSql(sql);
        }

        public DataTable ExecuteStoreQuery(string sql)
        {
            // Null parameters are allowed here because Run skips AddRange in that case.
            return Query(sql, null);
        }

        /// <summary>
        /// 每次调用自行打开并关闭连接，没有需要释放的资源
        /// </summary>
        public void Dispose()
        {
        }

        private DataTable Query(string sql, DbParameter[] parameters)
        {
            return Run(sql, parameters, cmd =>
            {
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    DataTable table = new DataTable();
                    for (int i = 0; i < reader.FieldCount; i++)
                        table.Columns.Add(table.Columns.Contains(reader.GetName(i)) ? reader.GetName(i) + i : reader.GetName(i), reader.GetFieldType(i));
                    // One buffer serves every row, because Rows.Add copies its values into a new
                    // row.
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        table.Rows.Add(values);
                    }
                    return table;
                }
            });
        }

        private TResult Run<TResult>(string sql, DbParameter[] parameters, Func<DbCommand, TResult> action)
        {
            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = settings.ConnectionString;
                connection.Open();
                using (DbCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    if (parameters != null)
                        cmd.Parameters.AddRange(parameters);
                    try
                    {
                        return action(cmd);
                    }
                    finally
                    {
                        // The finally block clears the parameters even after a failure, so the
                        // caller's parameter objects can go into another command; a parameter
                        // belongs to one collection at a time.
                        cmd.Parameters.Clear();
                    }
                }
            }
        }
    }
}
