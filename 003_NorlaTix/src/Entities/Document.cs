/*
 * Carries a file's bytes and owner together with all the Filter fields that locate it, so one
 * object is both saved and used to find the previous version. FileSize and FileExtension are
 * derived from the stream or the name, and Copy produces a locator for the same file.
 */
using System.IO;

namespace NorlaTix.Entities
{
    public class Document : Filter
    {
        public string UserName { get; set; }
        public Stream FileData { get; set; }
        public bool KeepFileName { get; set; }
        /// <summary>
        /// Uses Stream.Length of the current data and gives 0 when there is none; a non-seekable
        /// stream throws here.
        /// </summary>
        internal float FileSize { get { return FileData?.Length ?? 0; } }
        internal string FileExtension {
            get {
                // A FileStream's path wins over FileName, e.g. data opened from "a.png" with
                // FileName "b.jpg" gives ".png".
                if (FileData != null && FileData is FileStream tempStream)
                {
                    return Path.GetExtension(tempStream.Name);
                }

                if (!string.IsNullOrEmpty(FileName))
                {
                    return Path.GetExtension(FileName);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// The copy shares the same FileData stream, and ReplaceFile and UseOriginalFileName stay
        /// at their defaults.
        /// </summary>
        internal Document Copy()
        {
            return new Document
            {
                BookId = BookId,
                BookSection = BookSection,
                DocumentId = DocumentId,
                FieldName = FieldName,
                FileData = FileData,
                FileName = FileName,
                UserName = UserName,
                LogTableName = LogTableName,
                FolderOrTable = FolderOrTable,
                NumericId = NumericId,
                StringId = StringId,
                ProjectId = ProjectId,
                Container = Container,
                KeepFileName = KeepFileName
            };
        }
        
    }
}
