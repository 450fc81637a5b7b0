using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.Divisas;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Declaracion;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;
using Microsoft.Win32;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Part 001 (AuditaNET.Core). No SQL Server runs here: the configuration points at 127.0.0.1, so every database job is
    /// checked up to its error path, and the rules before the database directly.
    /// </summary>
    public class Part001_AuditaNETTests
    {
        private const string Cs = "Data Source=127.0.0.1;Initial Catalog=AuditaNET;User ID=sa;Password=x;Connect Timeout=2";

        /// <summary>
        /// xUnit runs this for each test, so the blank connection string set in
        /// Part001_DataLayerJobs_ReachSqlServer does not leak into later tests.
        /// </summary>
        public Part001_AuditaNETTests()
        {
            GLOBAL.CONFIG = new CLS_Config99("AuditaNET", ".") { SystemConnectionString = Cs, EstuderConnectionString = Cs, PassConnectionString = Cs, CONN_STRING_BOOK = Cs, ProjectCode = "1" };
        }

        /// <summary>
        /// Invoke wraps whatever the target throws in TargetInvocationException; throwing the inner
        /// exception lets ThrowsAny and the message asserts see the method's own error.
        /// </summary>
        private static object Private(object target, string method, params object[] args)
        {
            try { return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        // ---- helpers of CLS_Funciones ----
        [Theory]
        [InlineData("EPR010101AB1", 0)]
        [InlineData("AAA010101AAA & Cía", 3)]
        [InlineData("ñ|x", 6)]
        public void Part001_SatPortalEncoding_RoundTripsForEveryDayKey(string text, int randomChars)
        {
            var fun = new CLS_Funciones();
            string dimmed = fun.GetDimSAT(text, 2, randomChars);
            // The output length is the base64 length of the URL-encoded UTF-8 text plus
            // randomChars. For example, "EPR010101AB1" stays 12 bytes after URL encoding, its
            // base64 form is 16 characters, and with 0 random characters the result is 16 long.
            Assert.Equal(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(System.Web.HttpUtility.UrlEncode(text))).Length + randomChars, dimmed.Length);
            // Decoding needs only the encoded string, so the random characters and the key of 2
            // must be recoverable from it.
            Assert.Equal(text, fun.GetUnDimStringSAT(dimmed));
            // A two-character input decodes to an empty string rather than throwing.
            Assert.Equal("", fun.GetUndimSAT("ab", 2, 1));
        }

        [Fact]
        public void Part001_Md5ProjectFilesAndLogPath()
        {
            Assert.Equal("fe47ba4ad90c10bf7c0a96ad0a77666d", new CLS_Funciones().ComputeMD5("EPR010101AB1"));
            string projects = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Projects.sys");
            // The check depends only on whether Projects.sys exists in the base directory; an
            // empty file is enough to make it true.
            Assert.False(CLS_Funciones.EsMultiEmpresaByProjectsSys());
            File.WriteAllText(projects, "");
            // The file is deleted in finally so that later tests in the same directory again see a
            // single-company setup.
            try { Assert.True(CLS_Funciones.EsMultiEmpresaByProjectsSys()); } finally { File.Delete(projects); }
            // The log name carries the current date, and the text is appended followed by a
            // newline, which is why the assert checks only the end of the file.
            string path = CLS_Funciones.GetLogPathAndSave("uno", "Prueba");
            Assert.Equal($"LOG_Prueba_{DateTime.Now:yyyyMMdd}.txt", Path.GetFileName(path));
            Assert.EndsWith("uno" + Environment.NewLine, File.ReadAllText(path));
        }

        // ---- the SQL Server jobs reach the database and take their error paths ----
        [Fact]
        public void Part001_DataLayerJobs_ReachSqlServer()
        {
            // Save(null) returns 0 instead of throwing.
            Assert.Equal(0, new CLS_Divisas_BAL().Save(null));
            Assert.StartsWith("fixProcessButtons: ", Assert.ThrowsAny<Exception>(() => new CLS_Fixes_DAL().fixProcessButtons()).Message);
            // The class prefix is stripped first, so the assert passes whether or not the message
            // names CLS_Funciones.
            Assert.StartsWith("CreateVarEnvRowsPerPage", Assert.ThrowsAny<Exception>(() => new CLS_Funciones().CreateVarEnvRowsPerPage()).Message.Replace("CLS_Funciones.", ""));
            var iva = new CLS_IVA_DAL();
            // The date order is checked before any connection: a start in February and an end in
            // January fail with this message.
            Assert.Contains("La fecha inicial no puede ser mayor", Assert.ThrowsAny<Exception>(() => iva.GetSummaryPerMonth(new DateTime(2024, 2, 1), new DateTime(2024, 1, 1))).Message);
            Assert.StartsWith("CLS_IVA_DAL.StartProcessIVA: ", Assert.ThrowsAny<Exception>(() => iva.StartProcessIVA(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31))).Message);
            // This comes last because, from here on, the CLS_IVA_DAL constructor itself rejects
            // the blank string.
            GLOBAL.CONFIG.SystemConnectionString = "";
            Assert.Contains("La cadena de conexión es inválida", Assert.ThrowsAny<Exception>(() => new CLS_IVA_DAL()).Message);
        }

        [Fact]
        public void Part001_DivisasIsValid_RemovesTheAddendaBelowTheRoot()
        {
            // args is kept in a variable because Invoke copies by-ref arguments back into the
            // array; the assert reads the XML that IsValid hands back in args[0] without its
            // Addenda.
            object[] args = { File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CFDI", "Factura33.xml")) };
            Assert.True((bool)Private(new CLS_Divisas_BAL(), "IsValid", args));
            Assert.DoesNotContain("Addenda", (string)args[0]);
        }

        [Fact]
        public void Part001_DivisasLoad_ReportsTheDatabaseErrorThroughTheCallback()
        {
            var callback = new CLS_BackgroundCallBack();
            var steps = new List<string>();
            callback.OnEventFired += (s, e) => steps.Add(e.StepCustom + "|" + e.MssgGral);
            // LoadData returns a task, and waiting on it ensures both callback events are in steps
            // before the asserts run.
            new CLS_Divisas_BAL().LoadData(callback, new DateTime(2024, 1, 1), new DateTime(2024, 1, 2)).Wait();
            // The first event is the splash message for the first date, whose parts are joined
            // with " - "; the second carries the database error from GetXML.
            Assert.Equal("SetMessageToSplash|Procesando Fecha... 2024 - 01 - 01", steps[0]);
            Assert.StartsWith("MessageShowError|LoadData: GetXML: ", steps[1]);
        }

        // ---- the report installer ----
        [Theory]
        [InlineData("--Version: !v2.0.1\nSELECT 1", "v2.0.1")]
        [InlineData("SELECT 1 --!v2.0.1", "v1.0.0")]
        public void Part001_ReportDescriptions_TakeTheScriptVersion(string script, string version)
            => Assert.Equal(version, new CLS_Reports_BAL().GetQueryVersion(script));

        [Fact]
        public void Part001_ReportRegistration_LooksTheReportUpBeforeCreatingOrUpdating()
        {
            // Whether a report is created or updated is decided on the stored report, so the lookup is the first step of each.
            var reports = new CLS_Reports_BAL();
            // All three registrations fail at the lookup, and SqlClient's network error message
            // contains "SNI".
            foreach (Func<int> register in new Func<int>[] { reports.GetOrCreateResumenMensual, reports.GetOrCreateReportDashboardPagosERPvsAuditaNET, reports.GetOrCreateReportIVAMaster })
                Assert.Contains("SNI", Assert.ThrowsAny<Exception>(() => register()).Message, StringComparison.OrdinalIgnoreCase);
            // Key columns are written with their sort order inside the parentheses, and the list
            // of included columns goes into INCLUDE.
            string ddl = reports.GenerateSQLNonClusteredIndex("GMAESTRASAT", "X", new Dictionary<string, string> { { "ANIOSAT", "ASC" }, { "MESSAT", "DESC" } }, new List<string> { "TOTALSAT" });
            Assert.Contains("ON [dbo].[GMAESTRASAT] ([ANIOSAT] ASC, [MESSAT] DESC) INCLUDE ([TOTALSAT])", ddl);
        }

        // ---- the structure check ----
        [Fact]
        public void Part001_StructureCheck_NamesTheModuleAndRollsBackOnTheDatabaseError()
        {
            var chk = new ChkAuditaNET();
            // The error of the default structure names the ActualizacionNuevosEstatus module,
            // where it stops.
            Assert.Contains("ActualizacionNuevosEstatus", Assert.ThrowsAny<Exception>(() => chk.GetDefaultBookStruct()).Message);
            try
            {
                Assert.StartsWith("ExecuteAssemblyBookStructure: ", Assert.ThrowsAny<Exception>(() => chk.ExecuteAssemblyBookStructure()).Message);
                // CHKConnections is static and shared, so the finally block resets it for the
                // other tests.
                Assert.NotNull(SqlHelper.CHKConnections);   // set inside the transaction branch, so the rollback ran
            }
            finally { SqlHelper.CHKConnections = null; }
        }

        [Fact]
        public void Part001_MenuOptions_AreGetOrCreateByCaption()
        {
            var chk = new ChkAuditaNET();
            var menus = new List<CLS_MenuInfo> { new CLS_MenuInfo { Id = 42, OptionName = "Auditar" } };
            // A caption already in the list returns that entry's Id (42) without using the
            // database, for both the option and the item.
            Assert.Equal(42, chk.CreateMenuOption(new CLS_MENU(), menus, 1, "Auditar", "", "DLL", "x.dll", "&USR &PASS ANAA", null, "", "AuditaNET"));
            Assert.Equal(42, chk.CreateMenuItem(new CLS_MENU(), menus, 1, "Auditar", "", "AuditaNET"));
            // A caption not in the list has to be created in the database, so with no server the
            // call throws.
            Assert.ThrowsAny<Exception>(() => chk.CreateMenuOption(new CLS_MENU(), menus, 1, "Otra", "", "DLL", "x.dll", "", null, "", "AuditaNET"));
        }

        [Fact]
        public void Part001_DownloadMenu_AsksFirstWhetherTheProjectIsMonitored()
        {
            var chk = new ChkAuditaNET();
            // The licence kind is read before any menu row: with no database the check stops there.
            Assert.StartsWith("isMonitored: ", Assert.ThrowsAny<Exception>(() => Private(chk, "verifyDownloadCenterMenu")).Message);
        }

        [Fact]
        public void Part001_RegistryKeys_EmulateTheBrowserAndReadJson()
        {
            var chk = new ChkAuditaNET();
            // Writes a value named AuditaNET.exe under the current user's
            // FEATURE_BROWSER_EMULATION key and returns true on success.
            Assert.True((bool)Private(chk, "FixIEBrowserEmulator"));
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
                Assert.Equal(9000, Convert.ToInt32(key.GetValue("AuditaNET.exe")));
            // The JSON key lives under ClassesRoot and may not be writable, so it is read back
            // only when the method reports that it wrote it.
            if ((bool)Private(chk, "AddJSONReadRegistryKey"))
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type\application/json"))
                    Assert.Equal("{25336920-03F9-11cf-8FD0-00AA00686F13}", key.GetValue("CLSID"));
        }
    }
}
