// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Complementos.CLS_ImpuestosLocalesBAL:
// the book of the CFDI local-taxes complement (implocal:ImpuestosLocales totals).
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Complementos
{
    public class CLS_ImpuestosLocalesBAL
    {
        public virtual string NameBook() => "ImpuestosLocales";

        public virtual CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, NameBook(), "Complemento de impuestos locales", "NUMERO:IdOperacion:10", "TEXTO:UUID:36", "TEXTO:Version:10",
                            "NUMERO:TotaldeRetenciones:18", "NUMERO:TotaldeTraslados:18");
    }
}
