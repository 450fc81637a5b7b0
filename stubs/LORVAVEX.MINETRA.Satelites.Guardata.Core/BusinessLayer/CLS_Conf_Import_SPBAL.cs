// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_Conf_Import_SPBAL: the book of procedures run after an import (gConfImportSP).
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_Conf_Import_SPBAL
    {
        public const string BookName = "gConfImportSP";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "gConfImportSP", "Procedimientos posteriores a la importación", "TEXTO:PROCEDIMIENTO:200", "NUMERO:ORDEN:5", "LOGICO:ACTIVO:1");
    }
}
