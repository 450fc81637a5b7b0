// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_EmailTemplate: e-mail templates in dbEMAILTEMPLATES.
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks
{
    public class CLS_EmailTemplate
    {
        /// <summary>Null when no template has that name.</summary>
        public CLS_EmailTemplateInfo GetEmailTemplate(string name)
        {
            DataTable t = Db.Table(Db.System, "SELECT TOP 1 * FROM dbEMAILTEMPLATES WHERE NAME = @NAME", "@NAME", name);
            if (t.Rows.Count == 0) return null;
            DataRow r = t.Rows[0];
            return new CLS_EmailTemplateInfo { Id = Db.Num(r, "ID"), Name = name, DisplayName = Db.Str(r, "DISPLAYNAME"), EmailSender = Db.Str(r, "EMAILSENDER"), Subject = Db.Str(r, "SUBJECT"), Body = Db.Str(r, "BODY") };
        }

        public int Save(CLS_EmailTemplateInfo info)
            => info.Id = Db.Save(Db.System, "dbEMAILTEMPLATES", info.Id, "NAME", info.Name, "DISPLAYNAME", info.DisplayName, "EMAILSENDER", info.EmailSender, "SUBJECT", info.Subject, "BODY", info.Body);
    }
}
