/*
 * Declares the chart-of-accounts book, which holds the grouping code, the parent account and the
 * level of each account, and registers an unparameterised report that lists it.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ContabilidadElectronica
{
    /// <summary>
    /// Libro CatalogoCuenta: catálogo de cuentas de la contabilidad electrónica y su reporte.
    /// </summary>
    public class CLS_CatalogoCuenta_BAL
    {
        public const string BookName = "CatalogoCuenta";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // SUBCTADE holds the parent account number in the same 100-character text form as
            // NUMCTA.
            return CLS_Libros.Libro(AssemblyName, "CatalogoCuenta", "Catálogo de cuentas", "TEXTO:CODAGRUP:20", "TEXTO:NUMCTA:100", "TEXTO:DESCRIPCION:400", "TEXTO:SUBCTADE:100", "NUMERO:NIVEL:2", "TEXTO:NATURALEZA:1");
        }

        public int GetOrCreateReportCatalogoCuenta()
        {
            try
            {
                // Takes no questions and returns every row with NUM_DOC above zero, ordered as
                // text by NUMCTA.
                return CLS_Libros.Reporte("AuditaNET_CatalogoCuenta", "Catálogo de cuentas", "SELECT CODAGRUP, NUMCTA, DESCRIPCION, SUBCTADE, NIVEL, NATURALEZA FROM CATALOGOCUENTA WHERE NUM_DOC > 0 ORDER BY NUMCTA");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateReportCatalogoCuenta: {0}", ex.Message));
            }
        }
    }
}
