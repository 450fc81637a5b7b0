// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_SucursalBAL: the book eSucursal (Sucursales).
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks
{
    public class CLS_SucursalBAL
    {
        public const string BookName = "eSucursal";

        public CLS_BookStructure GetSucursalesBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName, "Sucursales", "TEXTO:CLAVE:20", "TEXTO:NOMBRE:200", "TEXTO:CODIGOPOSTAL:10");
    }
}
