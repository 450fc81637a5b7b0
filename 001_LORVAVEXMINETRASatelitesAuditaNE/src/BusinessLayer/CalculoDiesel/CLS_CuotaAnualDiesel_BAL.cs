/*
 * Stores one IEPS quota per year and registers a yearly stimulus report that multiplies liters by
 * that quota month by month. Liters come from supplier comprobantes whose concept keys appear in
 * ClavesDiesel.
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
    /// Libro CuotaAnualDiesel: cuotas anuales del IEPS del diésel y el reporte anual del estímulo.
    /// </summary>
    public class CLS_CuotaAnualDiesel_BAL
    {
        public const string BookName = "CuotaAnualDiesel";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // Only a year and a quota, so the yearly report matches a quota by ANIO alone.
            return CLS_Libros.Libro(AssemblyName, "CuotaAnualDiesel", "Cuotas anuales del IEPS del diésel", "NUMERO:ANIO:4", "NUMERO:CUOTA:18");
        }

        public CLS_SubsetInfo GetOrCreateDefaultSubset()
        {
            try
            {
                // Builds the subset directly on the book by its constant name.
                return CLS_Libros.SubsetLibro("Subset_CuotaAnualDiesel", "Cuotas anuales del diésel", BookName);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDefaultSubset: {0}", ex.Message));
            }
        }

        public int GetOrCreateReportCalculoDieselAnual()
        {
            try
            {
                // Gives one row per MESSAT for the chosen year. Because the quota is a left join,
                // a year with no quota still shows LITROS but gives NULL for CUOTA and ESTIMULO.
                // For example, concept lines of 1,000 and 500 liters in month 3 with a quota of
                // 0.5 give LITROS 1500 and ESTIMULO 750.
                return CLS_Libros.Reporte("AuditaNET_CalculoDieselAnual", "Cálculo anual del estímulo del diésel",
                    "SELECT GM.MESSAT, SUM(D.CANTIDADSAT) LITROS, MAX(Q.CUOTA) CUOTA, SUM(D.CANTIDADSAT) * MAX(Q.CUOTA) ESTIMULO FROM GMAESTRASAT GM INNER JOIN GCOMPROBANTESATENC C ON C.IDGMAESTRASAT = GM.NUM_DOC AND C.NUM_DOC > 0 INNER JOIN GCOMPROBANTESATDET D ON D.NUM_DOC = C.NUM_DOC INNER JOIN CLAVESDIESEL K ON K.CLAVEPRODSERV = D.CLAVEPRODSERVSAT AND K.NUM_DOC > 0 LEFT JOIN CUOTAANUALDIESEL Q ON Q.ANIO = GM.ANIOSAT AND Q.NUM_DOC > 0 WHERE GM.NUM_DOC > 0 AND GM.ORIGENSAT = 'PROVEEDORES' AND GM.ANIOSAT = @ANIO GROUP BY GM.MESSAT",
                    CLS_Libros.Pregunta("@ANIO", "Año", "NUMERO"));
            }
            catch (Exception ex)
            {
                // Only the message is kept, prefixed with the method name.
                throw new Exception(String.Format("GetOrCreateReportCalculoDieselAnual: {0}", ex.Message));
            }
        }
    }
}
