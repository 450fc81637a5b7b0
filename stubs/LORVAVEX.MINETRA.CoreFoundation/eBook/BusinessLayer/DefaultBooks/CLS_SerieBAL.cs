// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_SerieBAL: the book eSerie (Series).
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks
{
    public class CLS_SerieBAL
    {
        public const string BookName = "eSerie";

        public CLS_BookStructure GetSeriesBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName, "Series", "TEXTO:SERIE:25", "TEXTO:DESCRIPCION:200", "TEXTO:SUCURSAL:20");
    }
}
