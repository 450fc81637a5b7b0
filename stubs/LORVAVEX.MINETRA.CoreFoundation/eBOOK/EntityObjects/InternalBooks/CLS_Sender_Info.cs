// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_Sender_Info: a
// notification sender (table dbSENDERS).
namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks
{
    public class CLS_Sender_Info
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Email { get; set; }
        public string Description { get; set; }
    }
}
