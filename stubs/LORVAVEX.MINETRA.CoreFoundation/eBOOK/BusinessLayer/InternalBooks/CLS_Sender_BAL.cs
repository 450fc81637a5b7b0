// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_Sender_BAL: the
// notification senders (table dbSENDERS of the system database).
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks
{
    public class CLS_Sender_BAL
    {
        public bool SenderExists(string code) => Db.Int(Db.System, "SELECT COUNT(*) FROM dbSENDERS WHERE CODE = @CODE", "@CODE", code) > 0;

        public int Save(CLS_Sender_Info info)
            => info.Id = Db.Save(Db.System, "dbSENDERS", info.Id, "CODE", info.Code, "EMAIL", info.Email, "DESCRIPTION", info.Description);
    }
}
