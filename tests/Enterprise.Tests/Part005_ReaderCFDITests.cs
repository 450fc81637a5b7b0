using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using ReaderCFDI.Import;
using ReaderCFDI.Loader;
using Xunit;

namespace Enterprise.Tests
{
    public class Part005_ReaderCFDITests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CFDI");

        private static object Call(LoaderDataSet loader, string method, params object[] args)
        {
            return typeof(LoaderDataSet).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(loader, args);
        }

        [Theory]
        [InlineData("<cfdi:Comprobante version=\"3.2\" />", "3.2")]
        [InlineData("<cfdi:Comprobante Version=\"3.3\" />", "3.3")]
        [InlineData("<cfdi:Comprobante Version=\"4.0\"><tfd:T Version=\"1.1\" /></cfdi:Comprobante>", "4.0")]
        [InlineData("<cfdi:Comprobante Version=\"1.1\" />", "")]
        public void GetVersion_ReadsTheVersionAttribute(string xml, string expected)
        {
            Assert.Equal(expected, Call(new LoaderDataSet(""), "GetVersion", xml));
        }

        [Fact]
        public void IsValid_StripsAddendaAndForeignComplementsButKeepsStampAndPayments()
        {
            string xml = File.ReadAllText(Path.Combine(DataFolder, "Factura33.xml")).Replace("</cfdi:Complemento>",
                "<pago10:Pagos xmlns:pago10=\"http://www.sat.gob.mx/Pagos\" /><leyendasFisc:LeyendasFiscales xmlns:leyendasFisc=\"http://www.sat.gob.mx/leyendasFiscales\" /></cfdi:Complemento>");
            object[] args = { xml };
            Assert.True((bool)Call(new LoaderDataSet(""), "IsValid", args));
            string light = (string)args[0];
            Assert.DoesNotContain("Addenda", light);
            Assert.DoesNotContain("LeyendasFiscales", light);
            Assert.Contains("tfd:TimbreFiscalDigital", light);
            Assert.Contains("pago10:Pagos", light);
        }

        [Fact]
        public void Load_WithoutSqlServer_MovesEachFileToTheErrorFolderWithItsMessage()
        {
            string work = Path.Combine(Path.GetTempPath(), "Part005-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            try
            {
                List<string> files = Directory.GetFiles(DataFolder, "*.xml").OrderBy(f => !f.EndsWith("Factura33.xml")).Select(f => { string t = Path.Combine(work, Path.GetFileName(f)); File.Copy(f, t); return t; }).ToList();
                // An empty file fails before its UUID is read: it logs none, not the previous file's.
                files.Add(Path.Combine(work, "Vacio.xml"));
                File.WriteAllText(files.Last(), string.Empty);
                LoaderDataSet loader = new LoaderDataSet("Data Source=127.0.0.1,1;User ID=x;Password=x;Connect Timeout=2");
                loader.SetConfigImport(new LoaderSettingsDto { RFCCompany = "AAA010101AAA", User = "PRUEBA", TipoFecha = "", FolderErrorsDefault = Path.Combine(work, "Errores") });
                loader.InitConfig();
                loader.ImportMessage = new ImportMessagesDto { Total = files.Count };

                DataSet data = loader.Load(files.Take(1).ToList());
                // The light copy (without Conceptos, before IsValid) stays behind after the failure.
                string light = (string)typeof(LoaderDataSet).GetProperty("LightXmlContent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loader);
                Assert.DoesNotContain("cfdi:Conceptos", light);
                Assert.Contains("numOrden", light);
                data = loader.Load(files.Skip(1).ToList());

                Assert.Equal(0, data.Tables["gMaestra"].Rows.Count);
                Assert.Equal(files.Count, data.Tables["gBitacora"].Rows.Count);
                Assert.Empty(Directory.GetFiles(work));
                foreach (DataRow row in data.Tables["ResumeImport"].Rows)
                {
                    string moved = Path.Combine(work, "Errores", row["FileName"].ToString());
                    Assert.True(File.Exists(moved));
                    Assert.EndsWith("[" + moved + "]", row["Resultado"].ToString());
                    Assert.Contains(row["UUID"].ToString(), File.ReadAllText(moved));
                }
                Assert.Equal(string.Empty, data.Tables["gBitacora"].Rows.Cast<DataRow>().Single(r => r["FileName"].ToString() == "Vacio.xml")["UUID"]);
            }
            finally
            {
                Directory.Delete(work, true);
            }
        }
    }
}
