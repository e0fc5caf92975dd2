using System;
using MySqlConnector;

namespace Enterprise.Tests
{
    /// <summary>
    /// Rows of the test repository (the private MariaDB that test.sh starts), each test with its
    /// own names.
    /// </summary>
    public static class Repository
    {
        public const string ConnectionString = "Server=127.0.0.1;Port=3307;Database=LocalRepository2;User ID=repository;Password=repository";

        /// <summary>
        /// Replaces the rows of that name, or, given an id, the row of that id only.
        /// </summary>
        public static void AddVariable(string name, string type, string value, int category = 0, string applicationScope = "*", int environmentScope = 0, bool? @readonly = false, bool? checkOut = true, string id = null)
        {
            Execute("delete from Variables where " + (id == null ? "name = @name" : "id = @id") + "; insert into Variables (id, name, variableType, applicationScope, environmentScope, `readonly`, category, defaultValue, runtimeValue, createdDT, checkOut) " +
                "values (@id, @name, @type, @app, @env, @ro, @category, @value, @value, now(), @checkOut)",
                "@id", id ?? Guid.NewGuid().ToString(), "@name", name, "@type", type, "@app", applicationScope, "@env", environmentScope, "@ro", @readonly, "@category", category, "@value", value, "@checkOut", checkOut);
        }

        public static object Scalar(string sql, params object[] parameters)
        {
            return Execute(sql, parameters);
        }

        private static object Execute(string sql, params object[] parameters)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                for (int i = 0; i < parameters.Length; i += 2)
                    command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}
