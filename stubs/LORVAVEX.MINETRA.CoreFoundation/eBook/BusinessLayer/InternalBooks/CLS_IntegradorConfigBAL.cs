// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks.CLS_IntegradorConfigBAL: integrators in dbINTEGRADORES.
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks
{
    public class CLS_IntegradorConfigBAL
    {
        /// <summary>Null when no integrator has that code.</summary>
        public CLS_IntegradorConfigInfo GetEntityObject(string code)
        {
            DataTable t = Db.Table(Db.System, "SELECT TOP 1 * FROM dbINTEGRADORES WHERE CODE = @CODE", "@CODE", code);
            return t.Rows.Count == 0 ? null : new CLS_IntegradorConfigInfo { Id = Db.Num(t.Rows[0], "ID"), Code = code, Title = Db.Str(t.Rows[0], "TITLE"), BookName = Db.Str(t.Rows[0], "BOOKNAME") };
        }

        public int Save(CLS_IntegradorConfigInfo info) => info.Id = Db.Save(Db.System, "dbINTEGRADORES", info.Id, "CODE", info.Code, "TITLE", info.Title, "BOOKNAME", info.BookName);

        /// <summary>Get-or-create of the integrator with that code over the book.</summary>
        public CLS_IntegradorConfigInfo GetOrCreate(string code, string title, string bookName)
        {
            CLS_IntegradorConfigInfo info = GetEntityObject(code) ?? new CLS_IntegradorConfigInfo { Code = code, Title = title, BookName = bookName };
            if (info.Id == 0) Save(info);
            return info;
        }
    }
}
