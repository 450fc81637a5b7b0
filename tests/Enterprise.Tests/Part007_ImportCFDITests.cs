/*
 * Tests CLS_ImportCFDI, the batch importer built over ReaderCFDI's loader, reaching its non-public
 * members by reflection. One test checks how a file list is split into batches by count and by
 * bytes. Another checks the progress of a new import message. A third traces how the static
 * Renumber shifts document numbers and links by per-table offsets. The last imports a whole folder
 * against an unreachable SQL Server. File tests work in a new temp folder that is removed in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using ImportCFDI.BusinessLayer;
using ReaderCFDI.Import;
using ReaderCFDI.Loader;
using Xunit;

namespace Enterprise.Tests
{
    public class Part007_ImportCFDITests
    {
        /// <summary>
        /// The target is null for static methods such as Renumber; the lookup is always made on
        /// CLS_ImportCFDI.
        /// </summary>
        private static object Call(object target, string method, params object[] args)
        {
            return typeof(CLS_ImportCFDI).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(target, args);
        }

        /// <summary>
        /// Five files of 100 bytes each. With a count limit of 2 the batches are 2, 2 and 1. With
        /// no count limit and 250 bytes, two files make 200 and a third would make 300, so again 2,
        /// 2 and 1. Both limits at 750 files and 7680 KiB let all five into one batch. A limit of 0
        /// therefore acts as no limit.
        /// </summary>
        [Theory]
        [InlineData(2, 0, "2,2,1")]
        [InlineData(0, 250, "2,2,1")]
        [InlineData(750, 7680 * 1024, "5")]
        public void GetBatches_SplitsByCountAndBytes(int limitXml, int limitBytes, string expected)
        {
            string folder = Path.Combine(Path.GetTempPath(), "Part007-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                List<string> files = Enumerable.Range(1, 5).Select(i => Path.Combine(folder, $"{i}.xml")).ToList();
                // One hundred ASCII characters, which WriteAllText writes as 100 bytes with no
                // byte-order mark.
                files.ForEach(f => File.WriteAllText(f, new string('x', 100)));
                CLS_ImportCFDI import = new CLS_ImportCFDI("", "AuditaNET", 1, false) { LimitXml = limitXml, LimitXmlInBytes = limitBytes };
                var batches = (List<List<string>>)Call(import, "GetBatches", files);
                Assert.Equal(expected, string.Join(",", batches.Select(b => b.Count)));
                // The batches together must hold every file, in the original order.
                Assert.Equal(files, batches.SelectMany(b => b));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ImportMessage_ProgressBeforeTheTotalIsKnown_IsZero()
        {
            // A new message has no total, and its Progress must still come out as 0.
            Assert.Equal(0, new CLS_ImportMessage().Progress);
        }

        [Fact]
        public void Renumber_ShiftsEachNumDocAndEveryLinkByTheOffsetOfItsTable()
        {
            DataSet data = TablesSchemas.StructureGenericDataset();
            foreach (DataTable table in data.Tables)
            {
                DataRow row = table.NewRow();
                // Every int column in each table's single row is set to 1, so each shifted value
                // shows which offset was added.
                table.Columns.Cast<DataColumn>().Where(c => c.DataType == typeof(int)).ToList().ForEach(c => row[c] = 1);
                table.Rows.Add(row);
            }
            DataTable traslados = data.Tables["ComplementosPagosTraslado"];
            traslados.Rows[0]["Traslado"] = "DR";
            // Copies of row 0 give three payment transfer rows, marked "DR", "P" and null, each
            // with OperacionId 1.
            traslados.Rows.Add(traslados.Rows[0].ItemArray);
            traslados.Rows[1]["Traslado"] = "P";
            traslados.Rows.Add(traslados.Rows[0].ItemArray);
            traslados.Rows[2]["Traslado"] = DBNull.Value;
            var offsets = new Dictionary<string, int> { { "gMaestra", 100 }, { "gComprobanteENC", 200 }, { "ComplementosPagosPago", 300 }, { "ComplementosPagosDoctoRelacionado", 400 }, { "ComplementosPagosImpuestos", 500 } };

            // Offsets are keyed by table. A NUM_DOC moves by its own table's offset, and a link
            // moves by the offset of the table it points to.
            Call(null, "Renumber", data, offsets);

            Assert.Equal(101, data.Tables["gMaestra"].Rows[0]["NUM_DOC"]);
            Assert.Equal(new object[] { 201, 101 }, new[] { data.Tables["gComprobanteENC"].Rows[0]["NUM_DOC"], data.Tables["gComprobanteENC"].Rows[0]["IdgMaestra"] });
            Assert.Equal(201, data.Tables["gComprobanteDET"].Rows[0]["NUM_DOC"]);
            // ImpuestosTraslados has no offset, so its NUM_DOC stays 1, while IdComprobante
            // follows gMaestra to 101.
            Assert.Equal(new object[] { 1, 101 }, new[] { data.Tables["ImpuestosTraslados"].Rows[0]["NUM_DOC"], data.Tables["ImpuestosTraslados"].Rows[0]["IdComprobante"] });
            Assert.Equal(new object[] { 201, 101 }, new[] { data.Tables["gRecibos"].Rows[0]["ComprobanteId"], data.Tables["gRecibos"].Rows[0]["IdOperation"] });
            // OperacionId follows the Traslado mark: "DR" adds the DoctoRelacionado offset (401),
            // "P" adds the Pago offset (301), and null adds the Impuestos offset (501).
            Assert.Equal(new object[] { 401, 301, 501 }, traslados.Rows.Cast<DataRow>().Select(r => r["OperacionId"]));
        }

        [Fact]
        public void ImportCFDI_WithoutSqlServer_ReturnsTheLogOfEachFileAndMovesThem()
        {
            string work = Path.Combine(Path.GetTempPath(), "Part007-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            try
            {
                // Copies every sample into the work folder and keeps their names for the checks
                // below.
                string[] names = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CFDI"), "*.xml").Select(f => { File.Copy(f, Path.Combine(work, Path.GetFileName(f))); return Path.GetFileName(f); }).ToArray();
                // The limits match the single-batch case above, so the whole folder goes in one
                // batch.
                CLS_ImportCFDI import = new CLS_ImportCFDI("Data Source=127.0.0.1,1;User ID=x;Password=x;Connect Timeout=2", "AuditaNET", 1, false) { ProductName = CLS_ImportCFDI.Product.AuditaNET, LimitXml = 750, LimitXmlInBytes = 7680 * 1024 };
                LoaderSettingsDto settings = new LoaderSettingsDto { RFCCompany = "AAA010101AAA", User = "PRUEBA", TipoFecha = "Fecha de Facturación", FolderErrorsDefault = Path.Combine(work, "Errores") };

                // Failures come back in the returned log text instead of being thrown.
                string log = import.ImportCFDI(work, settings);

                Assert.All(names, n => Assert.Contains(n + ": LoadCFDI", log));
                Assert.Contains("gMaestraSAT where UUIDSAT=@uuid", log);
                // The error folder must hold exactly the input files.
                Assert.Equal(names.OrderBy(n => n), Directory.GetFiles(settings.FolderErrorsDefault).Select(Path.GetFileName).OrderBy(n => n));
                // A missing folder also gives a log message instead of an exception.
                Assert.StartsWith("ImportCFDI: No existe la carpeta", import.ImportCFDI(Path.Combine(work, "NoExiste"), settings));
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }
    }
}
