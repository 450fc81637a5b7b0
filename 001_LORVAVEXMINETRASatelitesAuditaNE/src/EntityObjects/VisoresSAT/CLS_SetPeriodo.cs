/*
 * Carries one month's totals from ConsultaIngresoEgreso. The CFDI counts are int and every amount
 * is a nullable decimal, so a missing amount stays null instead of becoming zero.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisoresSAT
{
    /// <summary>Totales de un periodo (mes) de la respuesta JSON de Bridge/ConsultaIngresoEgreso.</summary>
    public class CLS_SetPeriodo
    {
        public string NombrePeriodo { get; set; }
        /// <summary>
        /// These counts are plain int, so an absent value reads as 0, unlike the nullable amounts
        /// below.
        /// </summary>
        public int CFDICancelados { get; set; }
        public int CFDIVigentes { get; set; }
        public int CFDITotal { get; set; }
        /// <summary>
        /// Under C# lifted operators, adding null to a decimal? yields null. Sums across periods
        /// must therefore treat null explicitly, for example with ?? 0.
        /// </summary>
        public decimal? SumIngCobSinImp { get; set; }
        public decimal? SumImporPagSinImp { get; set; }
        public decimal? SumImportePagado { get; set; }
        public decimal? SumSubTotal { get; set; }
        public decimal? SumDescuento { get; set; }
        public decimal? SumSubTotalNeto { get; set; }
        public decimal? SumTotal { get; set; }
        public decimal? SumRetISR { get; set; }
        public decimal? SumRetIVA { get; set; }
        public decimal? SumRetIEPS { get; set; }
        public decimal? SumRetTotal { get; set; }
        /// <summary>
        /// The transferred IVA fields keep bases and tax amounts apart, split by the category named
        /// in each property. SumTrasIVA is stored as received and not derived here.
        /// </summary>
        public decimal? SumTrasBaseIVAPODEBI { get; set; }
        public decimal? SumTrasIVANoObjeto { get; set; }
        public decimal? SumTrasIVAExento { get; set; }
        public decimal? SumTrasIVATasaBase0 { get; set; }
        public decimal? SumTrasIVATasaBase08 { get; set; }
        public decimal? SumTrasIVATasaBase16 { get; set; }
        public decimal? SumTrasIVATasa08 { get; set; }
        public decimal? SumTrasIVATasa16 { get; set; }
        public decimal? SumTrasIVA { get; set; }
        public decimal? SumTrasIEPSBase { get; set; }
        public decimal? SumTrasIEPS { get; set; }
        public decimal? SumTrasTotal { get; set; }
    }
}
