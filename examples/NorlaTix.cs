/*
 * Exercises the file storage layer in two stages. StorageManager is built from the SQL Server
 * connection string and asked to save one attachment. Only a SqlException from that save is caught
 * and printed, so any other failure ends the run. AzureBlobStorage then stores, checks, sizes,
 * reads, downloads and deletes files in project 7's "Facturas Proveedor" folder, and finally asks
 * for a file that was never saved. Documents saved with KeepFileName are looked up later through
 * filters with UseOriginalFileName. The one saved without it is looked up through the StringId
 * that the save leaves on the Document.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;

using NorlaTix;
using NorlaTix.Entities;

namespace Examples
{
    /// <summary>
    /// Part 003 file storage. StorageManager reads its configuration and writes its log in the main database (SQL Server:
    /// its error path here); the AZUREBLOB back end it hands the files to is then run on Azurite.
    /// Args: [azure connection string] [sql server connection string].
    /// </summary>
    public static class NorlaTix
    {
        /// <summary>
        /// Used when no first argument is given: the blob endpoint of the local Azurite emulator on
        /// port 10000, with its development account.
        /// </summary>
        public const string DevelopmentStorage = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;BlobEndpoint=http://127.0.0.1:10000/devstoreaccount1;";

        public static void Run(string[] args)
        {
            var azure = args.Length > 0 ? args[0] : DevelopmentStorage;
            var sql = args.Length > 1 ? args[1] : "Data Source=127.0.0.1;Initial Catalog=AuditaNET;User ID=sa;Password=;Connect Timeout=3";

            // 1. StorageManager: the configuration comes from the main database
            try
            {
                new StorageManager(sql).SaveDocument(new Document { BookId = 10, FieldName = "Adjunto", FileName = "a.txt", FileData = new MemoryStream(new byte[] { 1 }) });
            }
            catch (SqlException ex) { Console.WriteLine("StorageManager -> SQL Server: " + ex.Message); }

            // 2. The Azure back end on Azurite: project 7 gives container "007"
            var storage = new AzureBlobStorage(azure);
            var files = new[] { "factura.xml", "factura.pdf", "notas de entrega.txt" };
            foreach (var name in files)
            {
                // Each of these is saved with KeepFileName and looked up below by its name, with
                // UseOriginalFileName set on the filter.
                storage.SaveDocument(new Document { ProjectId = 7, FolderOrTable = "Facturas Proveedor", FileName = name, KeepFileName = true,
                    FileData = new MemoryStream(Encoding.UTF8.GetBytes("contenido de " + name)) });
            }
            var guidNamed = new Document { ProjectId = 7, FolderOrTable = "Facturas Proveedor", FileName = "poliza.txt", FileData = new MemoryStream(Encoding.UTF8.GetBytes("poliza")) };
            storage.SaveDocument(guidNamed);
            // This filter names the file by StringId rather than by its original name, since it
            // was saved without KeepFileName. StringId is read after SaveDocument has run on the
            // same Document.
            Console.WriteLine($"poliza.txt guardado como facturas-proveedor/{guidNamed.StringId}.txt: existe="
                + storage.FileExists(new Filter { ProjectId = 7, FolderOrTable = "Facturas Proveedor", FileName = "poliza.txt", StringId = guidNamed.StringId }));

            foreach (var name in files)
            {
                var filter = new Filter { ProjectId = 7, FolderOrTable = "Facturas Proveedor", FileName = name, UseOriginalFileName = true };
                var document = storage.GetDocument(filter);
                // The returned stream is rewound before reading, since StreamReader starts at the
                // stream's current position.
                document.FileData.Position = 0;
                Console.WriteLine($"{name}: existe={storage.FileExists(filter)} tamaño={storage.GetFileSize(filter)} contenido=\"{new StreamReader(document.FileData).ReadToEnd()}\"");
            }

            var folder = Path.Combine(Path.GetTempPath(), "norlatix-example");
            Directory.CreateDirectory(folder);
            // The names given in FileNames are the same ones read back from the folder right
            // after.
            storage.DownloadFiles(new Download { ProjectId = 7, FolderOrTable = "Facturas Proveedor", UseOriginalFileName = true, OutFolderPath = folder, FileNames = files });
            Console.WriteLine("Descargados en " + folder + ": " + string.Join(", ", files.Select(f => f + "=" + File.ReadAllText(Path.Combine(folder, f)))));

            var deleted = new Filter { ProjectId = 7, FolderOrTable = "Facturas Proveedor", FileName = files[1], UseOriginalFileName = true };
            // Removes factura.pdf, and the FileExists check right after shows whether the delete
            // took effect.
            storage.DeleteDocument(deleted);
            Console.WriteLine(files[1] + " borrado: existe=" + storage.FileExists(deleted));

            try
            {
                // Asking for a name that was never saved throws; only the first line of the
                // exception's message is printed.
                storage.GetDocument(new Filter { ProjectId = 7, FolderOrTable = "Facturas Proveedor", FileName = "no-existe.xml", UseOriginalFileName = true });
            }
            catch (Exception ex) { Console.WriteLine("Archivo que no existe: " + ex.Message.Split('\n')[0]); }
        }
    }
}
