using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ReaderCFDI.Import;
using ReaderCFDI.Loader;

namespace Examples
{
    /// <summary>
    /// Runs the CFDI loader the way its caller does (SetConfigImport, SetLoaderQuery, InitConfig, Load) on a copy of
    /// examples/Data/CFDI (or the folder given as first argument) and prints what comes back. The
    /// duplicate check asks SQL Server on 127.0.0.1; with none there, each file takes the error path
    /// and is moved to the error folder with its message.
    /// </summary>
    public static class ReaderCFDI
    {
        public const string ConnectionString = "Data Source=127.0.0.1;Initial Catalog=AuditaNET;User ID=lorvavex;Password=lorvavex;Connect Timeout=3";

        public static void Run(string[] args)
        {
            string source = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CFDI");
            string work = Path.Combine(Path.GetTempPath(), "ReaderCFDI-example");
            if (Directory.Exists(work)) { Directory.Delete(work, true); }
            Directory.CreateDirectory(work);
            // The loader deletes or moves every file it reads, so it works on a copy.
            List<string> files = Directory.GetFiles(source, "*.xml").Select(f => { string t = Path.Combine(work, Path.GetFileName(f)); File.Copy(f, t); return t; }).ToList();

            LoaderDataSet loader = new LoaderDataSet(ConnectionString);
            loader.SetConfigImport(new LoaderSettingsDto
            {
                Clients = true, Suppliers = true, Employees = true, Products = true,
                RFCCompany = "AAA010101AAA", User = "EJEMPLO", TipoFecha = "Fecha de Facturación",
                FolderErrorsDefault = Path.Combine(work, "Errores"), ImportType = TypesEnums.TypeImport.WebService,
                ConnectionString = ConnectionString
            });
            // The duplicate check looks the UUID up in the master book, as CLS_ImportCFDI sets it.
            loader.SetLoaderQuery(ConnectionString, "gMaestraSAT", "UUIDSAT");
            loader.InitConfig();
            loader.ImportMessage = new ImportMessagesDto { Total = files.Count };
            DataSet data = loader.Load(files);

            foreach (DataTable table in data.Tables.Cast<DataTable>().Concat(loader.GetDsAditionals().Tables.Cast<DataTable>()).Where(t => t.Rows.Count > 0))
            {
                Console.WriteLine($"{table.TableName}: {table.Rows.Count} renglón(es)");
            }
            foreach (DataRow row in data.Tables["gBitacora"].Rows)
            {
                Console.WriteLine($"{row["FileName"]}  UUID={row["UUID"]}  {row["Message"]}");
            }
            Console.WriteLine("Carpeta de errores: " + string.Join(", ", Directory.GetFiles(loader.LoaderSettings.FolderErrorsDefault).Select(Path.GetFileName)));
        }
    }
}
