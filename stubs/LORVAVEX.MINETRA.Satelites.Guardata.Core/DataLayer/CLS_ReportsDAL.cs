// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer.CLS_ReportsDAL: registers a
// "Simple" report of the platform's report engine, which installs its procedure usp_RPT_<name> from the report's SQL.
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer
{
    public class CLS_ReportsDAL
    {
        public int GetOrCreateReport(string reportName, string sql, string description)
            => GetOrCreateReport(reportName, sql, new List<CLS_ReportQuestionInfo>(), description);

        /// <summary>Creates the report, or updates it when the structure check may (ActualizarPorChk); returns its id.</summary>
        public int GetOrCreateReport(string reportName, string sql, List<CLS_ReportQuestionInfo> questions, string description)
        {
            CLS_ReportBAL reportBAL = new CLS_ReportBAL();
            CLS_ReportInfo info = reportBAL.GetReport(reportName) ?? new CLS_ReportInfo();
            if (info.Id > 0 && !info.ActualizarPorChk) return info.Id;
            info.Name = reportName;
            info.Description = description;
            info.ReportType = CLS_ReportInfo.eReportType.Simple;
            info.SQLStatement = sql;
            info.StoredProcedure = "usp_RPT_" + reportName;
            return reportBAL.Save(info, questions);
        }
    }
}
