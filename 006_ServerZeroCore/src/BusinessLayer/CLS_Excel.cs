/*
 * Exports a DataTable as a SpreadsheetML workbook with one worksheet. The first row holds the
 * column captions, then there is one row per DataRow, and every cell is typed String.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ServerZeroCore.BusinessLayer
{
    public static class CLS_Excel
    {
        private static readonly XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";

        /// <summary>
        /// Writes the table as an Excel XML workbook (SpreadsheetML) named FileName.xls; the first
        /// row holds the column captions.
        /// </summary>
        public static void Save2ExcelFile(DataTable Table, string DirectoryPath, string FileName)
        {
            // The sheet name falls back to "Hoja1" when TableName is empty. Null values and DBNull
            // both become empty text, since DBNull's ToString is empty.
            XDocument Document = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XProcessingInstruction("mso-application", "progid=\"Excel.Sheet\""),
                new XElement(ss + "Workbook", new XAttribute(XNamespace.Xmlns + "ss", ss),
                    new XElement(ss + "Worksheet", new XAttribute(ss + "Name", string.IsNullOrEmpty(Table.TableName) ? "Hoja1" : Table.TableName),
                        new XElement(ss + "Table",
                            Row(Table.Columns.Cast<DataColumn>().Select(x => x.Caption)),
                            Table.Rows.Cast<DataRow>().Select(x => Row(x.ItemArray.Select(v => v == null ? string.Empty : v.ToString())))))));
            // The .xls file holds XML. XDocument.Save overwrites an existing file of that name,
            // and DirectoryPath must already exist.
            Document.Save(Path.Combine(DirectoryPath, FileName + ".xls"));
        }

        private static XElement Row(IEnumerable<string> Values)
        {
            return new XElement(ss + "Row", Values.Select(x => new XElement(ss + "Cell", new XElement(ss + "Data", new XAttribute(ss + "Type", "String"), x))));
        }
    }
}
