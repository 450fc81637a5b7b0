// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_ProductSupplier: the book eProductSupplier (Productos por proveedor).
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks
{
    public class CLS_ProductSupplier
    {
        public const string BookName = "eProductSupplier";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName, "Productos por proveedor", "TEXTO:RFC:13", "TEXTO:CLAVE:50", "TEXTO:DESCRIPCION:1000", "TEXTO:CLAVEPRODSERV:20");
    }
}
