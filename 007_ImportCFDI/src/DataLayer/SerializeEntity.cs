/*
 * Runs a SQL query and fills objects of a given type by matching each result column name to a
 * public property of the same name through reflection. SerializeList builds one object per row,
 * while Serialize fills one object from the first row; both open the connection through GetReader
 * and copy values through SetProperty.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;

namespace ImportCFDI.DataLayer
{
    public class SerializeEntity<T>
    {
        public IList<T> SerializeList(string connectionString, string query, Type type)
        {
            Assembly assemblyType = type.Assembly;
            T info;
            // A List of the runtime type is created and cast to IList<T>, so type must be exactly
            // T for the cast to succeed.
            var list = (IList<T>)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlDataReader reader = GetReader(connection, query);
                while (reader.Read())
                {
                    info = (T)assemblyType.CreateInstance(type.FullName);

                    for (int index = 0; index < reader.FieldCount; index++)
                    {
                        SetProperty(reader, info, type, index);
                    }
                    list.Add(info);
                }
                reader.Close();
                connection.Close();
            }
            return list;
        }

        public T Serialize(string connectionString, string query, Type type)
        {
            T info = (T)type.Assembly.CreateInstance(type.FullName);
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlDataReader reader = GetReader(connection, query);
                while (reader.Read())
                {
                    for (int index = 0; index < reader.FieldCount; index++)
                    {
                        SetProperty(reader, info, type, index);
                    }
                    // Only the first row is used; with no rows the caller gets a fresh instance
                    // holding default values, not null.
                    break;
                }
                reader.Close();
                connection.Close();
            }
            return info;
        }

        private SqlDataReader GetReader(SqlConnection connection, string query)
        {
            SqlCommand command = new SqlCommand(query, connection);
            connection.Open();
            return command.ExecuteReader();
        }

        private void SetProperty(SqlDataReader reader, T info, Type type, int index)
        {
            // Columns without a matching property, and null or DBNull values, are skipped, leaving
            // that property at its default.
            PropertyInfo propertyInfo = type.GetProperty(reader.GetName(index));
            object valueInfo = reader.GetValue(index);
            if (propertyInfo != null && valueInfo != null && !Convert.IsDBNull(valueInfo))
            {
                // Nullable properties are converted to their underlying type, e.g. a decimal 12.0
                // column into an int? property becomes 12.
                if (propertyInfo.PropertyType.Name.Contains("Nullable"))
                {
                    propertyInfo.SetValue(info, Convert.ChangeType(valueInfo, Nullable.GetUnderlyingType(propertyInfo.PropertyType)));
                }
                else
                {
                    propertyInfo.SetValue(info, Convert.ChangeType(valueInfo, propertyInfo.PropertyType));
                }
            }
        }
    }
}
