// Part of the stand-in for the sister product LORVAVEX.MINETRA.Satelites.Guardata.Core: get-or-create of a help
// (look-up list) of the platform's report engine over a table or view.
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core
{
    internal static class Helps
    {
        internal static int GetOrCreate(string description, string code, string table, string header1, string field1, string header2, string field2)
        {
            CLS_HELP help = new CLS_HELP();
            int id = help.GetHelpId(description);
            return id > 0 ? id : help.Save(new CLS_TabEstInfo { Description = description, Code = code, TableName = table, Header1 = header1, Field1 = field1, Header2 = header2, Field2 = field2 });
        }

        /// <summary>Help over the header table of a book, e.g. "AYUDA-gOrigen".</summary>
        internal static int GetOrCreateForBook(string bookName, string header1, string field1, string header2, string field2)
        {
            var book = new CLS_Book().GetBook(bookName);
            return book == null ? 0 : GetOrCreate("AYUDA-" + bookName, "AF4-" + book.Id, book.HeaderTableName, header1, field1, header2, field2);
        }
    }
}
