/*
 * Holds one fiscal year of the income viewer response: the year label and its list of monthly
 * periods. Each period carries the CFDI counts and the summed amounts for that month.
 */
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisorIngresos
{
    /// <summary>Un ejercicio del visor general de ingresos, con sus periodos (meses).</summary>
    public class CLS_EjercicioEinfo
    {
        public class CLS_PeriodoInfo
        {
            public string namePeriodo { get; set; }
            public int cfdiVigentes { get; set; }
            public int cfdiCancelados { get; set; }
            /// <summary>
            /// cfdiTotal is stored as received; nothing here computes it from cfdiVigentes and
            /// cfdiCancelados.
            /// </summary>
            public int cfdiTotal { get; set; }
            /// <summary>
            /// The sums are decimal, so monetary amounts keep exact cents.
            /// </summary>
            public decimal sumTotal { get; set; }
            public decimal sumSubTotal { get; set; }
            public decimal sumDescuento { get; set; }
            public decimal sumRetISR { get; set; }
            public decimal sumRetIVA { get; set; }
            public decimal sumRetIEPS { get; set; }
            public decimal sumRetTotal { get; set; }
            public decimal sumTrasIVA { get; set; }
            public decimal sumTrasIEPS { get; set; }
            public decimal sumTrasTotal { get; set; }
        }

        public string ejercicio { get; set; }
        /// <summary>
        /// setPeriodo has no initializer and stays null until assigned, so check it before
        /// iterating.
        /// </summary>
        public List<CLS_PeriodoInfo> setPeriodo { get; set; }
    }
}
