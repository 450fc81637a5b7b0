/*
 * Builds the URL-encoded form body for ConsultaIngresoEgreso. StringPostExtended appends the
 * payment method and PODEBI mark to the base body.
 */
using System.Web;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.VisoresSAT
{
    /// <summary>Cuerpo del formulario POST de Bridge/ConsultaIngresoEgreso.</summary>
    public class PostDataVisoresSAT
    {
        public string RFC { get; set; }
        public string Ejercicio { get; set; }
        public string RegimenIDC { get; set; }
        public string Regimen { get; set; }
        public string TipoFactura { get; set; }
        public string TipoJSON { get; set; }
        public string MetodoPago { get; set; }
        public string MarcaPODEBI { get; set; }

        /// <summary>
        /// Every value passes through E, so a null field becomes an empty parameter. For example,
        /// RFC null gives "rfc=&amp;ejercicio=...".
        /// </summary>
        public string StringPost => $"rfc={E(RFC)}&ejercicio={E(Ejercicio)}&regimenIDC={E(RegimenIDC)}&regimen={E(Regimen)}&tipoFactura={E(TipoFactura)}&tipoJSON={E(TipoJSON)}";

        public string StringPostExtended => StringPost + $"&metodoPago={E(MetodoPago)}&marcaPODEBI={E(MarcaPODEBI)}";

        /// <summary>
        /// UrlEncode escapes &amp; and = and turns spaces into +, so a value cannot split or add
        /// key=value pairs.
        /// </summary>
        private static string E(string value) => HttpUtility.UrlEncode(value ?? "");
    }
}
