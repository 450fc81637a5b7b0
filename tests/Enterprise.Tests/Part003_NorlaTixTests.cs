/*
 * Tests the NorlaTix storage back ends. AzureBlobStorage runs against the Azurite emulator through
 * the development-storage connection string, the back end StorageManager picks is checked by type,
 * and the SQL Server paths run against an unreachable server. Save stores a small text file in a
 * folder unique to the test instance. Find builds the filter that looks that file up by its
 * original name in project 7, so each blob test works only on its own files.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Text;
using Azure.Storage.Blobs;
using NorlaTix;
using NorlaTix.Entities;
using Xunit;

namespace Enterprise.Tests
{
    // The blob tests need Azurite on 127.0.0.1:10000 (.ci/run starts it).
    public class Part003NorlaTixTests
    {
        const string Azurite = "UseDevelopmentStorage=true";
        /// <summary>
        /// The database paths only need to fail: the three-second timeout makes them throw
        /// SqlException quickly.
        /// </summary>
        const string NoSqlServer = "Data Source=127.0.0.1;Initial Catalog=AuditaNET;User ID=sa;Password=;Connect Timeout=3";
        readonly string _folder = "Pruebas " + Guid.NewGuid().ToString("N");
        readonly AzureBlobStorage _blob = new AzureBlobStorage(Azurite);

        Document Save(string name, bool keepFileName, int projectId = 7, string container = null)
        {
            // The content is "datos " plus the file name, so the size and content asserts can be
            // derived from the name.
            var document = new Document { ProjectId = projectId, Container = container, FolderOrTable = _folder, FileName = name, KeepFileName = keepFileName,
                FileData = new MemoryStream(Encoding.UTF8.GetBytes("datos " + name)) };
            _blob.SaveDocument(document);
            return document;
        }

        Filter Find(string name) => new Filter { ProjectId = 7, FolderOrTable = _folder, FileName = name, UseOriginalFileName = true };

        [Fact]
        public void Part003_Blob_SaveThenExistsSizeAndBytes()
        {
            Save("a.xml", true);
            var document = _blob.GetDocument(Find("a.xml"));
            // The stream may be left at its end after download, so it is rewound before reading.
            document.FileData.Position = 0;
            Assert.True(_blob.FileExists(Find("a.xml")));
            // "datos a.xml" is 11 ASCII bytes in UTF-8, so the stored size is 11.
            Assert.Equal(11F, _blob.GetFileSize(Find("a.xml")));
            Assert.Equal("datos a.xml", new StreamReader(document.FileData).ReadToEnd());
        }

        [Fact]
        public void Part003_Blob_DownloadFiles_WritesEachStoredFileUnderItsOwnName()
        {
            Save("a.xml", true);
            Save("b y c.pdf", true);
            var outFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // The files are asked for by their stored names, and each one is written to the output
            // folder under that name.
            _blob.DownloadFiles(new Download { ProjectId = 7, FolderOrTable = _folder, UseOriginalFileName = true, OutFolderPath = outFolder, FileNames = new[] { "a.xml", "b y c.pdf" } });
            Assert.Equal("datos a.xml", File.ReadAllText(Path.Combine(outFolder, "a.xml")));
            Assert.Equal("datos b y c.pdf", File.ReadAllText(Path.Combine(outFolder, "b y c.pdf")));
        }

        [Fact]
        public void Part003_Blob_DeleteRemovesTheFile_AndAMissingFileThrows()
        {
            Save("a.xml", true);
            _blob.DeleteDocument(Find("a.xml"));
            Assert.False(_blob.FileExists(Find("a.xml")));
            // Reading a deleted file throws, and its message contains "does not exist", instead of
            // returning an empty document.
            Assert.Contains("does not exist", Assert.ThrowsAny<Exception>(() => _blob.GetDocument(Find("a.xml"))).Message);
        }

        // Container: the Filter's, else the project number with at least 3 digits; blob: "<folder lower-cased, spaces as '-'>/" + own name or "<StringId><ext>"
        [Theory]
        [InlineData(7, null, true, "007")]
        [InlineData(1234, null, false, "1234")]
        [InlineData(7, "adjuntos", false, "adjuntos")]
        public void Part003_Blob_ContainerAndBlobNames(int projectId, string container, bool keepFileName, string expectedContainer)
        {
            var document = Save("Factura 1.XML", keepFileName, projectId, container);
            // With a folder such as "Pruebas 3fa9", the blob is "pruebas-3fa9/Factura 1.XML", or
            // the document's StringId followed by ".XML"; the extension keeps its case.
            var blobName = _folder.ToLower().Replace(" ", "-") + "/" + (keepFileName ? "Factura 1.XML" : document.StringId + ".XML");
            Assert.True(new BlobContainerClient(Azurite, expectedContainer).GetBlobClient(blobName).Exists().Value);
        }

        [Fact]
        public void Part003_Blob_UseOriginalFileNameOnSave_IsFoundAsSaved()
        {
            // Here the original name is requested on the document rather than through
            // KeepFileName, and Find uses the same flag to locate it.
            _blob.SaveDocument(new Document { ProjectId = 7, FolderOrTable = _folder, FileName = "c.txt", UseOriginalFileName = true, FileData = new MemoryStream(new byte[] { 1, 2 }) });
            Assert.True(_blob.FileExists(Find("c.txt")));
        }

        [Theory]
        [InlineData(0, typeof(LegacyStorage))]
        [InlineData(1, typeof(DatabaseStorage))]
        [InlineData(2, typeof(AzureBlobStorage))]
        public void Part003_StorageManager_PicksTheBackEndByConnectionType(int type, Type expected)
        {
            // GetStorage is private, so it is called by reflection with the connection type cast
            // from the test's number and the Azurite string as its connection.
            var getStorage = typeof(StorageManager).GetMethod("GetStorage", BindingFlags.NonPublic | BindingFlags.Instance);
            // Building a StorageManager on an unreachable server does not connect, so only the
            // type of the returned back end is checked.
            Assert.IsType(expected, getStorage.Invoke(new StorageManager(NoSqlServer), new object[] { (DocumentConnection.ConnectionType)type, Azurite }));
        }

        [Fact]
        public void Part003_SqlServerPaths_TakeTheirErrorPath()
        {
            var filter = new Filter { BookId = 10, FieldName = "Adjunto", FolderOrTable = "Adjuntos", FileName = "a.txt" };
            // Each of these calls opens the connection and so throws SqlException.
            Assert.Throws<SqlException>(() => new StorageManager(NoSqlServer).FileExists(filter));
            Assert.Throws<SqlException>(() => new DatabaseStorage(NoSqlServer).SaveDocument(new Document { FolderOrTable = "Adjuntos", FileData = new MemoryStream() }));
            Assert.Throws<SqlException>(() => new LegacyStorage(NoSqlServer).GetDocument(filter));
            // Saving through LegacyStorage is refused with a plain Exception before any connection
            // is attempted.
            Assert.Equal("Don't save files with the legacy method", Assert.Throws<Exception>(() => new LegacyStorage(NoSqlServer).SaveDocument(new Document())).Message);
        }
    }
}
