/*
 * Keeps each document as a row holding its bytes in a per-folder SQL table, addressed by the
 * table's identity Id stored in NumericId. Saving creates the table from a resource script,
 * inserts the bytes and writes the new Id back into the document. Reading, deleting and
 * downloading find the row by that Id after removing spaces from the table name. Existence and
 * size are not read from the file table but from the FileSize column of the log table, matched by
 * book, section and NumericId.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

using NorlaTix.Common;
using NorlaTix.Entities;
using NorlaTix.Interfaces;
using NorlaTix.Properties;

namespace NorlaTix
{
    class DatabaseStorage : IStorage
    {
        private readonly string _dbConnectionString;

        public DatabaseStorage(string dbConnectionString)
        {
            _dbConnectionString = dbConnectionString;
        }

        public Document GetDocument(Filter filter)
        {
            // Overwrites the caller's FolderOrTable with the space-free name, e.g. "Scanned Docs"
            // becomes "ScannedDocs", so it matches the table SaveDocument created.
            filter.FolderOrTable = NormalizeTableName(filter.FolderOrTable);
            var data = GetFileDataFromDB(filter);
            return new Document
            {
                BookId = filter.BookId,
                DocumentId = filter.DocumentId,
                FieldName = filter.FieldName,
                FileName = filter.FileName,
                BookSection = filter.BookSection,
                FileData = data,
                FolderOrTable = filter.FolderOrTable,
                LogTableName = filter.LogTableName,
                NumericId = filter.NumericId,
                StringId = filter.StringId
            };
        }

        private Stream GetFileDataFromDB(Filter filter)
        {
            // Looks up the row whose Id is NumericId. When there is no row, or the value is not a
            // byte array, the result is null and GetDocument returns a Document with null
            // FileData.
            var dt = SqlHelper.ExecuteScalar($"SELECT FileData FROM [{filter.FolderOrTable}] WHERE Id = {filter.NumericId}", _dbConnectionString) as byte[];
            return dt == null ? null : new MemoryStream(dt);
        }

        public void SaveDocument(Document document)
        {
            document.FolderOrTable = NormalizeTableName(document.FolderOrTable);
            // Must run before the insert, because the insert targets a table that may not exist
            // yet for a new folder.
            CreateTableIfNotExists(document.FolderOrTable);
            var result = SqlHelper.ExecuteScalar(GetInsertDocumentCommand(document), _dbConnectionString);
            // The batch returns Scope_Identity, the Id just generated for this row. Storing it in
            // NumericId is what lets later reads and deletes find the row.
            document.NumericId = Convert.ToInt32(result);
        }

        private SqlCommand GetInsertDocumentCommand(Document document)
        {
            var sqlCommad = new SqlCommand
            {
                CommandType = CommandType.Text,
                CommandText = "INSERT INTO [" + document.FolderOrTable + "] (FileData) VALUES (@FileData); select Scope_Identity()"
            };
            // A size of Int32.MaxValue makes the parameter varbinary(max), so files of any length
            // fit.
            sqlCommad.Parameters.Add(new SqlParameter("@FileData", SqlDbType.VarBinary, Int32.MaxValue, "FileData"));

            // A MemoryStream is sent as its full byte array regardless of its Position. Any other
            // stream is handed to the parameter as the stream object itself.
            if (document.FileData is MemoryStream)
            {
                sqlCommad.Parameters["@FileData"].Value = (document.FileData as MemoryStream).ToArray();
            }
            else
            {
                sqlCommad.Parameters["@FileData"].Value = document.FileData;
            }
            return sqlCommad;
        }

        void CreateTableIfNotExists(string container)
        {
            SqlHelper.ExecuteNonQuery(string.Format(Resources.CreateFileTable, container), _dbConnectionString);
        }

        public void DeleteDocument(Filter filter)
        {
            filter.FolderOrTable = NormalizeTableName(filter.FolderOrTable);
            // The whole row, bytes included, is removed. StorageManager updates the log after this
            // call returns.
            var commandText = $"DELETE [{filter.FolderOrTable}] WHERE Id={filter.NumericId};";
            SqlHelper.ExecuteNonQuery(commandText, _dbConnectionString);
        }

        private string NormalizeTableName(string tableName)
        {
            return tableName.Replace(" ", "");
        }

        public void DownloadFiles(Download download)
        {
            foreach (var fileName in download.FileNames)
            {
                // filter is the same object as download, so each iteration overwrites
                // download.FileName and leaves download.DocumentId at 0 for the rest of the call.
                var filter = download;
                filter.FileName = fileName;
                filter.DocumentId = 0;  //  No se requiere descargar varios documentos del mismo campo y sección

                DownloadFile(download, filter);
            }
        }

        private void DownloadFile(Download download, Filter filter)
        {
            var document = GetDocument(filter);
            // Rows without data are skipped, so no empty file is written.
            if (document.FileData != null)
            {
                File.WriteAllBytes(Path.Combine(download.OutFolderPath, filter.FileName), document.FileData.ToByteArray());
            }
        }
        
        public bool FileExists(Filter filter)
        {
            // Reads the size recorded in the log table rather than the file table. A missing row
            // and a size of 0 both count as absent.
            var fileSizeScript = $"SELECT FileSize FROM [{filter.LogTableName}] WHERE BookId = {filter.BookId} " +
                                 "AND Section = @BookSection " +
                                 $"AND NumericId = {filter.NumericId}";

            var data = SqlHelper.ExecuteScalar(GetFileSizeCommand(fileSizeScript, filter), _dbConnectionString);
            var length = data != null? Convert.ToInt32(data) : 0;
            return length > 0;
        }

        public float GetFileSize(Filter filter)
        {
            var fileSizeScript = $"SELECT FileSize FROM [{filter.LogTableName}] WHERE BookId = {filter.BookId} " +
                                 "AND Section = @BookSection " +
                                 $"AND NumericId = {filter.NumericId}";
            var fileSize = SqlHelper.ExecuteScalar(GetFileSizeCommand(fileSizeScript, filter), _dbConnectionString);
            var size = 0F;
            // A null or unparsable value leaves size at 0, so a filter with no log row reports 0.
            float.TryParse(fileSize?.ToString(), out size);
            return size;
        }

        private SqlCommand GetFileSizeCommand(string fileSizeScript, Filter filter)
        {
            var sqlCommand = new SqlCommand
            {
                CommandType = CommandType.Text,
                CommandText = fileSizeScript
            };
            // A null section is sent as an empty string.
            sqlCommand.Parameters.Add(new SqlParameter("@BookSection", SqlDbType.NVarChar) { Value = filter.BookSection ?? string.Empty });
            return sqlCommand;
        }
    }
}
