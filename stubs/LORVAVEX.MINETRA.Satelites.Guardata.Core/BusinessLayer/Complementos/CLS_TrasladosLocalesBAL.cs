// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Complementos.CLS_TrasladosLocalesBAL:
// the book of the transferred local taxes (implocal:TrasladosLocales).
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Complementos
{
    public class CLS_TrasladosLocalesBAL
    {
        public virtual string NameBook() => "TrasladosLocales";

        public virtual CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, NameBook(), "Traslados locales", "NUMERO:IdOperacion:10", "TEXTO:UUID:36", "TEXTO:ImpLocTrasladado:100",
                            "NUMERO:TasadeTraslado:18", "NUMERO:Importe:18");
    }
}
