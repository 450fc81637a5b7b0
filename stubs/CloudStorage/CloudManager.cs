// Stand-in for CloudStorage.CloudManager of the maker's Azure blob wrapper, over Azure.Storage.Blobs:
// the calls part 003 makes (save, get, exists, delete one blob).
using System.IO;
using Azure.Storage.Blobs;
using CloudStorage.Entities;

namespace CloudStorage
{
    public class CloudManager
    {
        public void SaveFile(SaveFileParams parameters)
        {
            GetBlob(parameters.ConnectionString, parameters.ContainerName, parameters.FileName).Upload(parameters.FileData, true);
        }

        public Stream GetFile(GetFileParams parameters)
        {
            var data = new MemoryStream();
            GetBlob(parameters.ConnectionString, parameters.ContainerName, parameters.FileName).DownloadTo(data);
            return data;
        }

        public byte[] GetFile(string connectionString, string containerName, string fileName)
        {
            return GetBlob(connectionString, containerName, fileName).DownloadContent().Value.Content.ToArray();
        }

        public bool FileExists(string connectionString, string containerName, string fileName)
        {
            return GetBlob(connectionString, containerName, fileName).Exists().Value;
        }

        public void DeleteFile(string connectionString, string containerName, string fileName)
        {
            GetBlob(connectionString, containerName, fileName).DeleteIfExists();
        }

        BlobClient GetBlob(string connectionString, string containerName, string fileName)
        {
            return new BlobContainerClient(connectionString, containerName).GetBlobClient(fileName);
        }
    }
}
