/*
 * Stores IEPS quotas per year and month and registers a report that works out the diesel stimulus
 * for one month. The report follows the same joins as the yearly report, but it matches the quota
 * on both year and month and filters to a single month.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CalculoDiesel
{
    /// <summary>
    /// Libro CuotaDiesel: cuotas mensuales del IEPS del diésel y el reporte del cálculo del estímulo.
    /// </summary>
    public class CLS_CuotaDiesel_BAL
    {
        public const string BookName = "CuotaDiesel";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // Unlike the yearly book, each quota row carries MES, so a year can have a different
            // quota in each month.
            return CLS_Libros.Libro(AssemblyName, "CuotaDiesel", "Cuotas mensuales del IEPS del diésel", "NUMERO:ANIO:4", "NUMERO:MES:2", "NUMERO:CUOTA:18");
        }

        public CLS_SubsetInfo GetOrCreateDefaultSubset()
        {
            try
            {
                // Builds the subset directly on the book by its constant name.
                return CLS_Libros.SubsetLibro("Subset_CuotaDiesel", "Cuotas del diésel", BookName);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDefaultSubset: {0}", ex.Message));
            }
        }

        public int GetOrCreateReportCalculoDiesel()
        {
            try
            {
                // With year and month both fixed by the questions, the grouping yields at most one
                // row, and none when the month has no diesel lines. If no quota row exists for
                // that year and month, CUOTA and ESTIMULO are NULL. For example, 2,000 liters at a
                // quota of 0.4 give ESTIMULO 800.
                return CLS_Libros.Reporte("AuditaNET_CalculoDiesel", "Cálculo del estímulo del diésel por mes",
                    "SELECT GM.ANIOSAT, GM.MESSAT, SUM(D.CANTIDADSAT) LITROS, MAX(Q.CUOTA) CUOTA, SUM(D.CANTIDADSAT) * MAX(Q.CUOTA) ESTIMULO FROM GMAESTRASAT GM INNER JOIN GCOMPROBANTESATENC C ON C.IDGMAESTRASAT = GM.NUM_DOC AND C.NUM_DOC > 0 INNER JOIN GCOMPROBANTESATDET D ON D.NUM_DOC = C.NUM_DOC INNER JOIN CLAVESDIESEL K ON K.CLAVEPRODSERV = D.CLAVEPRODSERVSAT AND K.NUM_DOC > 0 LEFT JOIN CUOTADIESEL Q ON Q.ANIO = GM.ANIOSAT AND Q.MES = GM.MESSAT AND Q.NUM_DOC > 0 WHERE GM.NUM_DOC > 0 AND GM.ORIGENSAT = 'PROVEEDORES' AND GM.ANIOSAT = @ANIO AND GM.MESSAT = @MES GROUP BY GM.ANIOSAT, GM.MESSAT",
                    CLS_Libros.Pregunta("@ANIO", "Año", "NUMERO"), CLS_Libros.Pregunta("@MES", "Mes", "NUMERO"));
            }
            catch (Exception ex)
            {
                // Only the message is kept, prefixed with the method name.
                throw new Exception(String.Format("GetOrCreateReportCalculoDiesel: {0}", ex.Message));
            }
        }
    }
}
