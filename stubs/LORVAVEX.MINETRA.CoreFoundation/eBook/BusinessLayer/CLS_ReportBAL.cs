// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_ReportBAL: saved reports
// (dbCONF_REPORTES) and their prompts (dbconf_variablesx); a Simple report runs its own procedure, which Save creates
// from the report's SQL with one parameter per prompt.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_ReportBAL
    {
        public string ConnectionString { get; set; } = Db.System;

        /// <summary>Null when no report has that name.</summary>
        public CLS_ReportInfo GetReport(string name)
        {
            DataTable t = Db.Table(ConnectionString, "SELECT * FROM dbCONF_REPORTES WHERE NAME = @NAME", "@NAME", name);
            if (t.Rows.Count == 0) return null;
            DataRow r = t.Rows[0];
            return new CLS_ReportInfo
            {
                Id = Db.Num(r, "ID"), Name = Db.Str(r, "NAME"), Description = Db.Str(r, "DESCRIPTION"), SQLStatement = Db.Str(r, "SQLSTATEMENT"),
                StoredProcedure = Db.Str(r, "STOREDPROCEDURE"), ReportType = (CLS_ReportInfo.eReportType)Enum.Parse(typeof(CLS_ReportInfo.eReportType), Db.Str(r, "REPORTTYPE")),
                ActualizarPorChk = Db.Bool(r, "ACTUALIZARPORCHK")
            };
        }

        /// <summary>0 when no report has that name.</summary>
        public int GetId(string name) => GetReport(name)?.Id ?? 0;

        public List<CLS_ReportQuestionInfo> GetReportVariables(int reportId)
            => Db.Table(ConnectionString, "SELECT * FROM dbconf_variablesx WHERE REPORTID = @ID ORDER BY ORDEN", "@ID", reportId).Rows.Cast<DataRow>()
                 .Select(r => new CLS_ReportQuestionInfo
                 {
                     Id = Db.Num(r, "ID"), FilterName = Db.Str(r, "FILTERNAME"), FilterPrompt = Db.Str(r, "FILTERPROMPT"), FieldType = Db.Str(r, "FIELDTYPE"),
                     CompareOperator = Db.Str(r, "COMPAREOPERATOR"), DefaultValue = Db.Str(r, "DEFAULTVALUE"), Obligatorio = Db.Bool(r, "OBLIGATORIO"),
                     SoloLectura = Db.Bool(r, "SOLOLECTURA"), HelpId = Db.Num(r, "HELPID")
                 }).ToList();

        /// <summary>Inserts or updates the report (by Id) and replaces its prompts; sets and returns info.Id.</summary>
        public int Save(CLS_ReportInfo info, List<CLS_ReportQuestionInfo> questions)
        {
            questions = questions ?? new List<CLS_ReportQuestionInfo>();
            info.Id = Db.Save(ConnectionString, "dbCONF_REPORTES", info.Id, "NAME", info.Name, "DESCRIPTION", info.Description, "SQLSTATEMENT", info.SQLStatement,
                              "STOREDPROCEDURE", info.StoredProcedure, "REPORTTYPE", info.ReportType.ToString(), "ACTUALIZARPORCHK", info.ActualizarPorChk);
            Db.Table(ConnectionString, "DELETE FROM dbconf_variablesx WHERE REPORTID = @ID", "@ID", info.Id);
            int order = 0;
            foreach (CLS_ReportQuestionInfo q in questions)
                q.Id = Db.Save(ConnectionString, "dbconf_variablesx", 0, "REPORTID", info.Id, "ORDEN", ++order, "FILTERNAME", q.FilterName, "FILTERPROMPT", q.FilterPrompt,
                               "FIELDTYPE", q.FieldType, "COMPAREOPERATOR", q.CompareOperator, "DEFAULTVALUE", q.DefaultValue, "OBLIGATORIO", q.Obligatorio,
                               "SOLOLECTURA", q.SoloLectura, "HELPID", q.HelpId);
            if (info.ReportType == CLS_ReportInfo.eReportType.Simple && !string.IsNullOrEmpty(info.StoredProcedure))
                Db.CreateProcedure(ConnectionString, info.StoredProcedure, questions.Select(q => Tuple.Create(q.FilterName, q.FieldType)), info.SQLStatement);
            return info.Id;
        }
    }
}
