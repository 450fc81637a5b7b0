using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisorIngresos
{
    /// <summary>Respuesta JSON del visor general de ingresos del portal del SAT (Bridge/ConsultaIngreso).</summary>
    public class CLS_RootJsonInfo
    {
        public class CLS_IngresoInfo
        {
            public List<CLS_EjercicioEinfo> setEjercicio { get; set; }
            public DateTime? fechaCorte { get; set; }
        }

        public List<CLS_IngresoInfo> ingresos { get; set; }
    }
}
