// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_EmailTemplateInfo: an e-mail template (dbEMAILTEMPLATES).
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    public class CLS_EmailTemplateInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string EmailSender { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool SendViaConsoftWebService { get; set; }
    }
}
