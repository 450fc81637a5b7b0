/*
 * Drives the Draberex plug-in's jobs against a SQL Server address that refuses connections, so
 * each job is checked up to its first login or database step and then on its error path. Before
 * every test, the constructor installs a new static GLOBAL.CONFIG that points all three connection
 * strings at that address and uses the plug-in assembly's folder as the working folder. Because
 * these tests share that static, they sit in the GLOBAL collection and the assembly turns off
 * parallel runs. The tests assert the message prefix of each wrapped exception. They also check
 * that a failed run leaves no temporary folder named after its guid and that a configuration file
 * survives a save and load.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using CFDI.Draberex.Core.BusinessLayer;
using CFDI.Draberex.Core.BusinessLayer.Classes;
using CFDI.Draberex.Core.BusinessLayer.MissingInvoices;
using CFDI.Draberex.Core.BusinessLayer.Notifications;
using CFDI.Draberex.Core.BusinessLayer.ProcessLogs;
using CFDI.Draberex.Core.BusinessLayer.WebScraping;
using CFDI.Draberex.Core.BusinessLayer.WebService;
using CFDI.Draberex.Core.DataLayer.Configuration;
using CFDI.Draberex.Core.EntityObjects.Configuration;
using CFDI.Draberex.Core.EntityObjects.Enums;
using CFDI.Draberex.Core.EntityObjects.MissingInvoices;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.BusinessLayer;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The Draberex plug-in: every job logs in or reads SQL Server, which is not here, so each one
    /// is checked up to that point and on its error path.
    /// </summary>
    [Collection("GLOBAL")]
    public class Part004DraberexTests
    {
        /// <summary>
        /// Loopback port 1 with a two-second connect timeout: no server is expected there, so each
        /// connection attempt fails quickly instead of hanging the test.
        /// </summary>
        const string NoSqlServer = "Data Source=127.0.0.1,1;Initial Catalog=Draberex;User ID=sa;Password=x;Connect Timeout=2";
        /// <summary>
        /// CodeBase is a file URI, so it passes through Uri.LocalPath to become a file system path;
        /// the folder of that path serves as the plug-in's working folder.
        /// </summary>
        static readonly string PlugIn = new Uri(typeof(CLS_Execute).Assembly.CodeBase).LocalPath;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and replaces
        /// whatever GLOBAL.CONFIG an earlier test left behind.
        /// </summary>
        public Part004DraberexTests()
        {
            GLOBAL.CONFIG = new CLS_Config99("Lorvavex", Path.GetDirectoryName(PlugIn))
            {
                SystemConnectionString = NoSqlServer,
                EstuderConnectionString = NoSqlServer,
                PassConnectionString = NoSqlServer,
                ProjectName = "Pruebas",
                ProjectCode = "7"
            };
        }

        [Fact]
        public void Part004_UnknownOption_LogsInBeforeItsOptionIsRead()
        {
            // The option "NOEXISTE" is unknown, yet the failure expected is the login connection
            // error, which shows the login is tried before the option is looked up.
            var response = (CLS_ServerZeroClient.Response)new CLS_Execute().ExecuteOption("1", "user pwd NOEXISTE", Path.GetDirectoryName(PlugIn));
            Assert.False(response.OK);
            Assert.StartsWith("No fue posible conectarse con los datos de conexion: ", response.Description);
            var data = new DataSet();
            // Data holds a DataSet serialized as XML. The first three cells of its Response row
            // must be the option "1", the text "False" and the same description.
            data.ReadXml(new StringReader(response.Data));
            Assert.Equal(new object[] { "1", "False", response.Description }, data.Tables["Response"].Rows[0].ItemArray.Take(3).ToArray());
        }

        [Fact]
        public void Part004_Chk_BooksFromItsConfiguration_ThenTheCheckReachesSqlServer()
        {
            var chk = new ChkDraberex();
            // With no configuration file, GetConfiguration returns defaults (see the round-trip
            // test); each default book must carry its ProgramName as AssemblyName.
            var configuration = new CLS_Configuration_DAL().GetConfiguration();
            var books = chk.GetDefaultBookStruct();
            Assert.Equal(new[] { "gMetadatosSAT", "gProcessLogs", "gScrapingControl" }, books.Select(x => x.BookInfo.Name).ToArray());
            Assert.All(books, x => Assert.Equal(configuration.ProgramName, x.AssemblyName));
            // Building the book structure needs the database, so it throws, and the error comes
            // back prefixed with the method's name.
            Assert.StartsWith("ExecuteAssemblyBookStructure: ", Assert.ThrowsAny<Exception>(() => chk.ExecuteAssemblyBookStructure()).Message);
        }

        [Theory]
        [InlineData("WebService", "ProcessUUIDsByWebService: ")]
        [InlineData("WebScraping", "ProcessUUIDsByWebScraping: ")]
        [InlineData("Metadata", "DownloadAndImportMetadata: ")]
        [InlineData("Missing", "GetAllMissingInvoices: ")]
        [InlineData("Certificate", "GetOrCreatePFX: ")]
        public void Part004_DownloadSteps_TakeTheirErrorPath(string step, string prefix)
        {
            // The guid is the run's ProcessGuid and also names its temporary folder, which is
            // searched for after the failure.
            var guid = Guid.NewGuid().ToString();
            // One issued invoice awaiting download; its Downloaded flag must still be false once
            // the step has failed.
            var missing = new List<CLS_MissingInvoice_Info> { new CLS_MissingInvoice_Info(Guid.NewGuid().ToString(), DateTime.Today, CLS_MissingInvoice_Info.InvoiceType.Issued, true) };
            Action run;
            switch (step)
            {
                case "WebService": run = () => new CLS_WebServiceProcesses_BAL(7, NoSqlServer) { ProcessGuid = guid }.ProcessUUIDsByWebService(missing, DateTime.Today, DateTime.Now); break;
                case "WebScraping": run = () => new CLS_WebScrapingProcesses_BAL(7, NoSqlServer) { ProcessGuid = guid }.ProcessUUIDsByWebScraping(missing, DateTime.Today, DateTime.Now, InvoiceType.Emited); break;
                case "Metadata": run = () => new CLS_WebScrapingProcesses_BAL(7, NoSqlServer) { ProcessGuid = guid }.DownloadAndImportMetadata(DateTime.Today, DateTime.Now, InvoiceType.Received); break;
                case "Missing": run = () => new CLS_MissingInvoices_BAL(NoSqlServer).GetAllMissingInvoices(DateTime.Today, DateTime.Now, "AAA010101AAA"); break;
                // The default branch serves the "Certificate" row.
                default: run = () => new CLS_Certificate_BAL().GetByConnection(NoSqlServer, 7); break;
            }
            Assert.StartsWith(prefix, Assert.ThrowsAny<Exception>(run).Message);
            // The run's temporary folders are removed on the error path too.
            var temp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TEMP");
            // This passes if the TEMP folder under the base directory does not exist at all, or if
            // it holds no folder named by the guid at any depth.
            Assert.False(Directory.Exists(temp) && Directory.GetDirectories(temp, guid, SearchOption.AllDirectories).Any());
            Assert.False(missing[0].Downloaded);
        }

        [Fact]
        public void Part004_DownloadRun_AndNotifications_FailIntoTheirOwnHandling()
        {
            // The run logs to its process-log book, which is unreachable; logging never stops it.
            new CLS_ProcessLog_BAL(NoSqlServer).PushLog(Guid.NewGuid().ToString(), "Iniciando proceso", true);
            // The run starts at central Mexico's time, by its Windows time zone id, which Mono does not know.
            Assert.Contains("'Central Standard Time (Mexico)'", Assert.Throws<TimeZoneNotFoundException>(() => new CLS_DraberexProcess_BAL(NoSqlServer, 7, "").ExecuteProcess()).Message);
            // Here the raw SqlException from the connect attempt reaches the caller unwrapped,
            // unlike the download steps, which add a prefix.
            Assert.StartsWith("Snix_Connect", Assert.Throws<System.Data.SqlClient.SqlException>(() => new CLS_Notification_BAL().VerifyDefaultNotifications()).Message);
        }

        [Fact]
        public void Part004_Configuration_FileRoundTrip_AndDefaultsWithoutFile()
        {
            // A new random file name in the temp folder, so the file does not exist when the test
            // starts.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            var dal = new CLS_Configuration_DAL(file);
            // With no file, LoadFromFile returns null and GetConfiguration falls back to its
            // defaults, in which the main process's maximum execution time is 30.
            Assert.Null(dal.LoadFromFile());
            Assert.Equal(30, dal.GetConfiguration().MaximumExecutionTimeOfTheMainProcess);
            // Only two fields are set, and only those two are compared after reading the file
            // back.
            dal.SaveToFile(new CLS_Configuration_Info { ClientName = "ACME", WebServiceLimit = 5 });
            try
            {
                var read = dal.LoadFromFile();
                Assert.Equal("ACME", read.ClientName);
                Assert.Equal(5, read.WebServiceLimit);
            }
            finally { File.Delete(file); }
        }
    }
}
