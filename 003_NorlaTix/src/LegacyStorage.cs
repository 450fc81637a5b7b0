/*
 * Reads and deletes documents in an older layout, where files sit either in the dbFilesUploaded
 * table or in a book table whose query comes from a resource template. Every query runs either on
 * the connection string or on the supplied transaction, whichever constructor was used. Lookups
 * try dbFilesUploaded first and fall back to the book table. A filter value that is empty or zero
 * drops its condition from the query. Saving is refused.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text;

using NorlaTix.Common;
using NorlaTix.Entities;
using NorlaTix.Interfaces;
using NorlaTix.Properties;

namespace NorlaTix
{
    class LegacyStorage : IStorage
    {
        private readonly string _connectionString;
        /// <summary>
        /// Only one of the two fields is set, depending on the constructor chosen. Every query
        /// checks _transaction for null to decide how to run.
        /// </summary>
        private readonly SqlTransaction _transaction;
        public LegacyStorage(string connectionString)
        {
            _connectionString = connectionString;
        }

        public LegacyStorage(SqlTransaction transaction)
        {
            _transaction = transaction;
        }

        public Document GetDocument(Filter filter)
        {

            var data = GetFileDataFromFilesUploaded(filter);

            // The fallback runs only when dbFilesUploaded returns nothing, so a row there always
            // takes precedence over the book table.
            if (data == null)
            {
                data = GetFileDataFromBook(filter);
            }

            if (data == null)
            {
                // Here a missing file gives null rather than a Document with null data, so callers
                // must check for null.
                return null;
            }

            // Only the identifying fields and the data are filled; StorageManager then adds
            // UserName from the log.
            return new Document
            {
                BookId = filter.BookId,
                DocumentId = filter.DocumentId,
                FieldName = filter.FieldName,
                FileName = filter.FileName,
                FileData = data
            };
        }

        private Stream GetFileDataFromFilesUploaded(Filter filter)
        {
            var script = GetFileDataFromFilesUploadScript(filter);
            var filesUploadedData = _transaction == null? SqlHelper.ExecuteScalar(script, _connectionString) :  SqlHelper.ExecuteScalar(script, _transaction);
            if (filesUploadedData == null)
            {
                return null;
            }
            return new MemoryStream((byte[])filesUploadedData);
        }

        private string GetFileDataFromFilesUploadScript(Filter filter)
        {
            // Each optional condition is appended only when set. For example, BookId 5, FieldName
            // "Photo" and DocumentId 0 match rows of book 5 for field Photo with any Enc_Det and
            // any file name.
            string statement = $"SELECT FileData FROM dbFilesUploaded WHERE Cve_Bloq = {filter.BookId}";
            if (!string.IsNullOrEmpty(filter.FieldName))
            {
                statement += " AND Campo = '" + EscapeSqlValue(filter.FieldName) + "'";
            }
            if (filter.DocumentId > 0)
            {
                statement += $" AND Enc_Det = {filter.DocumentId}";
            }
            if (!string.IsNullOrEmpty(filter.FileName))
            {
                statement += " AND [FileName] = '" + EscapeSqlValue(filter.FileName) + "'";
            }
                
            return statement;
        }

        /// <summary>
        /// Checks the recorded FileSize rather than reading the bytes. No row, or a size of 0,
        /// counts as not present.
        /// </summary>
        private bool ExistsFileInFilesUploadedTable(Filter filter)
        {
            string statement = $"SELECT FileSize FROM dbFilesUploaded WHERE Cve_Bloq = {filter.BookId}";
            if (!string.IsNullOrEmpty(filter.FieldName))
            {
                statement += " AND Campo = '" + EscapeSqlValue(filter.FieldName) + "'";
            }
            if (filter.DocumentId > 0)
            {
                statement += $" AND Enc_Det = {filter.DocumentId}";
            }
            if (!string.IsNullOrEmpty(filter.FileName))
            {
                statement += " AND [FileName] = '" + EscapeSqlValue(filter.FileName) + "'";
            }
            
            var data = _transaction == null? SqlHelper.ExecuteScalar(statement, _connectionString) : SqlHelper.ExecuteScalar(statement, _transaction);
            var length = data != null? Convert.ToInt32(data)  : 0;
            return length > 0;
        }

        private string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal, e.g. O'Neil
            // becomes O''Neil; null stays null.
            return value?.Replace("'", "''");
        }

        private Stream GetFileDataFromBook(Filter filter)
        {
            var script = GetFileDataScriptFromBook(filter);
            var bookData = _transaction == null? SqlHelper.ExecuteScalar(script, _connectionString) :  SqlHelper.ExecuteScalar(script, _transaction);
            return ConvertObjetToStream(bookData);
        }

        private string GetFileDataScriptFromBook(Filter filter)
        {
            // The template's placeholders receive the book id, field name and document id, in that
            // order.
            return string.Format(Resources.GetDocumentByBookTable, filter.BookId, filter.FieldName, filter.DocumentId);
        }

        private Stream ConvertObjetToStream(object data)
        {
            if (data == null)
            {
                return null;
            }

            // Binary values are wrapped as they are. Any other value is turned into text and UTF-8
            // encoded, so a text column yields the bytes of its characters.
            if (data is byte[] binalData)
            {
                return new MemoryStream(binalData);
            }
            return new MemoryStream(Encoding.UTF8.GetBytes(data.ToString()));
        }

        public void SaveDocument(Document document)
        {
            // Always throws, so a configuration of this type can only be read, checked and
            // deleted.
            throw new Exception("Don't save files with the legacy method");
        }

        public void DeleteDocument(Filter filter)
        {
            var commandText = GetDeleteScript(filter);
            if (_transaction == null)
            {
                SqlHelper.ExecuteNonQuery(commandText, _connectionString);
            }
            else
            {
                SqlHelper.ExecuteNonQuery(commandText, _transaction);
            }
        }

        private string GetDeleteScript(Filter filter)
        {
            // Section and field are always part of the condition; a null value concatenates as
            // empty, giving TipoSec='' rather than no condition. Document id and file name narrow
            // the delete only when given.
            string commandText = "DELETE dbFilesUploaded " + $"WHERE Cve_bloq={filter.BookId} "
                                    +"AND TipoSec='" + EscapeSqlValue(filter.BookSection)
                                    + "' AND Campo='" + EscapeSqlValue(filter.FieldName) + "'";
            if (filter.DocumentId > 0)
            {
                commandText += $" AND Enc_Det={filter.DocumentId}";
            }

            if (!string.IsNullOrEmpty(filter.FileName))
            {
                commandText += " AND FileName='" + EscapeSqlValue(filter.FileName) + "'";
            }
            return commandText;
        }

        public void DownloadFiles(Download download)
        {
            foreach (var fileName in download.FileNames)
            {
                // filter and download are one object, so the FileName and DocumentId changes
                // persist on download. A DocumentId of 0 drops the Enc_Det condition from the
                // lookup, so each file is found by book, field and name.
                var filter = download;
                filter.FileName = fileName;
                filter.DocumentId = 0;  //  No se requiere descargar varios documentos del mismo campo y sección

                DownloadFile(download, filter);
            }
        }

        private void DownloadFile(Download download, Filter filter)
        {
            var document = GetDocument(filter);
            // document may be null here, because GetDocument returns null when neither table has
            // the file.
            if(document?.FileData != null)
            {
                File.WriteAllBytes(Path.Combine(download.OutFolderPath, filter.FileName), document.FileData.ToByteArray());
            }
        }

        public bool FileExists(Filter filter)
        {
            // A non-zero size in dbFilesUploaded is enough. Otherwise the book table is queried
            // for the data itself.
            if (ExistsFileInFilesUploadedTable(filter))
            {
                return true;
            }
            var data  = GetFileDataFromBook(filter);
            return data != null;
        }

        public float GetFileSize(Filter filter)
        {
            // The size is the byte length of the data actually fetched, in the same table order as
            // GetDocument, and 0 when neither table has it.
            var data = GetFileDataFromFilesUploaded(filter);
            if (data == null)
            {
                 data = GetFileDataFromBook(filter);
            }

            return data?.Length ?? 0;
        }
    }
}
