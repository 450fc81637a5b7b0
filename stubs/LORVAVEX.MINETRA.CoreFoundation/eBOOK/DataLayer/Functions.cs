// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.Functions: writes header rows of a book
// into its table. A new row takes the book's next folio (dbCONF_BLOQ.FOL_ACT) as NUM_DOC.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.PROCNASA;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer
{
    public static class Functions
    {
        private static string HeaderTable(string bookName, string connectionString)
        {
            string table = new CLS_MAESTRA { ConnectionString = connectionString }.GetHeaderTableName(bookName);
            if (string.IsNullOrEmpty(table)) throw new Exception($"No existe el book '{bookName}'");
            return table;
        }

        /// <summary>Value of a field as a parameter: dates as DateTime, blanks as NULL.</summary>
        private static object Value(CLS_FieldValues field)
        {
            if (string.IsNullOrWhiteSpace(field.Value)) return DBNull.Value;
            if (field.FieldType != ModEnums.FieldType.Date) return field.Value;
            DateTime date;
            return DateTime.TryParse(field.Value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date) && date.Year >= 1753 ? (object)date : DBNull.Value;
        }

        private static List<object> Parameters(List<CLS_FieldValues> header)
        {
            List<object> args = new List<object>();
            for (int i = 0; i < header.Count; i++) { args.Add("@p" + i); args.Add(Value(header[i])); }
            return args;
        }

        /// <summary>Inserts the header row and returns its NUM_DOC. Detail rows are not written by this stand-in (the parts pass none).</summary>
        public static int InsertinBook(string bookName, List<CLS_FieldValues> header, object detail, string connectionString)
        {
            string table = HeaderTable(bookName, connectionString);
            int numDoc = Db.Int(connectionString, "UPDATE dbCONF_BLOQ SET FOL_ACT = FOL_ACT + 1 OUTPUT inserted.FOL_ACT WHERE DES_BLOQ = @BOOK AND ESTATUS = 'A'", "@BOOK", bookName);
            List<object> args = Parameters(header);
            args.AddRange(new object[] { "@BOOK", bookName, "@NUM_DOC", numDoc, "@USUARIO", (object)GLOBAL.gUsuario?.Login ?? DBNull.Value });
            Db.Table(connectionString, $"INSERT INTO [{table}] (CVE_BLOQ, NUM_DOC, FHA_ALTA, USUARIO{string.Concat(header.Select(f => ", [" + f.FieldName + "]"))}) " +
                     $"SELECT TOP 1 CVE_BLOQ, @NUM_DOC, GETDATE(), @USUARIO{string.Concat(header.Select((f, i) => ", @p" + i))} FROM dbCONF_BLOQ WHERE DES_BLOQ = @BOOK AND ESTATUS = 'A'", args.ToArray());
            return numDoc;
        }

        /// <summary>Updates the header row with the given NUM_DOC; returns how many rows changed.</summary>
        public static int UpdateinBook(string bookName, List<CLS_FieldValues> header, object detail, int numDoc, string connectionString)
        {
            string table = HeaderTable(bookName, connectionString);
            List<object> args = Parameters(header);
            args.AddRange(new object[] { "@NUM_DOC", numDoc, "@USUARIO", (object)GLOBAL.gUsuario?.Login ?? DBNull.Value });
            return Db.Int(connectionString, $"UPDATE [{table}] SET {string.Join(", ", header.Select((f, i) => $"[{f.FieldName}] = @p{i}"))}, FHA_CAMBIO = GETDATE(), ULTIMOUSR = @USUARIO WHERE NUM_DOC = @NUM_DOC; SELECT @@ROWCOUNT", args.ToArray());
        }
    }
}
