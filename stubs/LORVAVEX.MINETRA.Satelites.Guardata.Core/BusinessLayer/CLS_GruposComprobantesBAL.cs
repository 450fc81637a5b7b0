// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_GruposComprobantesBAL: the book of receipt groups (gGruposComprobantes).
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_GruposComprobantesBAL
    {
        public const string BookName = "gGruposComprobantes";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "gGruposComprobantes", "Grupos de comprobantes", "TEXTO:GRUPO:100", "TEXTO:UUID:40");
    }
}
