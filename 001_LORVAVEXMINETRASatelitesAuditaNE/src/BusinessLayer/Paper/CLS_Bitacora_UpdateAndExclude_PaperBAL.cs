using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper
{
    /// <summary>
    /// Bitácoras del reporte Paper: modificaciones hechas a registros de la interfase SAP y exclusiones.
    /// Las consultas toman @FHAINI, @FHAFIN, @CFDINUM, @PAYMENTNUM, @FXFECHAS ('S' filtra por fechas) y @UUID.
    /// </summary>
    public class CLS_Bitacora_UpdateAndExclude_PaperBAL
    {
        public const string BookName = "Bitacora";

        private static string Script(string tipo)
        {
            string table = new CLS_MAESTRA().GetHeaderTableName(BookName);
            return $"SELECT B.* FROM [{table}] B WHERE B.NUM_DOC > 0 AND B.TIPO = '{tipo}' " +
                   "AND (@FXFECHAS <> 'S' OR CAST(B.FHA_ALTA AS DATE) BETWEEN @FHAINI AND @FHAFIN) " +
                   "AND (ISNULL(@CFDINUM, 0) = 0 OR B.IDCFDI = @CFDINUM) AND (ISNULL(@PAYMENTNUM, 0) = 0 OR B.IDPAGO = @PAYMENTNUM) " +
                   "AND (ISNULL(@UUID, '') = '' OR B.UUID = @UUID) ORDER BY B.FHA_ALTA";
        }

        public string ScriptsBitacoraModificaciones() => Script("MODIFICACION");

        public string ScriptsBitacoraExclusiones() => Script("EXCLUSION");
    }
}
