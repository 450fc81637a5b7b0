// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_ProductTrabajadorBAL: the book eProductTrabajador (Percepciones y deducciones por trabajador).
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks
{
    public class CLS_ProductTrabajadorBAL
    {
        public const string BookName = "eProductTrabajador";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName, "Percepciones y deducciones por trabajador", "TEXTO:RFC:13", "TEXTO:CLAVE:50", "TEXTO:CONCEPTO:200", "TEXTO:TIPO:20");
    }
}
