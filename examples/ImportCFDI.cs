using System;
using System.IO;
using System.Linq;
using ImportCFDI.BusinessLayer;
using ReaderCFDI.Import;
using ReaderCFDI.Loader;

namespace Examples
{
    /// <summary>
    /// Creates and runs CLS_ImportCFDI the way part 004 does (AuditaNET, 750 XML / 7.5 MiB per
    /// batch, every catalog on) on a copy of examples/Data/CFDI (or the folder given as first
    /// argument) and prints the log it returns. The loader reaches SQL Server on 127.0.0.1 for the
    /// duplicate check; with none there, each file is moved to the error folder and named in the log.
    /// </summary>
    public static class ImportCFDI
    {
        public static void Run(string[] args)
        {
            string source = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CFDI");
            string work = Path.Combine(Path.GetTempPath(), "ImportCFDI-example");
            if (Directory.Exists(work)) { Directory.Delete(work, true); }
            Directory.CreateDirectory(work);
            foreach (string file in Directory.GetFiles(source, "*.xml")) { File.Copy(file, Path.Combine(work, Path.GetFileName(file))); }

            CLS_ImportCFDI importCfdi = new CLS_ImportCFDI(ReaderCFDI.ConnectionString, "AuditaNET", 1, false)
            {
                ProductName = CLS_ImportCFDI.Product.AuditaNET,
                LimitXml = 750,
                LimitXmlInBytes = 7680 * 1024
            };
            LoaderSettingsDto settings = new LoaderSettingsDto
            {
                Clients = true, Employees = true, Suppliers = true, Products = true, ProductEmployees = true, ProductSuppliers = true,
                IdSolicitud = Guid.NewGuid().ToString(), ImportType = TypesEnums.TypeImport.WebService, KeepFiles = false, Overwrite = false,
                RFCCompany = "AAA010101AAA", User = "EJEMPLO", TipoFecha = "Fecha de Facturación", FolderErrorsDefault = Path.Combine(work, "Errores"),
                SolicitudId = 0, FechaInicial = DateTime.MinValue, FechaFinal = DateTime.MinValue, Emitidos = true
            };
            string log = importCfdi.ImportCFDI(work, settings);

            Console.WriteLine(string.IsNullOrEmpty(log) ? "Importación sin errores" : "Log de la importación:" + Environment.NewLine + log);
            Console.WriteLine("Carpeta de errores: " + string.Join(", ", Directory.GetFiles(settings.FolderErrorsDefault).Select(Path.GetFileName)));
        }
    }
}
