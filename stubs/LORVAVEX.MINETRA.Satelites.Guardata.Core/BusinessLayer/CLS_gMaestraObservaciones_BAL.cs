// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gMaestraObservaciones_BAL: the book of observations on gMaestra rows (gMaestraObservaciones).
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_gMaestraObservaciones_BAL
    {
        public const string BookName = "gMaestraObservaciones";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "gMaestraObservaciones", "Observaciones de comprobantes", "NUMERO:IDGMAESTRA:18", "TEXTO:OBSERVACIONES:0");
    }
}
