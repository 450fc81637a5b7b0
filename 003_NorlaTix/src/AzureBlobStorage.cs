/*
 * Stores, reads, checks and deletes files as blobs through CloudManager, one blob per document.
 * Every operation derives the same two keys from the filter. The container is Container, or else
 * the project number padded to three digits. The blob name is the normalized folder plus either
 * the original file name or StringId with the file's extension. SaveDocument generates that
 * StringId, so the caller must keep it for later reads and deletes to rebuild the same name;
 * StorageManager records it in the log.
 */
using System.IO;

using CloudStorage;
using CloudStorage.Entities;

using NorlaTix.Entities;
using NorlaTix.Interfaces;

namespace NorlaTix
{
    class AzureBlobStorage : IStorage
    {
        /// <summary>
        /// Passed unchanged to every CloudManager and ContainerManager call; the instance keeps no
        /// open connection of its own.
        /// </summary>
        private readonly string _azureConnectionString;
        private readonly CloudManager _cloud;

        public AzureBlobStorage(string azureConnectionString)
        {
            _azureConnectionString = azureConnectionString;
            _cloud = new CloudManager();
        }

        public void DeleteDocument(Filter filter)
        {
            // Example: ProjectId 7 with no Container gives container "007", while ProjectId 1234
            // gives "1234", since the "000" format only pads. Folder " Invoice Docs ", FileName
            // "scan.pdf" and StringId "abc" give blob "invoice-docs/abc.pdf".
            var container = string.IsNullOrEmpty(filter.Container)? filter.ProjectId.ToString("000") : filter.Container.ToString();
            var fileName = NormalizeFolderName(filter.FolderOrTable) + "/" + (filter.UseOriginalFileName?  filter.FileName : filter.StringId + GetExtension(filter.FileName));

            _cloud.DeleteFile(_azureConnectionString, container, fileName);
        }

        public Document GetDocument(Filter filter)
        {
            var container = string.IsNullOrEmpty(filter.Container) ? filter.ProjectId.ToString("000") : filter.Container.ToString();
            var fileName =  NormalizeFolderName(filter.FolderOrTable) + "/" + (filter.UseOriginalFileName? filter.FileName :  filter.StringId + GetExtension(filter.FileName));

            var data = _cloud.GetFile(new GetFileParams
            {
                ConnectionString = _azureConnectionString, 
                ContainerName = container, 
                FileName = fileName
            });

            return new Document
            {
                BookId = filter.BookId,
                FieldName = filter.FieldName,
                DocumentId = filter.DocumentId,
                FileName = filter.FileName,
                BookSection = filter.BookSection,
                FolderOrTable = filter.FolderOrTable,
                LogTableName = filter.LogTableName,
                Container = filter.Container,
                FileData = data
            };
        }
        
        public void SaveDocument(Document document)
        {
            var container = string.IsNullOrEmpty(document.Container) ? document.ProjectId.ToString("000") : document.Container.ToString();
            // Runs before the upload on every save, so the first document saved for a project gets
            // its container created.
            CreateContainerIfNotExists(container);

            // A new GUID is assigned on every save, even when the blob keeps its original name. It
            // is written back into the caller's document so it can be recorded afterwards.
            document.StringId = System.Guid.NewGuid().ToString();
            // KeepFileName is honored only here. Reads and deletes look at UseOriginalFileName
            // alone, so a kept name must also be reflected in that flag for the blob to be found
            // again.
            var fileName = NormalizeFolderName(document.FolderOrTable) + "/" + (document.KeepFileName || document.UseOriginalFileName? document.FileName : document.StringId + GetExtension(document.FileName));

            _cloud.SaveFile(new SaveFileParams
            {
                ConnectionString = _azureConnectionString, 
                ContainerName = container, 
                FileName = fileName, 
                FileData = document.FileData
            });
        }

        /// <summary>
        /// Trims, turns each space into a hyphen and lower-cases, e.g. " My Folder" becomes
        /// "my-folder". A null name throws.
        /// </summary>
        string NormalizeFolderName(string folderName)
        {
            return folderName.Trim().Replace(" ", "-").ToLower();
        }

        private void CreateContainerIfNotExists(string containerName)
        {
            var containerManager = new ContainerManager();
            containerManager.CreateContainer(_azureConnectionString, containerName);
        }
        string GetExtension(string fileName)
        {
            // Returns the extension with its dot and original case, e.g. ".PDF", or an empty
            // string when the name has none.
            return Path.GetExtension(fileName);
        }        

        public void DownloadFiles(Download download)
        {
            var container = string.IsNullOrEmpty(download.Container) ? download.ProjectId.ToString("000") : download.Container.ToString();
            foreach (var fileName in download.FileNames)
            {
                // StringId is the same for every name in the list, so without UseOriginalFileName
                // each iteration reads the same blob. StorageManager therefore calls this with one
                // name at a time.
                var blobName = NormalizeFolderName(download.FolderOrTable) + "/" + (download.UseOriginalFileName? fileName : download.StringId + GetExtension(fileName));
                // The local file is named after the listed name, not the blob name, and an
                // existing file at that path is overwritten.
                File.WriteAllBytes(Path.Combine(download.OutFolderPath, fileName), _cloud.GetFile(_azureConnectionString, container, blobName));
            }
        }

        public bool FileExists(Filter filter)
        {
            var container = string.IsNullOrEmpty(filter.Container) ? filter.ProjectId.ToString("000") : filter.Container.ToString();
            var fileName = NormalizeFolderName(filter.FolderOrTable) + "/" + (filter.UseOriginalFileName? filter.FileName : filter.StringId + GetExtension(filter.FileName));

            return _cloud.FileExists(_azureConnectionString, container, fileName);
        }

        public float GetFileSize(Filter filter)
        {
            var container = string.IsNullOrEmpty(filter.Container) ? filter.ProjectId.ToString("000") : filter.Container.ToString();
            var fileName = NormalizeFolderName(filter.FolderOrTable) + "/" + (filter.UseOriginalFileName? filter.FileName : filter.StringId + GetExtension(filter.FileName));

            var data =  _cloud.GetFile(_azureConnectionString,container, fileName); 
            // A missing blob yields null data, which is reported as size 0.
            return data?.Length ?? 0;
        }
    }
}
