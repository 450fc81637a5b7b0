// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_ProjectVariableBAL: project
// (environment) variables in the platform table dbVARIABLES.
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer
{
    public class CLS_ProjectVariableBAL
    {
        /// <summary>Null when the variable does not exist.</summary>
        public CLS_ProjectVariableInfo GetProjectVariable(string programName, string sectionName, string claveValue)
        {
            DataTable t = Db.Table(Db.System, "SELECT * FROM dbVARIABLES WHERE PROGRAMNAME = @P AND SECTIONNAME = @S AND CLAVE = @C", "@P", programName, "@S", sectionName, "@C", claveValue);
            if (t.Rows.Count == 0) return null;
            DataRow r = t.Rows[0];
            return new CLS_ProjectVariableInfo
            {
                Id = Db.Num(r, "ID"), ProgramName = Db.Str(r, "PROGRAMNAME"), SectionName = Db.Str(r, "SECTIONNAME"), ClaveValue = Db.Str(r, "CLAVE"),
                VariableName = Db.Str(r, "VARIABLENAME"), NumeroValue = r["NUMERO"] == System.DBNull.Value ? 0 : System.Convert.ToSingle(r["NUMERO"]),
                FechaValue = r["FECHA"] == System.DBNull.Value ? (System.DateTime?)null : System.Convert.ToDateTime(r["FECHA"])
            };
        }

        public int Save(CLS_ProjectVariableInfo info)
            => Db.Save(Db.System, "dbVARIABLES", info.Id, "PROGRAMNAME", info.ProgramName, "SECTIONNAME", info.SectionName, "CLAVE", info.ClaveValue,
                       "VARIABLENAME", info.VariableName, "NUMERO", info.NumeroValue, "FECHA", info.FechaValue);
    }
}
