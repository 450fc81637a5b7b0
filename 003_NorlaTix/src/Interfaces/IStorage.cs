/*
 * A contract for a document store whose calls, except saving and bulk download, take a Filter. It
 * covers reading, saving, deleting, existence and size checks.
 */
using NorlaTix.Entities;

namespace NorlaTix.Interfaces
{
    interface IStorage
    {
        Document GetDocument(Filter filter);
        void SaveDocument(Document document);
        void DeleteDocument(Filter filter);
        void DownloadFiles(Download download);
        bool FileExists(Filter filter);
        float GetFileSize(Filter filter);
    }
}
