// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_ReciboBAL: the payroll receipts book (gRecibos), its print format, procedures and functions.
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_ReciboBAL
    {
        public const string BookName = "gRecibos";

        public CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, "gRecibos|GRECIBOS", "Recibos de nómina", "NUMERO:IDGMAESTRA:18", "FECHA:FECHAPAGO:10", "NUMERO:TOTALPERCEPCIONES:18", "NUMERO:TOTALDEDUCCIONES:18");

        public int GetOrCreateDefaultFormatPrint() => Books.FormatPrint(BookName, "Formato_gRecibo");

        /// <summary>Procedure usp_GUARDATA_GetRecibo (receipt of a gMaestra row).</summary>
        public void VerifyDefaultStored()
            => SqlHelper.ExecuteNonQuery($"CREATE OR ALTER PROCEDURE [dbo].[usp_GUARDATA_GetRecibo] @IDGMAESTRA INT AS SELECT * FROM [{Books.Table(BookName)}] WHERE IDGMAESTRA = @IDGMAESTRA AND NUM_DOC > 0", Books.System);

        /// <summary>Function dbo.fn_GUARDATA_NetoRecibo(percepciones, deducciones).</summary>
        public void VerifyDefaultFunctions()
            => SqlHelper.ExecuteNonQuery("CREATE OR ALTER FUNCTION dbo.fn_GUARDATA_NetoRecibo(@P DECIMAL(28, 6), @D DECIMAL(28, 6)) RETURNS DECIMAL(28, 6) AS BEGIN RETURN ISNULL(@P, 0) - ISNULL(@D, 0); END", Books.System);
    }
}
