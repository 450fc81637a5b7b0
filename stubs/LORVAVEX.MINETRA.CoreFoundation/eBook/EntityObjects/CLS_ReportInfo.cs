// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_ReportInfo: a saved report
// of the report engine (row of dbCONF_REPORTES).
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    public class CLS_ReportInfo
    {
        public enum eReportType { SQL, SP, eSP, Simple, Sistema, PlantillaComposicion, CrystalReport }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SQLStatement { get; set; }
        public string StoredProcedure { get; set; }
        public eReportType ReportType { get; set; }
        /// <summary>Whether the module's structure check may overwrite the report; true for a new report.</summary>
        public bool ActualizarPorChk { get; set; } = true;
    }
}
