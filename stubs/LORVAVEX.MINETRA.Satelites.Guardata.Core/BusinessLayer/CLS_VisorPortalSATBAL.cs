// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_VisorPortalSATBAL: the
// book of the SAT general income viewer (VisorIngresoPortalSAT) and its environment variable.
using System;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_VisorPortalSATBAL
    {
        public const string Program = "VisorPortalSAT";
        public const string BookName = "VisorIngresoPortalSAT";

        public LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName, "Totales del visor general de ingresos del SAT", "NUMERO:EJERCICIO:4", "TEXTO:PERIODO:20", "NUMERO:VIGENTES:10", "NUMERO:CANCELADOS:10",
                            "NUMERO:TOTAL:10", "NUMERO:TOTAL_MONETARIO:18", "NUMERO:SUBTOTAL:18", "NUMERO:DESCUENTO:18", "NUMERO:RET_ISR:18", "NUMERO:RET_IVA:18", "NUMERO:RET_IEPS:18",
                            "NUMERO:RET_TOTAL:18", "NUMERO:TRAS_IVA:18", "NUMERO:TRAS_IEPS:18", "NUMERO:TRAS_TOTAL:18");

        public void CreateVarEnvLastUpdate() => CLS_VisoresSATBAL.CreateVarEnv(Program, "LAST_UPDATE", 0);

        /// <summary>Stores the cut-off date of the general viewer in the variable VisorPortalSAT/LAST_UPDATE.</summary>
        public void SetVarEnvLastUpdate(DateTime? lastUpdate) => CLS_VisoresSATBAL.SetVarEnv(Program, "LAST_UPDATE", 0, lastUpdate);
    }
}
