namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisoresSAT
{
    /// <summary>
    /// Regla del visor del SAT (respuesta JSON de Bridge/ObtieneData): régimen, método de pago o marca PODEBI aplicable
    /// a un ejercicio y a ingresos o egresos.
    /// </summary>
    public class CLS_RuleRegimenes
    {
        public string Id { get; set; }
        public string Valor { get; set; }
        public bool Activo { get; set; }
        public int Ejercicio { get; set; }
        /// <summary>"I" ingresos (facturas emitidas), "E" egresos (facturas recibidas).</summary>
        public string IngresoEgreso { get; set; }
        public string FasePrecarga { get; set; }
        public string MetodoPago { get; set; }
        public string MarcaPODEBI { get; set; }
    }
}
