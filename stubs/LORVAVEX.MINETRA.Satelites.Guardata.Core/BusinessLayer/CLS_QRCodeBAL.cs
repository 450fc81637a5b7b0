// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_QRCodeBAL: the book of receipt QR codes (eFact_QRCode).
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_QRCodeBAL
    {
        public const string BookName = "eFact_QRCode";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "eFact_QRCode", "Código QR de los comprobantes", "TEXTO:UUID:40", "IMAGEN:QRCODE:0");

        /// <summary>Adds the QR image field to a table of an older version.</summary>
        public static void AlterTableFieldQRCode() => Books.AddColumns(BookName, "QRCODE VARBINARY(MAX)");
    }
}
