// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_FileAttach: attachments in
// the platform table dbFILEATTACH.
using System;
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_FileAttach
    {
        public string ConnectionString { get; set; } = Db.System;

        /// <summary>The attachment of the row; null when there is none, or a new unsaved one when nuevo is set.</summary>
        public CLS_FileAttachInfo GetFileAttach(string programSec, int idSec, bool nuevo)
        {
            DataTable t = Db.Table(ConnectionString, "SELECT TOP 1 * FROM dbFILEATTACH WHERE PROGRAMSEC = @SEC AND IDSEC = @ID", "@SEC", programSec, "@ID", idSec);
            if (t.Rows.Count == 0) return nuevo ? new CLS_FileAttachInfo { ProgramSec = programSec, IdSec = idSec } : null;
            DataRow r = t.Rows[0];
            return new CLS_FileAttachInfo
            {
                Id = Db.Num(r, "ID"), ProgramSec = Db.Str(r, "PROGRAMSEC"), IdSec = Db.Num(r, "IDSEC"), FileName = Db.Str(r, "FILENAME"),
                AttachDate = r["ATTACHDATE"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(r["ATTACHDATE"]), FileData = r["FILEDATA"] as byte[]
            };
        }

        public int Save(CLS_FileAttachInfo info)
            => info.Id = Db.Save(ConnectionString, "dbFILEATTACH", info.Id, "PROGRAMSEC", info.ProgramSec, "IDSEC", info.IdSec, "FILENAME", info.FileName,
                                 "ATTACHDATE", info.AttachDate, "FILEDATA", info.FileData ?? new byte[0]);
    }
}
