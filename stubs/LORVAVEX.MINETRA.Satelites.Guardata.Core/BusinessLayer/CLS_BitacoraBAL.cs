// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_BitacoraBAL: the change log book (gBitacora) and its subset.
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_BitacoraBAL
    {
        public const string BookName = "gBitacora";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "gBitacora", "Bitácora", "TEXTO:TABLA:100", "NUMERO:REGISTRO:18", "TEXTO:CAMPO:100", "TEXTO:VALORANTERIOR:0", "TEXTO:VALORNUEVO:0");

        /// <summary>Adds the fields of the current log format that an older table lacks.</summary>
        public void AltergBitacora() => Books.AddColumns(BookName, "TABLA NVARCHAR(100)", "REGISTRO NUMERIC(18, 0)", "CAMPO NVARCHAR(100)");

        /// <summary>Subset over the log; productId 1 is Guardata's own log.</summary>
        public CLS_SubsetInfo GetOrCreateBitacoraSubset(int productId) => Books.Subset("Subset_gBitacora_" + productId, "Bitácora", BookName);
    }
}
