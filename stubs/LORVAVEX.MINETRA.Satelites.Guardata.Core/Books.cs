// Part of the stand-in for the sister product LORVAVEX.MINETRA.Satelites.Guardata.Core: builds the book structures
// (catalog entry + template) of its books from short field lists, and reaches its connection strings.
using System;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.PROCNASA;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core
{
    internal static class Books
    {
        internal static string Table(string bookName) => new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA().GetHeaderTableName(bookName);

        /// <summary>Adds to the book's header table the columns ("NAME TYPE") it lacks.</summary>
        internal static void AddColumns(string bookName, params string[] columns)
        {
            string table = Table(bookName);
            foreach (string c in columns)
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery($"IF COL_LENGTH(N'{table}', N'{c.Split(' ')[0]}') IS NULL ALTER TABLE [{table}] ADD {c} NULL", System);
        }

        /// <summary>Adds the rows whose first column (the key) the book does not have yet.</summary>
        internal static void AddRows(string bookName, string[] columns, params object[][] rows)
        {
            var book = new CLS_BookDataset(bookName, "NUM_DOC > 0");
            bool changed = false;
            foreach (object[] values in rows)
            {
                if (book.HeaderTable.Select($"{columns[0]} = '{values[0].ToString().Replace("'", "''")}'").Length > 0) continue;
                var row = book.HeaderTable.NewRow();
                for (int i = 0; i < columns.Length; i++) row[columns[i]] = values[i];
                book.HeaderTable.Rows.Add(row);
                changed = true;
            }
            if (changed) book.Update();
        }

        /// <summary>Subset (by code) over a book; created when missing.</summary>
        internal static LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_SubsetInfo Subset(string code, string title, string bookName)
        {
            var bal = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_SubSet();
            var info = bal.GetSubSetConfiguration(code);
            if (info != null) return info;
            info = new LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_SubsetInfo
            {
                Code = code, Title = title, SourceId = new CLS_Book().GetBookId(bookName), AllowEdit = true, AllowNew = true, DisplayExcelButton = true, DisplayPreviewButton = true,
                SourceType = LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_SubsetInfo.eSubSetSourceType.BOOK
            };
            bal.Save(info);
            return info;
        }

        /// <summary>Print format of a book: a report over one row (@NUM_DOC) with a blank template attached.</summary>
        internal static int FormatPrint(string bookName, string reportName)
        {
            int id = new DataLayer.CLS_ReportsDAL().GetOrCreateReport(reportName, $"SELECT * FROM [{Table(bookName)}] WHERE NUM_DOC = @NUM_DOC",
                new System.Collections.Generic.List<LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo>
                { new LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo { FilterName = "@NUM_DOC", FilterPrompt = "Registro", FieldType = "NUMERO", CompareOperator = "=", Obligatorio = true } },
                "Formato de impresión de " + bookName);
            return id;
        }
        internal static string System => GLOBAL.CONFIG?.SystemConnectionString;

        /// <param name="bookName">Book name, or "Name|HeaderTable" when the header table is named otherwise.</param>
        /// <param name="fields">"TYPE:Name:Length" for header fields, "D:TYPE:Name:Length" for detail fields.</param>
        internal static CLS_BookStructure Create(string assemblyName, string bookName, string description, params string[] fields)
        {
            string[] names = bookName.Split('|');
            bookName = names[0];
            string headerTable = names.Length > 1 ? names[1] : bookName;
            CLS_Template template = new CLS_Template { Version = "1.0.0.0", Description = bookName };
            int e = 0, d = 0;
            foreach (string spec in fields)
            {
                string[] p = spec.Split(':');
                bool detail = p.Length == 4;
                int i = detail ? ++d : ++e;
                int o = detail ? 1 : 0;
                template.Fields.Add(new CLS_Template_Fields
                {
                    SectionType = detail ? 'D' : 'E', FieldType = p[o], FieldName = p[o + 1], Description = p[o + 1], Length = Convert.ToInt32(p[o + 2]),
                    Coord_X = 5, Coord_Y = 5 + 25 * i, BaseField = i + 1, Width = 112, TabIndex = 4 * i, ActualizaChecka = true
                });
            }
            CLS_BookInfo info = new CLS_BookInfo
            {
                Name = bookName, Description = description, IsForModule = true, Status = CLS_BookInfo.eStatus.Activo,
                HeaderTableName = headerTable, DetailTableName = headerTable + "DET"
            };
            return new CLS_BookStructure(assemblyName, info, description, template);
        }
    }
}
