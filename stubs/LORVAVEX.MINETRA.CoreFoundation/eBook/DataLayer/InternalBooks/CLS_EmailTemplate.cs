// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer.InternalBooks.CLS_EmailTemplate: reads a
// mail template (table dbEMAILTEMPLATES of the system database).
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer.InternalBooks
{
    public class CLS_EmailTemplate
    {
        /// <summary>The template with the given name, or null.</summary>
        public CLS_EmailTemplateInfo GetEmailTemplate(string name)
        {
            DataTable t = Db.Table(Db.System, "SELECT TOP 1 * FROM dbEMAILTEMPLATES WHERE NAME = @NAME", "@NAME", name);
            if (t.Rows.Count == 0) return null;
            DataRow r = t.Rows[0];
            return new CLS_EmailTemplateInfo { Id = Db.Num(r, "ID"), Name = name, DisplayName = Db.Str(r, "DISPLAYNAME"), EmailSender = Db.Str(r, "EMAILSENDER"), Subject = Db.Str(r, "SUBJECT"), Body = Db.Str(r, "BODY") };
        }
    }
}
