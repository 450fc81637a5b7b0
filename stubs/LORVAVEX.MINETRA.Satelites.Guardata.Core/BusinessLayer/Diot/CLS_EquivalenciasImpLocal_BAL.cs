// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Diot.CLS_EquivalenciasImpLocal_BAL: the book of local-tax equivalences for the DIOT (gEquivalenciasImpLocal).
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Diot
{
    public class CLS_EquivalenciasImpLocal_BAL
    {
        public const string BookName = "gEquivalenciasImpLocal";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "gEquivalenciasImpLocal", "Equivalencias de impuestos locales", "TEXTO:IMPUESTOLOCAL:100", "TEXTO:EQUIVALENCIA:100");
    }
}
