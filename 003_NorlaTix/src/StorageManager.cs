/*
 * Front end for document storage. For each call it picks a DocumentConnection, either by a
 * per-call configuration lookup or from one default fixed at construction. It then builds the
 * matching storage (legacy tables, database table or blob) and completes the filter with values
 * recorded in the log before delegating. Saving can first delete the document's previous file and
 * log entry, then stores the new file and registers it in the log, which later lookups read
 * NumericId, StringId and file name from. A transaction passed in is shared by the configuration,
 * log and legacy storage queries.
 */
using System;
using System.Data.SqlClient;

using NorlaTix.Common;
using NorlaTix.Entities;
using NorlaTix.Interfaces;

namespace NorlaTix
{
    public class StorageManager : IStorage
    {
        readonly string _connectionString;
        readonly SqlTransaction _transaction;
        readonly ConfigHelper _configurationManager;
        readonly LogHelper _log;
        /// <summary>
        /// Set only by VerifyDefaultConfiguration. While UseDefaultConfiguration is true, it
        /// replaces the per-call lookup in every public method.
        /// </summary>
        private DocumentConnection _DefaultConfiguration;
        private bool UseDefaultConfiguration = false;

        public StorageManager(string connectionString)
        {
            _connectionString = connectionString;
            _configurationManager = new ConfigHelper(connectionString);
            _log = new LogHelper(connectionString);
        }

        public StorageManager(SqlTransaction transaction)
        {
            _transaction = transaction;
            // The connection string is taken from the transaction's connection, so the transaction
            // must still have one when the manager is built.
            _connectionString = transaction.Connection.ConnectionString;
            _configurationManager = new ConfigHelper(_transaction);
            _log = new LogHelper(_transaction);
        }
        public StorageManager(string connectionString, FilterConnection filterConnection)
        {
            _connectionString = connectionString;
            _configurationManager = new ConfigHelper(connectionString);
            _log = new LogHelper(connectionString);
            VerifyDefaultConfiguration(filterConnection);
        }

        public StorageManager(SqlTransaction transaction, FilterConnection filterConnection)
        {
            _transaction = transaction;
            _connectionString = transaction.Connection.ConnectionString;
            _configurationManager = new ConfigHelper(_transaction);
            _log = new LogHelper(_transaction);
            VerifyDefaultConfiguration(filterConnection);
        }

        void VerifyDefaultConfiguration(FilterConnection filterConnection)
        {
            // All three values must be present. Otherwise the manager stays in per-call lookup
            // mode, and no error is raised.
            if(filterConnection.BookId > 0 && !string.IsNullOrWhiteSpace(filterConnection.FieldName) && !string.IsNullOrWhiteSpace(filterConnection.UserName))
            {
                _DefaultConfiguration = _configurationManager.GetOrDefaultConfiguration(filterConnection);
                UseDefaultConfiguration = true;
            }

        }

        public Document GetDocument(Filter filter)
        {
            var config = UseDefaultConfiguration? _DefaultConfiguration : _configurationManager.GetConnectionByFilter(filter);    
            filter = FillInternalFilterData(filter, config);

            var storage = GetStorage(config.Type, config.ConnectionString);
            var document = storage.GetDocument(filter);
            // Rewinds the stream so the caller reads from the start, whatever position the storage
            // left it at.
            if (document?.FileData != null)
            {
                document.FileData.Position = 0;
            }

            // Null documents are skipped. Otherwise the owner comes from the log when the document
            // has none.
            if (IsUserNameNotAssigned(document))
            {
                document.UserName = _log.GetDocumentOwnerByFilter(filter);
            }
            return document;

        }

        public bool FileExists(Filter filter)
        {
            var config = UseDefaultConfiguration? _DefaultConfiguration : _configurationManager.GetConnectionByFilter(filter);    
            filter = FillInternalFilterData(filter, config);
            var storage = GetStorage(config.Type, config.ConnectionString);
            return storage.FileExists(filter);
        }

        /// <summary>
        /// Modifies and returns the caller's own filter, filling only empty or zero fields. Folder
        /// and log table come from the configuration first; then file name, folder, NumericId and
        /// StringId come from the saved log entry. The log can switch UseOriginalFileName on but
        /// never off.
        /// </summary>
        Filter FillInternalFilterData(Filter filter, DocumentConnection config)
        {
            if (string.IsNullOrEmpty(filter.FolderOrTable))
            {
                filter.FolderOrTable = config.Container;
            }

            if (string.IsNullOrEmpty(filter.LogTableName))
            {
                filter.LogTableName = config.LogTableName;
            }

            // Runs after the configuration defaults are applied, so the log is queried with them.
            var internalfilter = _log.GetSavedFilter(filter);

            if (string.IsNullOrEmpty(filter.FileName))
            {
                filter.FileName = internalfilter.FileName;
            }
            if (string.IsNullOrEmpty(filter.FolderOrTable))
            {
                filter.FolderOrTable = internalfilter.FolderOrTable;
            }
            // Example: a caller passing NumericId 0 gets the Id logged when the document was
            // saved, while a non-zero value is kept as given.
            if (filter.NumericId == 0)
            {
                filter.NumericId = internalfilter.NumericId;
            }
            if (string.IsNullOrEmpty(filter.StringId))
            {
                filter.StringId = internalfilter.StringId;
            }
            if (internalfilter.UseOriginalFileName)
            {
                filter.UseOriginalFileName = true;
            }
            return filter;
        }

        bool IsUserNameNotAssigned(Document document)
        {
            return document != null && string.IsNullOrEmpty(document.UserName);
        }

        public void SaveDocument(Document document)
        {
            // Saving uses a lookup that falls back to a default configuration, whereas reads and
            // deletes use GetConnectionByFilter.
            var config = UseDefaultConfiguration? _DefaultConfiguration : _configurationManager.GetOrDefaultConfigurationByDocument(document);

            if (string.IsNullOrEmpty(document.FolderOrTable))
            {
                document.FolderOrTable = config.Container;
            }

            // Always overwritten from the configuration, even when the caller set it.
            document.LogTableName = config.LogTableName;
            // ReplaceFile is true unless the caller clears it, so by default the previous file for
            // this document is removed before the new one is stored.
            if(document.ReplaceFile)
            {
                DeleteIfExists(document);
            }
            var storage = GetStorage(config.Type, config.ConnectionString);
            storage.SaveDocument(document);
            // Runs after the save, so the log receives the NumericId or StringId that the storage
            // just assigned.
            _log.Register(document, config);
        }

        void DeleteIfExists(Document document)
        {
            // With DocumentId 0, nothing is looked up or deleted.
            if (document.DocumentId == 0)
            {
                return;
            }

            var filter = document.Copy();
            // Clearing these makes DeleteDocumentData refill them from the configuration and the
            // log, so the old file is located by its recorded name rather than by the new one.
            filter.FileName = string.Empty;
            filter.FolderOrTable = string.Empty;
            if (string.IsNullOrEmpty(filter.LogTableName))
            {
                filter.LogTableName = GetLogTableName(filter);
            }
            // Copy does not carry UseOriginalFileName, so it is set here. KeepFileName also
            // counts, because it makes AzureBlobStorage name the blob after the file.
            if (document.UseOriginalFileName || document.KeepFileName)
            {
                filter.UseOriginalFileName = true;
            }

            // The stored data and the log entry are removed only when the log has an entry. The
            // entry is removed with Delete, not with the DeleteLogic that DeleteDocument uses.
            if(_log.Exists(filter))
            {
                DeleteDocumentData(filter);
                _log.Delete(filter);
            }

        }

        public float GetFileSize(Filter filter)
        {
            var config = UseDefaultConfiguration? _DefaultConfiguration : _configurationManager.GetConnectionByFilter(filter);    
            filter = FillInternalFilterData(filter, config);

            var storage = GetStorage(config.Type, config.ConnectionString);
            // Falls back to the configuration helper when neither the caller nor the configuration
            // supplied a log table. Database storage reads sizes from that table.
            if (string.IsNullOrEmpty(filter.LogTableName))
            {
                filter.LogTableName = GetLogTableName(filter);
            }
            return storage.GetFileSize(filter);
        }

        public void DeleteDocument(Filter filter)
        {
            DeleteDocumentData(filter);
            // Runs after the storage delete and receives the filter already completed by
            // DeleteDocumentData, which altered this same object.
            _log.DeleteLogic(filter);
        }

        private void DeleteDocumentData(Filter filter)
        {
            var config = UseDefaultConfiguration? _DefaultConfiguration : _configurationManager.GetConnectionByFilter(filter);    
            filter = FillInternalFilterData(filter, config);

            var storage = GetStorage(config.Type, config.ConnectionString);
            storage.DeleteDocument(filter);
        }

        IStorage GetStorage(DocumentConnection.ConnectionType connectionType, string storageConnectionString)
        {
            switch (connectionType)
            {
                case DocumentConnection.ConnectionType.LEGACY:
                    // Legacy storage uses this manager's own connection or transaction and ignores
                    // the configuration's connection string. The other kinds use that string.
                    if (_transaction == null)
                    {
                        return new LegacyStorage(_connectionString);
                    }
                    return new LegacyStorage(_transaction);
                case DocumentConnection.ConnectionType.DATABASE:
                    return new DatabaseStorage(storageConnectionString);
                case DocumentConnection.ConnectionType.AZUREBLOB:
                    return new AzureBlobStorage(storageConnectionString);
            }
            // Any other connection type value throws.
            throw new Exception("Tipo de almacenamiento no implementado");
        }

        public void DownloadFiles(Download filter)
        {
            // The configuration is resolved once from the request and used for every file.
            var config = UseDefaultConfiguration? _DefaultConfiguration : _configurationManager.GetConnectionByFilter(filter);    
            var storage = GetStorage(config.Type, config.ConnectionString);
            foreach (var fileName in filter.FileNames)
            {
                // Cada archivo tiene su propio registro (NumericId, StringId) en la bitácora
                var download = new Download { BookId = filter.BookId, BookSection = filter.BookSection, FieldName = filter.FieldName, DocumentId = filter.DocumentId,
                    ProjectId = filter.ProjectId, Container = filter.Container, FolderOrTable = filter.FolderOrTable, LogTableName = filter.LogTableName,
                    UseOriginalFileName = filter.UseOriginalFileName, OutFolderPath = filter.OutFolderPath, FileName = fileName, FileNames = new[] { fileName } };
                // Each file gets a fresh Download because FillInternalFilterData only fills empty
                // fields. Reusing one object would carry the first file's ids into the next, and
                // the single-element FileNames makes the storage loop run once.
                storage.DownloadFiles((Download)FillInternalFilterData(download, config));
            }
        }

        string GetLogTableName(Filter filter)
        {
            return _configurationManager.GetLogTableName(filter);
        }
    }
}
