// Stand-in for the IDbConnection extensions of the Dapper.Extra package (Insert, Update, Get, Delete), which
// is not served here. Each builds parameterised T-SQL from [Table]/[Key] and hands it to Dapper; values are
// always passed as parameters.
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Reflection;
using Dapper.Extra.Annotations;

namespace Dapper
{
    public static class ExtraExtensions
    {
        private sealed class TableInfo
        {
            public string Name;
            public PropertyInfo[] Columns;
            public PropertyInfo[] Keys;
            public PropertyInfo Identity;
        }

        private static readonly ConcurrentDictionary<Type, TableInfo> _tables = new ConcurrentDictionary<Type, TableInfo>();

        private static TableInfo GetTable(Type type)
        {
            return _tables.GetOrAdd(type, t =>
            {
                var table = t.GetCustomAttribute<TableAttribute>(true);
                var flags = BindingFlags.Public | BindingFlags.Instance;
                if (table?.DeclaredOnly == true)
                {
                    flags |= BindingFlags.DeclaredOnly;
                }

                var columns = t.GetProperties(flags).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).ToArray();
                var inherit = table?.InheritAttrs == true;
                var keys = columns.Where(p => p.GetCustomAttribute<KeyAttribute>(inherit) != null).ToArray();
                if (keys.Length == 0)
                {
                    throw new InvalidOperationException($"{t.Name} has no [Key] property.");
                }

                var name = Quote(table?.TableName ?? t.Name);
                if (!string.IsNullOrEmpty(table?.SchemaName))
                {
                    name = Quote(table.SchemaName) + "." + name;
                }

                return new TableInfo
                {
                    Name = name,
                    Columns = columns,
                    Keys = keys,
                    Identity = keys.FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>(inherit).AutoIncrement),
                };
            });
        }

        private static string Quote(string name) => "[" + name.Replace("]", "]]") + "]";

        private static string KeyWhere(TableInfo table) => string.Join(" AND ", table.Keys.Select(k => $"{Quote(k.Name)} = @{k.Name}"));

        /// <summary>
        /// Inserts the entity; a database-filled ([Key(true)]) key is written back into it.
        /// </summary>
        public static bool Insert<T>(this IDbConnection connection, T entity, IDbTransaction transaction = null) where T : class
        {
            var table = GetTable(typeof(T));
            var columns = table.Columns.Where(p => p != table.Identity).ToArray();
            var sql = $"INSERT INTO {table.Name} ({string.Join(", ", columns.Select(p => Quote(p.Name)))})"
                + (table.Identity != null ? $" OUTPUT INSERTED.{Quote(table.Identity.Name)}" : string.Empty)
                + $" VALUES ({string.Join(", ", columns.Select(p => "@" + p.Name))})";

            if (table.Identity == null)
            {
                return connection.Execute(sql, entity, transaction) > 0;
            }

            var id = connection.ExecuteScalar(sql, entity, transaction);
            if (id == null || id is DBNull)
            {
                return false;
            }

            var idType = Nullable.GetUnderlyingType(table.Identity.PropertyType) ?? table.Identity.PropertyType;
            table.Identity.SetValue(entity, Convert.ChangeType(id, idType));
            return true;
        }

        /// <summary>
        /// Updates every non-key column of the row the entity's keys name.
        /// </summary>
        public static bool Update<T>(this IDbConnection connection, T entity, IDbTransaction transaction = null) where T : class
        {
            var table = GetTable(typeof(T));
            var columns = table.Columns.Except(table.Keys);
            var sql = $"UPDATE {table.Name} SET {string.Join(", ", columns.Select(p => $"{Quote(p.Name)} = @{p.Name}"))} WHERE {KeyWhere(table)}";
            return connection.Execute(sql, entity, transaction) > 0;
        }

        /// <summary>
        /// Reads the row with the given key (a single-key table), or null.
        /// </summary>
        public static T Get<T>(this IDbConnection connection, object key, IDbTransaction transaction = null) where T : class
        {
            var table = GetTable(typeof(T));
            if (table.Keys.Length != 1)
            {
                throw new InvalidOperationException($"{typeof(T).Name} has a composite key; Get takes one key value.");
            }

            var parameters = new DynamicParameters();
            parameters.Add(table.Keys[0].Name, key);
            var sql = $"SELECT {string.Join(", ", table.Columns.Select(p => Quote(p.Name)))} FROM {table.Name} WHERE {KeyWhere(table)}";
            return connection.QueryFirstOrDefault<T>(sql, parameters, transaction);
        }

        /// <summary>
        /// Deletes the row the entity's keys name.
        /// </summary>
        public static bool Delete<T>(this IDbConnection connection, T entity, IDbTransaction transaction = null) where T : class
        {
            var table = GetTable(typeof(T));
            var sql = $"DELETE FROM {table.Name} WHERE {KeyWhere(table)}";
            return connection.Execute(sql, entity, transaction) > 0;
        }
    }
}
