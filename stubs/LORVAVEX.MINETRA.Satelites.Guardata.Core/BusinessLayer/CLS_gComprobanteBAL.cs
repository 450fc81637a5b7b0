// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gComprobanteBAL: the book of receipt headers and concepts (gComprobanteENC) and its print format.
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_gComprobanteBAL
    {
        public const string BookName = "gComprobanteENC";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "gComprobanteENC|GCOMPROBANTEENC", "Comprobantes", "NUMERO:IDGMAESTRA:18", "TEXTO:UUID:40", "TEXTO:RECEPTORUSOCFDI:5", "D:TEXTO:CLAVEPRODSERV:20", "D:TEXTO:DESCRIPCION:1000", "D:NUMERO:CANTIDAD:18", "D:NUMERO:IMPORTE:18");

        public int GetOrCreateDefaultFormatPrint() => Books.FormatPrint(BookName, "Formato_gComprobante");
    }
}
