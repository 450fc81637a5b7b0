namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisoresSAT
{
    /// <summary>
    /// Una consulta del visor: régimen × método de pago × marca PODEBI de un régimen ampliado. Ingresos son facturas
    /// emitidas de tipo Ingreso ("E"/"I" en la consulta), egresos facturas recibidas de tipo Egreso ("R"/"E").
    /// </summary>
    public class CLS_RuleGlobal : CLS_ObtieneRegimenesEndpointInfo
    {
        private bool EsEgreso => IngresoEgreso == "E";

        public string FacturaDireccionShort => EsEgreso ? "R" : "E";
        public string FacturaDireccionLong => EsEgreso ? "Recibidas" : "Emitidas";
        public string CFDITipoShort => EsEgreso ? "E" : "I";
        public string CFDITipoLong => EsEgreso ? "Egreso" : "Ingreso";
        public string QueringDescriptionShort => $"{Ejercicio} {FacturaDireccionLong} {Valor} {MetodoPago} {MarcaPODEBI}".Trim();
    }
}
