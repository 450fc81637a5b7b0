// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks.CLS_ResultadoProceso_BAL:
// the results of process executions (dbRESULTADOPROCESO) and their detail rows (dbRESULTADOPROCESODET).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.InternalBooks
{
    public class CLS_ResultadoProceso_BAL
    {
        private const int DetailFields = 20;

        public int Save(CLS_ResultadoProceso_Info info) => Save(info, Db.System);

        /// <summary>Saves the result and its detail rows on the given connection; returns the result's id.</summary>
        public int Save(CLS_ResultadoProceso_Info info, string connectionString)
        {
            info.Id = Db.Save(connectionString, "dbRESULTADOPROCESO", 0, "EXECUTIONKEY", info.ExecutionKey, "PROCESSCODE", info.ProcessCode, "PROJECTID", info.ProjectId,
                              "CAPTION", info.Caption, "DESCRIPTION", info.Description, "DATA0", info.Data0, "ATTACHEDFILES", info.AttachedFiles,
                              "SUCCESSEXECUTION", info.SuccessExecution, "ENDDATE", info.EndDate == default(DateTime) ? DateTime.Now : info.EndDate);
            foreach (var detail in info.FieldsRelations ?? new List<CLS_ResultadoProceso_Info.CLS_FieldRelation_Info>())
            {
                List<object> cols = new List<object> { "EXECUTIONKEY", detail.DetExecutionKey ?? info.ExecutionKey };
                for (int i = 0; i < DetailFields; i++) { cols.Add("DETDATA" + i); cols.Add((object)DetData(detail, i) ?? DBNull.Value); }
                Db.Save(connectionString, "dbRESULTADOPROCESODET", 0, cols.ToArray());
            }
            return info.Id;
        }

        /// <summary>The execution's result rows; columns Caption, Description, Data0, SuccessExecution...</summary>
        public DataTable GetProcessResult(string executionKey)
            => Db.Table(Db.System, "SELECT PROCESSCODE AS ProcessCode, CAPTION AS Caption, DESCRIPTION AS Description, DATA0 AS Data0, SUCCESSEXECUTION AS SuccessExecution, ENDDATE AS EndDate FROM dbRESULTADOPROCESO WHERE EXECUTIONKEY = @KEY ORDER BY ID", "@KEY", executionKey);

        /// <summary>The execution's results with their detail rows; only the first fieldsToDisplay detail fields are read (all when 0).</summary>
        public List<CLS_ResultadoProceso_Info> GetProcessResultAndDetails(string executionKey, int fieldsToDisplay)
        {
            DataTable details = Db.Table(Db.System, "SELECT * FROM dbRESULTADOPROCESODET WHERE EXECUTIONKEY = @KEY ORDER BY ID", "@KEY", executionKey);
            int fields = fieldsToDisplay > 0 && fieldsToDisplay < DetailFields ? fieldsToDisplay : DetailFields;
            return GetProcessResult(executionKey).Rows.Cast<DataRow>().Select(r => new CLS_ResultadoProceso_Info(Db.Str(r, "ProcessCode"))
            {
                ExecutionKey = executionKey, Caption = Db.Str(r, "Caption"), Description = Db.Str(r, "Description"), Data0 = Db.Str(r, "Data0"), SuccessExecution = Db.Bool(r, "SuccessExecution"),
                FieldsRelations = details.Rows.Cast<DataRow>().Select(d =>
                {
                    var detail = new CLS_ResultadoProceso_Info.CLS_FieldRelation_Info { DetExecutionKey = executionKey };
                    for (int i = 0; i < fields; i++) typeof(CLS_ResultadoProceso_Info.CLS_FieldRelation_Info).GetProperty("DetData" + i).SetValue(detail, Db.Str(d, "DETDATA" + i));
                    return detail;
                }).ToList()
            }).ToList();
        }

        private static string DetData(CLS_ResultadoProceso_Info.CLS_FieldRelation_Info detail, int index)
            => (string)typeof(CLS_ResultadoProceso_Info.CLS_FieldRelation_Info).GetProperty("DetData" + index).GetValue(detail);
    }
}
