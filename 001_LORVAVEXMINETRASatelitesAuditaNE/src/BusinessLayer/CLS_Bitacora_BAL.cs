/*
 * Describes the Bitacora book, adds columns that an existing table may lack, and gets or creates
 * one subset over the book for each product id. AltergBitacora passes SQL column definitions to
 * CLS_Libros.AgregaCampos. The subset name is built by appending productId to a fixed prefix.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// Libro Bitacora: cambios y exclusiones hechos a los registros de la interfase (reporte Paper).
    /// </summary>
    public class CLS_Bitacora_BAL
    {
        public const string BookName = "Bitacora";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // VALORANTERIOR and VALORNUEVO hold the before and after values of the field named in
            // CAMPO.
            return CLS_Libros.Libro(AssemblyName, "Bitacora", "Bitácora de modificaciones y exclusiones", "TEXTO:TIPO:20", "NUMERO:IDCFDI:18", "NUMERO:IDPAGO:18", "TEXTO:UUID:40", "TEXTO:CAMPO:100", "TEXTO:VALORANTERIOR:0", "TEXTO:VALORNUEVO:0");
        }

        public void AltergBitacora()
        {
            try
            {
                // These definitions repeat the IDCFDI, IDPAGO and UUID fields of the layout above,
                // with NUMERO of size 18 as NUMERIC(18, 0) and TEXTO:UUID:40 as NVARCHAR(40). Both
                // places must change together.
                CLS_Libros.AgregaCampos(BookName, "IDCFDI NUMERIC(18, 0)", "IDPAGO NUMERIC(18, 0)", "UUID NVARCHAR(40)");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("AltergBitacora: {0}", ex.Message));
            }
        }

        /// <summary>Subconjunto de la bitácora; productId 0 es la de AuditaNET.</summary>
        public CLS_SubsetInfo GetOrCreateBitacoraSubset(int productId)
        {
            try
            {
                // For example, productId 5 gives Subset_Bitacora_5. Each product id therefore gets
                // its own subset name over the same book.
                return CLS_Libros.SubsetLibro("Subset_Bitacora_" + productId, "Bitácora", BookName);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateBitacoraSubset: {0}", ex.Message));
            }
        }
    }
}
