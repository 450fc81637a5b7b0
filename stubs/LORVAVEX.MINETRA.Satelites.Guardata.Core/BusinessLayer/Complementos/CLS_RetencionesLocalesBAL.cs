// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Complementos.CLS_RetencionesLocalesBAL:
// the book of the withheld local taxes (implocal:RetencionesLocales).
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Complementos
{
    public class CLS_RetencionesLocalesBAL
    {
        public virtual string NameBook() => "RetencionesLocales";

        public virtual CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, NameBook(), "Retenciones locales", "NUMERO:IdOperacion:10", "TEXTO:UUID:36", "TEXTO:ImpLocRetenido:100",
                            "NUMERO:TasadeRetencion:18", "NUMERO:Importe:18");
    }
}
