/*
 * Holds two settable strings, an old and a new data source.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Declaracion
{
    public class ReplaceDataSource
    {
        public string OldDataSource { get; set; }

        public string NewDataSource { get; set; }
    }
}
