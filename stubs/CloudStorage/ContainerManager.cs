// Stand-in for CloudStorage.ContainerManager of the maker's Azure blob wrapper, over Azure.Storage.Blobs.
using Azure.Storage.Blobs;

namespace CloudStorage
{
    public class ContainerManager
    {
        /// <summary>Crea el contenedor si no existe.</summary>
        public void CreateContainer(string connectionString, string containerName)
        {
            new BlobContainerClient(connectionString, containerName).CreateIfNotExists();
        }
    }
}
