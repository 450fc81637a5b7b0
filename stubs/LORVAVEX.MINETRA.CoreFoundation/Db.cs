// Part of the stand-in for the host platform LORVAVEX.MINETRA.CoreFoundation: shared parameterized access to the
// platform's own tables (books, reports, menus...) through the framework's SqlHelper.
using System;
using System.Collections;
using System.Data;
using System.Linq;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.CoreFoundation
{
    internal static class Db
    {
        internal static string System => GLOBAL.CONFIG?.SystemConnectionString;
        internal static string Estuder => GLOBAL.CONFIG?.EstuderConnectionString;

        /// <summary>args: pairs of parameter name and value.</summary>
        internal static DataTable Table(string cs, string sql, params object[] args)
        {
            Hashtable p = new Hashtable();
            for (int i = 0; i + 1 < args.Length; i += 2) p[args[i]] = args[i + 1];
            return SqlHelper.ExecuteDatatable(sql, p, cs, 300);
        }

        internal static object Scalar(string cs, string sql, params object[] args)
        {
            DataTable t = Table(cs, sql, args);
            return t.Rows.Count == 0 || t.Columns.Count == 0 || t.Rows[0][0] == DBNull.Value ? null : t.Rows[0][0];
        }

        internal static int Int(string cs, string sql, params object[] args) => Convert.ToInt32(Scalar(cs, sql, args) ?? 0);

        /// <summary>Id &gt; 0 updates the row, otherwise inserts it; returns the row id. cols: pairs of column and value.</summary>
        internal static int Save(string cs, string table, int id, params object[] cols)
        {
            object[] args = new object[cols.Length + 2];
            Array.Copy(cols, args, cols.Length);
            args[cols.Length] = "@ID";
            args[cols.Length + 1] = id;
            var names = Enumerable.Range(0, cols.Length / 2).Select(i => (string)cols[i * 2]).ToList();
            for (int i = 0; i < names.Count; i++) args[i * 2] = "@p" + i;
            string sql = id > 0
                ? $"UPDATE {table} SET {string.Join(", ", names.Select((n, i) => $"{n} = @p{i}"))} WHERE ID = @ID; SELECT @ID"
                : $"INSERT INTO {table} ({string.Join(", ", names)}) VALUES ({string.Join(", ", names.Select((n, i) => "@p" + i))}); SELECT CAST(SCOPE_IDENTITY() AS INT)";
            return Int(cs, sql, args);
        }

        /// <summary>SQL type of a report or procedure parameter by its field type (NUMERO, FECHA, TEXTO, CLAVE).</summary>
        internal static string SqlType(string fieldType)
            => fieldType == "NUMERO" ? "DECIMAL(28, 6)" : fieldType == "FECHA" ? "DATETIME" : "NVARCHAR(MAX)";

        /// <summary>Creates or alters the procedure [dbo].[name] with the given parameters (name, field type) and body.</summary>
        internal static void CreateProcedure(string cs, string name, System.Collections.Generic.IEnumerable<Tuple<string, string>> parameters, string body)
        {
            string decl = string.Join(", ", parameters.Select(p => $"{p.Item1} {SqlType(p.Item2)} = NULL"));
            SqlHelper.ExecuteNonQuery($"CREATE OR ALTER PROCEDURE [dbo].[{name}] {decl} AS\r\nBEGIN\r\n{body}\r\nEND", cs);
        }

        internal static string Str(DataRow r, string col) => r.Table.Columns.Contains(col) && r[col] != DBNull.Value ? r[col].ToString() : null;
        internal static int Num(DataRow r, string col) => r.Table.Columns.Contains(col) && r[col] != DBNull.Value ? Convert.ToInt32(r[col]) : 0;
        internal static bool Bool(DataRow r, string col) => r.Table.Columns.Contains(col) && r[col] != DBNull.Value && Convert.ToBoolean(r[col]);
    }
}
