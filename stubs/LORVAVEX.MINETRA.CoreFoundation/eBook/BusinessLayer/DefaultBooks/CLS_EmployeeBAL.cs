// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_EmployeeBAL: the book eEmployee (Trabajadores).
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks
{
    public class CLS_EmployeeBAL
    {
        public const string BookName = "eEmployee";

        public CLS_BookStructure GetEmployeeBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName, "Trabajadores", "TEXTO:RFC:13", "TEXTO:CURP:18", "TEXTO:NOMBRE:300", "TEXTO:NUMEMPLEADO:20", "TEXTO:NSS:15", "FECHA:FECHAINICIORELLABORAL:10");

        /// <summary>Subset "eSubconjuntoEmployee" over the book.</summary>
        public CLS_SubsetInfo GetOrCreateDefaultSubset()
        {
            CLS_SubSet bal = new CLS_SubSet();
            CLS_SubsetInfo info = bal.GetSubSetConfiguration("eSubconjuntoEmployee");
            if (info != null) return info;
            info = new CLS_SubsetInfo { Code = "eSubconjuntoEmployee", Title = "Trabajadores", SourceId = new CLS_Book().GetBookId(BookName), SourceType = CLS_SubsetInfo.eSubSetSourceType.BOOK, AllowEdit = true, AllowNew = true, DisplayExcelButton = true };
            bal.Save(info);
            return info;
        }
    }
}
