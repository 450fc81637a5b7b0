// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_BookInfo: a book (table) of the catalog.
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    public class CLS_BookInfo
    {
        public enum eStatus { Activo, Inactivo }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string HeaderTableName { get; set; }
        public string DetailTableName { get; set; }
        public bool IsForModule { get; set; }
        /// <summary>The book's template; in this stand-in the template of a book is identified by the book's id.</summary>
        public int TemplateId { get; set; }
        public eStatus Status { get; set; } = eStatus.Activo;
    }
}
