/*
 * Exercises LoaderDataSet, the CFDI XML loader, mostly through non-public members reached by
 * reflection. The tests cover version detection, the filtering IsValid applies to the XML, payroll
 * 1.2 row building, the rollback of one invoice's rows, and a full Load against an unreachable SQL
 * Server. Sample files come from Data/CFDI beside the test binaries. Tests that write files copy
 * the samples into a new temp folder and delete that folder in finally. The loader gets
 * SetConfigImport and then InitConfig before its tables are touched, in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using ReaderCFDI.Import;
using ReaderCFDI.Loader;
using Xunit;

namespace Enterprise.Tests
{
    public class Part005_ReaderCFDITests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CFDI");

        /// <summary>
        /// Looks the method up by name among non-public instance and static members and invokes it
        /// on the loader. Arguments travel in an array, so a ref parameter's new value is written
        /// back into that array.
        /// </summary>
        private static object Call(LoaderDataSet loader, string method, params object[] args)
        {
            return typeof(LoaderDataSet).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(loader, args);
        }

        /// <summary>
        /// The 3.2 case uses the lower-case attribute name. In the 4.0 case the root's Version must
        /// win over the nested stamp's 1.1. An unrecognised version gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("<cfdi:Comprobante version=\"3.2\" />", "3.2")]
        [InlineData("<cfdi:Comprobante Version=\"3.3\" />", "3.3")]
        [InlineData("<cfdi:Comprobante Version=\"4.0\"><tfd:T Version=\"1.1\" /></cfdi:Comprobante>", "4.0")]
        [InlineData("<cfdi:Comprobante Version=\"1.1\" />", "")]
        public void GetVersion_ReadsTheVersionAttribute(string xml, string expected)
        {
            // The XML goes in as plain text, not as a parsed document.
            Assert.Equal(expected, Call(new LoaderDataSet(""), "GetVersion", xml));
        }

        [Fact]
        public void IsValid_StripsAddendaAndForeignComplementsButKeepsStampAndPayments()
        {
            // Appends a payments complement and a fiscal-legends complement just before the
            // closing tag of the 3.3 sample's Complemento.
            string xml = File.ReadAllText(Path.Combine(DataFolder, "Factura33.xml")).Replace("</cfdi:Complemento>",
                "<pago10:Pagos xmlns:pago10=\"http://www.sat.gob.mx/Pagos\" /><leyendasFisc:LeyendasFiscales xmlns:leyendasFisc=\"http://www.sat.gob.mx/leyendasFiscales\" /></cfdi:Complemento>");
            // IsValid takes its argument by ref, so the reduced XML is read back from args[0]
            // after the call.
            object[] args = { xml };
            Assert.True((bool)Call(new LoaderDataSet(""), "IsValid", args));
            string light = (string)args[0];
            // The reduced text must have lost the addenda and the legends complement while keeping
            // the stamp and the payments node.
            Assert.DoesNotContain("Addenda", light);
            Assert.DoesNotContain("LeyendasFiscales", light);
            Assert.Contains("tfd:TimbreFiscalDigital", light);
            Assert.Contains("pago10:Pagos", light);
        }

        [Fact]
        public void Nomina12_PensionAndSeveranceRows_AreWrittenOncePerReceipt()
        {
            XmlDocument xml = new XmlDocument();
            // Inserts into Percepciones a type 039 percepción and the JubilacionPensionRetiro and
            // SeparacionIndemnizacion nodes, which the rows below must reflect.
            xml.LoadXml(File.ReadAllText(Path.Combine(DataFolder, "Nomina12.xml")).Replace("</nomina12:Percepciones>",
                "<nomina12:Percepcion TipoPercepcion=\"039\" Clave=\"039\" Concepto=\"Pension\" ImporteGravado=\"500.00\" ImporteExento=\"0.00\"/>"
                + "<nomina12:JubilacionPensionRetiro TotalUnaExhibicion=\"500.00\" IngresoAcumulable=\"500.00\" IngresoNoAcumulable=\"0.00\"/>"
                + "<nomina12:SeparacionIndemnizacion TotalPagado=\"900.00\" NumAñosServicio=\"3\" UltimoSueldoMensOrd=\"300.00\" IngresoAcumulable=\"300.00\" IngresoNoAcumulable=\"600.00\"/></nomina12:Percepciones>"));
            // A bare 3.2 Comprobante with one concept carries the payroll node as its only
            // complement.
            CFDlibSerializer.Entities.Cfd32.Comprobante comprobante = new CFDlibSerializer.Entities.Cfd32.Comprobante();
            comprobante.Conceptos.Add(new CFDlibSerializer.Entities.Cfd32.ComprobanteConcepto { descripcion = "Pago de nómina" });
            comprobante.Complemento.Any.Add((XmlElement)xml.GetElementsByTagName("nomina12:Nomina")[0]);

            // One table is returned per receipt, and Single asserts there is just one.
            DataTable recibo = ((List<DataTable>)Call(new LoaderDataSet(""), "GetNomina12BookDataSet_List", comprobante, "UUID")).Single();

            // Expected movement order: two D rows, then P, J, S and P, so the pension and
            // severance rows appear exactly once.
            Assert.Equal("D,D,P,J,S,P", string.Join(",", recibo.Rows.Cast<DataRow>().Select(r => r["TipoMovimiento"])));
        }

        [Fact]
        public void Rollback_OfAnInvoiceWithoutUuid_KeepsTheOtherInvoices()
        {
            // An empty connection string is used because no database is touched here.
            LoaderDataSet loader = new LoaderDataSet("");
            loader.SetConfigImport(new LoaderSettingsDto { RFCCompany = "AAA010101AAA", User = "PRUEBA", TipoFecha = "", FolderErrorsDefault = Path.GetTempPath() });
            loader.InitConfig();
            // The loader's private DataSet is read directly so that rows can be seeded before the
            // rollback.
            DataSet data = (DataSet)typeof(LoaderDataSet).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loader);
            // Seeds two invoices, the first with a UUID and the second with an empty one, each as
            // a gMaestra row plus a linked gComprobanteENC row.
            foreach (string uuid in new[] { "3A4B5C6D-7E8F-4A9B-8C0D-1E2F3A4B5C04", "" })
            {
                // Numbering is the row count plus one, so the first invoice gets 1 and the second
                // gets 2.
                int id = data.Tables["gMaestra"].Rows.Count + 1;
                DataRow maestra = data.Tables["gMaestra"].NewRow();
                maestra["NUM_DOC"] = id;
                maestra["UUID"] = uuid;
                data.Tables["gMaestra"].Rows.Add(maestra);
                DataRow encabezado = data.Tables["gComprobanteENC"].NewRow();
                encabezado["NUM_DOC"] = id;
                encabezado["IdgMaestra"] = id;
                data.Tables["gComprobanteENC"].Rows.Add(encabezado);
            }

            // The second invoice failed after its payments were loaded.
            Call(loader, "RemoveRowTablesBulk", 2, 2, 10, false);

            // After document 2 is removed, exactly one master row must remain, and it is the one
            // carrying the UUID.
            Assert.Equal("3A4B5C6D-7E8F-4A9B-8C0D-1E2F3A4B5C04", data.Tables["gMaestra"].Rows.Cast<DataRow>().Single()["UUID"]);
        }

        [Fact]
        public void Load_WithoutSqlServer_MovesEachFileToTheErrorFolderWithItsMessage()
        {
            string work = Path.Combine(Path.GetTempPath(), "Part005-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            try
            {
                // Sorting on !EndsWith puts Factura33.xml first, because false orders before true,
                // so the first Load handles that file alone; every sample is copied into the work
                // folder.
                List<string> files = Directory.GetFiles(DataFolder, "*.xml").OrderBy(f => !f.EndsWith("Factura33.xml")).Select(f => { string t = Path.Combine(work, Path.GetFileName(f)); File.Copy(f, t); return t; }).ToList();
                // An empty file fails before its UUID is read: it logs none, not the previous file's.
                files.Add(Path.Combine(work, "Vacio.xml"));
                File.WriteAllText(files.Last(), string.Empty);
                // Loopback port 1 with a two-second timeout: each file's database step fails
                // quickly.
                LoaderDataSet loader = new LoaderDataSet("Data Source=127.0.0.1,1;User ID=x;Password=x;Connect Timeout=2");
                loader.SetConfigImport(new LoaderSettingsDto { RFCCompany = "AAA010101AAA", User = "PRUEBA", TipoFecha = "", FolderErrorsDefault = Path.Combine(work, "Errores") });
                loader.InitConfig();
                // The total is set to the number of files before any Load runs.
                loader.ImportMessage = new ImportMessagesDto { Total = files.Count };

                DataSet data = loader.Load(files.Take(1).ToList());
                // The light copy (without Conceptos, before IsValid) stays behind after the failure.
                string light = (string)typeof(LoaderDataSet).GetProperty("LightXmlContent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loader);
                // The light copy has no Conceptos but keeps numOrden.
                Assert.DoesNotContain("cfdi:Conceptos", light);
                Assert.Contains("numOrden", light);
                // The second Load takes the rest, the empty file included, and the DataSet it
                // returns is the one checked below.
                data = loader.Load(files.Skip(1).ToList());

                Assert.Equal(0, data.Tables["gMaestra"].Rows.Count);
                // gBitacora counts every file from both calls, so the log rows build up across
                // Load calls while no master row survives.
                Assert.Equal(files.Count, data.Tables["gBitacora"].Rows.Count);
                // Every file has been moved out; Errores is a subfolder, so GetFiles does not list
                // it.
                Assert.Empty(Directory.GetFiles(work));
                foreach (DataRow row in data.Tables["ResumeImport"].Rows)
                {
                    // Each summary row names its moved file. Its Resultado must end with that path
                    // in brackets, and the file's text must contain the row's UUID.
                    string moved = Path.Combine(work, "Errores", row["FileName"].ToString());
                    Assert.True(File.Exists(moved));
                    Assert.EndsWith("[" + moved + "]", row["Resultado"].ToString());
                    Assert.Contains(row["UUID"].ToString(), File.ReadAllText(moved));
                }
                // The empty file's log row has an empty UUID rather than the one read from the
                // previous file.
                Assert.Equal(string.Empty, data.Tables["gBitacora"].Rows.Cast<DataRow>().Single(r => r["FileName"].ToString() == "Vacio.xml")["UUID"]);
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }
    }
}
