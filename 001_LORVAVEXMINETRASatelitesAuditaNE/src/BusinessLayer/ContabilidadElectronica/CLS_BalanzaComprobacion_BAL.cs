/*
 * Declares the monthly trial-balance book, with opening balance, debits, credits and closing
 * balance per account, and registers a report of one month's rows.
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
    /// Libro BalanzaComprobacion: balanza de comprobación de la contabilidad electrónica y su reporte.
    /// </summary>
    public class CLS_BalanzaComprobacion_BAL
    {
        public const string BookName = "BalanzaComprobacion";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // NUMCTA is TEXTO of length 100, so account numbers keep their formatting and sort as
            // text.
            return CLS_Libros.Libro(AssemblyName, "BalanzaComprobacion", "Balanza de comprobación", "NUMERO:ANIO:4", "NUMERO:MES:2", "TEXTO:NUMCTA:100", "NUMERO:SALDOINI:18", "NUMERO:DEBE:18", "NUMERO:HABER:18", "NUMERO:SALDOFIN:18");
        }

        public int GetOrCreateReportBalanzaComprobacion()
        {
            try
            {
                // Filters on both the year and the month questions. Because NUMCTA is text, the
                // ordering is lexical, so "10" comes before "2".
                return CLS_Libros.Reporte("AuditaNET_BalanzaComprobacion", "Balanza de comprobación del mes", "SELECT NUMCTA, SALDOINI, DEBE, HABER, SALDOFIN FROM BALANZACOMPROBACION WHERE NUM_DOC > 0 AND ANIO = @ANIO AND MES = @MES ORDER BY NUMCTA", CLS_Libros.Pregunta("@ANIO", "Año", "NUMERO"), CLS_Libros.Pregunta("@MES", "Mes", "NUMERO"));
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateReportBalanzaComprobacion: {0}", ex.Message));
            }
        }
    }
}
