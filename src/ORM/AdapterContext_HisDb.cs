/*
 * EF6 context with two entity types mapped to views, plus raw helpers that work on the context's
 * own connection. OnModelCreating binds each DbSet's entity to a view name and key, so LINQ
 * queries on those sets read from the views. CreateParameter builds parameters from the
 * connection's provider, and ExeProcedure and ExecuteSql run on that same connection. A
 * transaction begun on the context before these calls also covers them.
 */
using System.Data;
using System.Data.Common;
using System.Data.Entity;

namespace Brivivia.CSPAdapter.ORM
{
    /// <summary>
    /// HIS数据库的EF上下文（连接串 ZJHIS）
    /// </summary>
    public class AdapterContext_HisDb : DbContext
    {
        /// <summary>
        /// Passing null turns off EF's database initializer, so first use never tries to create or
        /// check the schema.
        /// </summary>
        static AdapterContext_HisDb()
        {
            Database.SetInitializer<AdapterContext_HisDb>(null);
        }

        /// <summary>
        /// With the name= form, EF requires a ZJHIS entry in the config file and throws if it is
        /// absent.
        /// </summary>
        public AdapterContext_HisDb()
            : base("name=ZJHIS")
        {
        }

        /// <summary>
        /// 医院当天排班
        /// </summary>
        public DbSet<Db_YiYuanDTPBXX> Db_V_YIYUANDTPBXX_MCP { get; set; }

        /// <summary>
        /// 医院挂号优惠类别
        /// </summary>
        public DbSet<Db_YiYuanGHYHLBXX> Db_V_YIYUANGHYHLBXX_MCP { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Db_YiYuanDTPBXX>().ToTable("V_YIYUANDTPBXX_MCP").HasKey(e => e.DANGTIANPBID);
            modelBuilder.Entity<Db_YiYuanGHYHLBXX>().ToTable("V_YIYUANGHYHLBXX_MCP").HasKey(e => new { e.YOUHUILBDM, e.GUAHAOLBDM });
        }

        /// <summary>
        /// The factory comes from the connection of the passed context, not from this instance, so
        /// the parameter type matches that connection's provider.
        /// </summary>
        public DbParameter CreateParameter(DbContext context, string name, DbType type, object value, ParameterDirection direction)
        {
            return DBAccessor.NewParameter(DbProviderFactories.GetFactory(context.Database.Connection), name, type, value, direction);
        }

        /// <summary>
        /// 在上下文的连接和当前事务中执行存储过程，输出参数的值写回调用方的参数对象
        /// </summary>
        public DbCommand ExeProcedure(DbContext context, string procedureName, params DbParameter[] parameters)
        {
            DbConnection connection = context.Database.Connection;
            if (connection.State != ConnectionState.Open)
                connection.Open();
            DbCommand cmd = connection.CreateCommand();
            cmd.CommandText = procedureName;
            cmd.CommandType = CommandType.StoredProcedure;
            // ADO.NET providers such as SqlClient reject a command whose Transaction is unset
            // while its connection has an open transaction.
            if (context.Database.CurrentTransaction != null)
                cmd.Transaction = context.Database.CurrentTransaction.UnderlyingTransaction;
            cmd.Parameters.AddRange(parameters);
            cmd.ExecuteNonQuery();
            // Clearing detaches the parameters so the same objects can be added to another
            // command; output values stay on them.
            cmd.Parameters.Clear();
            return cmd;
        }

        /// <summary>
        /// 在当前事务中执行SQL，返回影响行数
        /// </summary>
        public int ExecuteSql(DbContext context, string sql, params DbParameter[] parameters)
        {
            // This joins the current transaction when one is open; otherwise EF6 wraps the
            // statement in a transaction of its own.
            return context.Database.ExecuteSqlCommand(sql, parameters);
        }
    }
}
