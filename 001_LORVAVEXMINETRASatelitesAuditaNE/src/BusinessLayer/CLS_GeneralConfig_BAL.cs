/*
 * Declares the gGeneralConfig book, inserts its default row and updates the summary flag.
 * FillDefaultDAtabase writes CLAVE GENERAL, VISUALIZARRESUMEN false and DECIMALES 2.
 * UpdateFieldVisualizarResumen rewrites that flag on every live row of the table that
 * CLS_Libros.Tabla resolves from BookName.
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
    /// Libro gGeneralConfig: configuración general del módulo (un solo registro).
    /// </summary>
    public class CLS_GeneralConfig_BAL
    {
        /// <summary>
        /// The update resolves its table from this constant, so it must stay equal to the literal
        /// in GetBookStructure.
        /// </summary>
        public const string BookName = "gGeneralConfig";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // DECIMALES is a NUMERO column of size 2, and the default inserted for it is 2.
            return CLS_Libros.Libro(AssemblyName, "gGeneralConfig", "Configuración general de AuditaNET", "TEXTO:CLAVE:20", "TEXTO:RFCEMPRESA:13", "LOGICO:VISUALIZARRESUMEN:1", "NUMERO:DECIMALES:2");
        }

        /// <summary>Registro predeterminado de la configuración.</summary>
        public int FillDefaultDAtabase()
        {
            try
            {
                // Columns and values are matched by position, so both arrays must keep the same
                // order and length. RFCEMPRESA is not listed and gets no value here. The method
                // returns the int from InsertaRegistros.
                return CLS_Libros.InsertaRegistros(BookName, new[] { "CLAVE", "VISUALIZARRESUMEN", "DECIMALES" }, new object[] { "GENERAL", false, 2 });
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("FillDefaultDAtabase: {0}", ex.Message));
            }
        }

        /// <summary>Indica si el cliente muestra el resumen al iniciar.</summary>
        public void UpdateFieldVisualizarResumen(bool visualizar)
        {
            try
            {
                // The flag goes in through the @VALOR parameter and changes every row with NUM_DOC
                // above zero. ExecuteDatatable runs the UPDATE, 300 is passed as its last
                // argument, and the returned table is not used.
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable($"UPDATE [{CLS_Libros.Tabla(BookName)}] SET VISUALIZARRESUMEN = @VALOR WHERE NUM_DOC > 0",
                    new System.Collections.Hashtable { { "@VALOR", visualizar } }, CLS_Libros.ConnectionString, 300);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("UpdateFieldVisualizarResumen: {0}", ex.Message));
            }
        }
    }
}
