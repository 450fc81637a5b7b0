/*
 * Runs a raw SQL query with a 900-second timeout and copies each column into the public property
 * of the same name by reflection, converting values with Convert.ChangeType. Columns with no
 * matching property and DBNull values are skipped, so those properties keep their defaults.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace ReaderCFDI.SQL
{
    public class SerializeEntity<T>
    {
        public IList<T> SerializeList(string connectionString, string query, Type type)
        {
            var Assembly = type.Assembly;
            T info;
            // The list is built as List of the runtime type; the cast to IList<T> holds only when
            // type is T.
            IList<T> Lista = (IList<T>)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));

            using (var connection = new SqlConnection(connectionString))
            {
                var reader = GetReader(connection, query);
                while (reader.Read())
                {
                    // A new instance per row needs a public parameterless constructor on the type.
                    info = (T)Assembly.CreateInstance(type.FullName);
                    for (Int32 i = 0; i < reader.FieldCount; i++)
                    {
                        SetProperty(reader, info, type, i);
                    }
                    Lista.Add(info);
                }
                reader.Close();
                connection.Close();
            }
            return Lista;
        }

        /// <summary>
        /// Maps only the first row. When the query returns no rows, the caller gets a
        /// default-constructed instance, never null.
        /// </summary>
        public T Serialize(string connectionString, string query, Type type)
        {
            var Assembly = type.Assembly;
            T info = (T)Assembly.CreateInstance(type.FullName);
            using (var connection = new SqlConnection(connectionString))
            {
                var reader = GetReader(connection, query);
                while (reader.Read())
                {
                    for (Int32 i = 0; i < reader.FieldCount; i++)
                    {
                        SetProperty(reader, info, type, i);
                    }
                    break;
                }
                reader.Close();
                connection.Close();
            }
            return info;

        }

        #region Reader

        /// <summary>
        /// Opens the caller's connection; the caller's using block disposes it.
        /// </summary>
        private SqlDataReader GetReader(SqlConnection connection, string query)
        {
            var command = new SqlCommand(query, connection);
            connection.Open();
            command.CommandTimeout = 900;
            return command.ExecuteReader();
        }

        /// <summary>
        /// Type.GetProperty matches the column name case-sensitively, so SQL aliases must spell the
        /// property exactly. For a Nullable property, for example an int? filled from an int
        /// column, the value is converted to the underlying int, because ChangeType cannot target
        /// Nullable directly.
        /// </summary>
        private void SetProperty(SqlDataReader reader, T info, Type type, Int32 index)
        {
            var property = type.GetProperty(reader.GetName(index));
            var value = reader.GetValue(index);
            if (property != null && value != null && !Convert.IsDBNull(value))
            {
                if (property.PropertyType.Name.Contains("Nullable"))
                {
                    property.SetValue(info, Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType)));
                }
                else
                {
                    property.SetValue(info, Convert.ChangeType(value, property.PropertyType));
                }
            }
        }
        #endregion Reader

    }
}
