// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gTipoComprobante: the book
// of CFDI receipt types (Ingreso, Egreso, Traslado, Nomina, Pago) and its help.
namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_gTipoComprobante
    {
        public const string BookName = "gTipoComprobante";

        public LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName, "Tipos de comprobante", "TEXTO:Nombre:50", "TEXTO:Descripcion:200");

        public void FillDefaulDataBase()
            => Books.AddRows(BookName, new[] { "Nombre", "Descripcion" }, new object[] { "Ingreso", "I" }, new object[] { "Egreso", "E" }, new object[] { "Traslado", "T" },
                             new object[] { "Nomina", "N" }, new object[] { "Pago", "P" });

        /// <summary>Help "AYUDA-gTipoComprobante" (Nombre, Descripcion); 0 while the book does not exist.</summary>
        public int GetOrCreateHelp() => Helps.GetOrCreateForBook(BookName, "TIPO", "Nombre", "DESCRIPCION", "Descripcion");
    }
}
