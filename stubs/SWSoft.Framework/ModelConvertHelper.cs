// Stand-in for the outside framework's ModelConvertHelper<T>: maps DataTable rows to objects by
// column name (case-insensitive), converting each value to the property's type; unmatched columns
// and DBNull values are left alone.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace SWSoft.Framework
{
    public class ModelConvertHelper<T> where T : new()
    {
        public static IList<T> DataTableToModel(DataTable dt)
        {
            var result = new List<T>();
            var props = new Dictionary<DataColumn, PropertyInfo>();
            foreach (DataColumn col in dt.Columns)
            {
                PropertyInfo p = typeof(T).GetProperty(col.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (p != null && p.CanWrite)
                    props[col] = p;
            }
            foreach (DataRow row in dt.Rows)
            {
                T item = new T();
                foreach (var pair in props)
                {
                    object value = row[pair.Key];
                    if (value == null || value == DBNull.Value)
                        continue;
                    pair.Value.SetValue(item, ChangeType(value, pair.Value.PropertyType), null);
                }
                result.Add(item);
            }
            return result;
        }

        /// <summary>Runs the query through DBVisitor and maps the rows.</summary>
        public static IList<T> ConvertToModel(string sql)
        {
            return DataTableToModel(DBVisitor.ExecuteTable(sql));
        }

        public static object ChangeType(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
                return value;
            if (target == typeof(string))
                return value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (target.IsEnum)
                return Enum.Parse(target, Convert.ToString(value, CultureInfo.InvariantCulture));
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
