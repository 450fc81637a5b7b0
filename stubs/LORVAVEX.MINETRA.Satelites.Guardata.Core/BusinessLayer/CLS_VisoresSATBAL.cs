// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_VisoresSATBAL: the
// book of the SAT invoice viewer totals (VisoresSAT_ENC) and its environment variables.
using System;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_VisoresSATBAL
    {
        public const string Program = "VisoresSAT";
        public const string BookName = "VisoresSAT";

        public LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_BookStructure GetBookStructure(string assemblyName)
            => Books.Create(assemblyName, BookName + "|VisoresSAT_ENC", "Totales del visor de facturas del SAT", "TEXTO:FACTURA_DIRECCION:20", "TEXTO:CFDI_TIPO:20", "TEXTO:REGIMEN:200",
                            "TEXTO:METODO_DE_PAGO:10", "TEXTO:CON_LEYENDA_FISCAL_PODEBI:10", "NUMERO:EJERCICIO:4", "TEXTO:PERIODO:20", "NUMERO:CANCELADAS:10", "NUMERO:VIGENTES:10",
                            "NUMERO:CFDI_TOTAL:10", "NUMERO:INGRESOS_COBRADOS_SIN_IMPUESTOS:18", "NUMERO:IMPORTE_PAGADO_SIN_IMPUESTOS:18", "NUMERO:IMPORTE_PAGADO:18", "NUMERO:SUBTOTAL:18",
                            "NUMERO:DESCUENTO:18", "NUMERO:SUBTOTAL_NETO:18", "NUMERO:TOTAL:18", "NUMERO:RET_ISR:18", "NUMERO:RET_IVA:18", "NUMERO:RET_IEPS:18", "NUMERO:RET_TOTAL:18",
                            "NUMERO:TRAS_IVA_BASE_PODEBI:18", "NUMERO:TRAS_IVA_BASE_NO_OBJETO:18", "NUMERO:TRAS_IVA_BASE_EXENTO:18", "NUMERO:TRAS_IVA_BASE_0:18", "NUMERO:TRAS_IVA_BASE_8:18",
                            "NUMERO:TRAS_IVA_BASE_16:18", "NUMERO:TRAS_IVA_IMPUESTO_8:18", "NUMERO:TRAS_IVA_IMPUESTO_16:18", "NUMERO:TRAS_IVA:18", "NUMERO:TRAS_IEPS_BASE:18",
                            "NUMERO:TRAS_IEPS_IMPUESTO:18", "NUMERO:TRAS_TOTAL:18");

        /// <summary>Deletes the viewer rows loaded before the given date.</summary>
        public void DestroyBeforeLastUpdate(DateTime date)
            => LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable($"DELETE FROM [{Books.Table(BookName)}] WHERE FHA_ALTA < @DATE", new System.Collections.Hashtable { { "@DATE", date } }, Books.System, 300);

        public void CreateVarEnvLastUpdate() => CreateVarEnv(Program, "LAST_UPDATE", 0);
        /// <summary>Decimals of the CFDI amounts (6).</summary>
        public void CreateVarEnvLimitDecimals() => CreateVarEnv(Program, "LIMIT_DECIMALS", 6);
        /// <summary>Rounding of the CFDI amounts (1 = as the SAT rounds).</summary>
        public void CreateVarEnvStyleOfRound() => CreateVarEnv(Program, "STYLE_OF_ROUND", 1);
        /// <summary>Whether generation checks the regimes and RFC type catalog (1 = yes).</summary>
        public void CreateVarEnvTyperRFCRegimenesGeneration() => CreateVarEnv(Program, "TYPE_RFC_REGIMENES_GENERATION", 1);
        /// <summary>First year of CFDI generation (2022).</summary>
        public void CreateVarEnvYearInitGeneration() => CreateVarEnv(Program, "YEAR_INIT_GENERATION", 2022);
        /// <summary>Module that generates the simplified viewer (1).</summary>
        public void CreateVarEnvModuleGeneration() => CreateVarEnv(Program, "MODULE_GENERATION", 1);

        /// <summary>Creates the variable with its default value when it does not exist.</summary>
        internal static void CreateVarEnv(string program, string key, float number)
        {
            if (new CLS_ProjectVariableBAL().GetProjectVariable(program, program, key) == null) SetVarEnv(program, key, number, null);
        }

        /// <summary>Stores the date of the last viewer synchronisation in the variable VisoresSAT/LAST_UPDATE.</summary>
        public void SetVarEnvLastUpdate(DateTime lastUpdate) => SetVarEnv(Program, "LAST_UPDATE", 0, lastUpdate);

        internal static int SetVarEnv(string program, string key, float number, DateTime? date)
        {
            CLS_ProjectVariableBAL bal = new CLS_ProjectVariableBAL();
            CLS_ProjectVariableInfo info = bal.GetProjectVariable(program, program, key) ?? new CLS_ProjectVariableInfo { ProgramName = program, SectionName = program, ClaveValue = key, VariableName = key };
            info.NumeroValue = number;
            info.FechaValue = date;
            return bal.Save(info);
        }
    }
}
