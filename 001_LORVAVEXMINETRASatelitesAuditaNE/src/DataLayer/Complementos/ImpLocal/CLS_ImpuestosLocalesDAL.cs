using LORVAVEX.PROCNASA;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Complementos.ImpLocal
{
    /// <summary>
    /// Acceso a datos de los libros de impuestos locales; los libros los define la clase base de Guardata.
    /// </summary>
    public class CLS_ImpuestosLocalesDAL
    {
        public string ConnectionString { get; set; } = GLOBAL.CONFIG?.SystemConnectionString;
    }
}
