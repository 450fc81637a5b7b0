// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_FileAttachInfo: a file attached
// to a row of a platform table (ProgramSec = table, IdSec = row id), e.g. a report's print template.
using System;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    public class CLS_FileAttachInfo
    {
        public int Id { get; set; }
        public string ProgramSec { get; set; }
        public int IdSec { get; set; }
        public string FileName { get; set; }
        public DateTime AttachDate { get; set; }
        public byte[] FileData { get; set; }
    }
}
