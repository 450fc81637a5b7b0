/*
 * Groups the three rule lists returned together by ObtieneData: regimes, payment methods and
 * PODEBI marks.
 */
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisoresSAT
{
    /// <summary>Respuesta JSON de Bridge/ObtieneData del visor del SAT.</summary>
    public class CLS_ObtieneDataEndpointInfo
    {
        /// <summary>
        /// None of the lists has an initializer, so any of them stays null when not assigned.
        /// </summary>
        public List<CLS_RuleRegimenes> Regimenes { get; set; }
        public List<CLS_RuleMetodosPago> MetodosPago { get; set; }
        public List<CLS_RuleMarcasPODEBI> MarcasPODEBI { get; set; }
    }
}
