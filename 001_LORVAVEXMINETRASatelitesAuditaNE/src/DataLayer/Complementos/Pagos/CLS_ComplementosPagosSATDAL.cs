namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Complementos.Pagos
{
    /// <summary>
    /// Acceso a datos de los libros del complemento de pagos: 1 operación, 2 pagos, 3 documentos relacionados,
    /// 4 retenciones, 5 traslados, 6 retenciones y 7 traslados por documento relacionado.
    /// </summary>
    public class CLS_ComplementosPagosSATDAL
    {
        public string BookName => "ComplementosPagosSAT";
        public string BookName2 => "ComplementosPagosPagoSAT";
        public string BookName3 => "ComplementosPagosDoctoRelacionadoSAT";
        public string BookName4 => "ComplementosPagosRetencionSAT";
        public string BookName5 => "ComplementosPagosTrasladoSAT";
        public string BookName6 => "ComplementosPagosDoctoRelRetencionSAT";
        public string BookName7 => "ComplementosPagosDoctoRelTrasladoSAT";
    }
}
