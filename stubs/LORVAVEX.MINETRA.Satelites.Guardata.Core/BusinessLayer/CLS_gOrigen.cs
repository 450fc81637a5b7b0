// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gOrigen: the book of
// receipt origins (Clientes, Proveedores, Nomina) and its help.
namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_gOrigen
    {
        public const string BookName = "gOrigen";

        public LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName, "Orígenes de los comprobantes", "TEXTO:Nombre:50", "TEXTO:Descripcion:200");

        public void FillDefaulDataBase()
            => Books.AddRows(BookName, new[] { "Nombre", "Descripcion" }, new object[] { "Clientes", "Comprobantes emitidos" }, new object[] { "Proveedores", "Comprobantes recibidos" },
                             new object[] { "Nomina", "Recibos de nómina" });

        /// <summary>Help "AYUDA-gOrigen" (Nombre, Descripcion); 0 while the book does not exist.</summary>
        public int GetOrCreateHelp() => Helps.GetOrCreateForBook(BookName, "ORIGEN", "Nombre", "DESCRIPCION", "Descripcion");
    }
}
