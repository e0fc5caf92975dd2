// Stand-in for LINQ to SQL's DataContext (System.Data.Linq). SQL Server cannot be had here, so it
// reads and writes the mapped tables of a MariaDB database through MySqlConnector.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace System.Data.Linq
{
    public class DataContext : IDisposable
    {
        // The mapped columns of each entity type, read by reflection once.
        private static readonly ConcurrentDictionary<Type, List<Column>> mappings = new ConcurrentDictionary<Type, List<Column>>();
        private readonly string connectionString;
        private readonly Dictionary<Type, object> tables = new Dictionary<Type, object>();
        // Every entity read through this context, with the column values it had when read.
        private readonly List<KeyValuePair<object, object[]>> readRows = new List<KeyValuePair<object, object[]>>();

        public DataContext(string fileOrServerOrConnection)
        {
            this.connectionString = fileOrServerOrConnection;
        }

        /// <summary>
        /// The mapped columns of the entity's table, read once per context.
        /// </summary>
        public Table<TEntity> GetTable<TEntity>() where TEntity : class
        {
            object table;
            if (!this.tables.TryGetValue(typeof(TEntity), out table))
            {
                var mapping = Columns(typeof(TEntity));
                var sql = "select " + string.Join(", ", mapping.Select(c => c.Name)) + " from " + TableName(typeof(TEntity));
                // Every row is read at the first call and kept for the life of the context, so
                // later changes in the database are not seen; LINQ to SQL's Table<TEntity> runs a
                // query each time it is enumerated.
                table = new Table<TEntity>(this, this.ExecuteQuery<TEntity>(sql).ToList());
                this.tables.Add(typeof(TEntity), table);
            }
            return (Table<TEntity>)table;
        }

        /// <summary>
        /// Runs the query with {0}, {1}, ... sent as parameters and fills TResult by column name,
        /// ignoring case and the columns that TResult does not map.
        /// </summary>
        public IEnumerable<TResult> ExecuteQuery<TResult>(string query, params object[] parameters)
        {
            var mapping = Columns(typeof(TResult));
            var result = new List<TResult>();
            using (var connection = new MySqlConnection(this.connectionString))
            using (var command = new MySqlCommand(Regex.Replace(query, @"\{(\d+)\}", "@p$1"), connection))
            {
                for (int i = 0; parameters != null && i < parameters.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, parameters[i] ?? DBNull.Value);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    // The mapped column of each field of the result, found once per query.
                    var fields = Enumerable.Range(0, reader.FieldCount)
                        .Select(i => mapping.FirstOrDefault(c => string.Equals(c.Name, reader.GetName(i), StringComparison.OrdinalIgnoreCase))).ToArray();
                    while (reader.Read())
                    {
                        var row = Activator.CreateInstance<TResult>();
                        for (int i = 0; i < fields.Length; i++)
                        {
                            if (fields[i] != null)
                                fields[i].SetValue(row, ToType(reader.GetValue(i), fields[i].Type));
                        }
                        this.readRows.Add(new KeyValuePair<object, object[]>(row, mapping.Select(c => c.GetValue(row)).ToArray()));
                        result.Add(row);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the changed columns of the rows that this context read, by primary key.
        /// </summary>
        public void SubmitChanges()
        {
            using (var connection = new MySqlConnection(this.connectionString))
            {
                connection.Open();
                for (int r = 0; r < this.readRows.Count; r++)
                {
                    var row = this.readRows[r].Key;
                    var mapping = Columns(row.GetType());
                    var values = mapping.Select(c => c.GetValue(row)).ToArray();
                    var changed = Enumerable.Range(0, mapping.Count).Where(i => !object.Equals(values[i], this.readRows[r].Value[i])).ToList();
                    var key = mapping.FindIndex(c => c.IsPrimaryKey);
                    // Rows without a primary key are skipped here, and the updates run with
                    // neither a transaction nor a check of the read values, unlike LINQ to SQL,
                    // which wraps SubmitChanges in a transaction and by default raises a change
                    // conflict when a row changed since it was read.
                    if (changed.Count == 0 || key < 0)
                        continue;
                    using (var command = new MySqlCommand(string.Format("update {0} set {1} where {2} = @key", TableName(row.GetType()),
                        string.Join(", ", changed.Select(i => mapping[i].Name + " = @p" + i)), mapping[key].Name), connection))
                    {
                        foreach (var i in changed)
                            command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                        command.Parameters.AddWithValue("@key", this.readRows[r].Value[key]);
                        command.ExecuteNonQuery();
                    }
                    this.readRows[r] = new KeyValuePair<object, object[]>(row, values);
                }
            }
        }

        /// <summary>
        /// Empty in this stub because each query and SubmitChanges opens and closes its own
        /// connection, whereas LINQ to SQL's Dispose releases the context's provider and
        /// connection.
        /// </summary>
        public void Dispose()
        {
        }

        private static string TableName(Type entity)
        {
            var table = entity.GetCustomAttribute<TableAttribute>();
            var name = table == null || table.Name == null ? entity.Name : table.Name;
            return name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase) ? name.Substring(4) : name;
        }

        private static object ToType(object value, Type type)
        {
            if (value == null || value is DBNull)
                return null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(Guid))
                return new Guid(value.ToString());
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static List<Column> Columns(Type entity)
        {
            return mappings.GetOrAdd(entity, Map);
        }

        private static List<Column> Map(Type entity)
        {
            var columns = new List<Column>();
            foreach (var member in entity.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var attribute = member.GetCustomAttribute<ColumnAttribute>();
                if (attribute == null || !(member is FieldInfo || member is PropertyInfo))
                    continue;
                var storage = attribute.Storage == null ? member : entity.GetField(attribute.Storage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                columns.Add(new Column { Name = attribute.Name ?? member.Name, Storage = storage, IsPrimaryKey = attribute.IsPrimaryKey });
            }
            return columns;
        }

        private class Column
        {
            public string Name;
            public MemberInfo Storage;
            public bool IsPrimaryKey;

            public Type Type
            {
                get { return this.Storage is FieldInfo ? ((FieldInfo)this.Storage).FieldType : ((PropertyInfo)this.Storage).PropertyType; }
            }

            public object GetValue(object row)
            {
                return this.Storage is FieldInfo ? ((FieldInfo)this.Storage).GetValue(row) : ((PropertyInfo)this.Storage).GetValue(row);
            }

            public void SetValue(object row, object value)
            {
                if (this.Storage is FieldInfo)
                    ((FieldInfo)this.Storage).SetValue(row, value);
                else
                    ((PropertyInfo)this.Storage).SetValue(row, value);
            }
        }
    }
}
