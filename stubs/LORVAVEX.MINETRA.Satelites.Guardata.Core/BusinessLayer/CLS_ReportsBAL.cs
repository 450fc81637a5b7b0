// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_ReportsBAL: report groups
// of the SAT viewers' dashboards and the common helps (years, months, yes/no, income/expense receipt types).
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_ReportsBAL
    {
        public void GetOrCreateGroupReportsDashboardVisorSAT() => GetOrCreateGroup("Visor SAT", "RPT_GMETADATOS_SAT");

        public void CreateGroupReportsDashboardVisoresSAT() => GetOrCreateGroup("Visores SAT", "RPT_GMETADATOS_SAT");

        /// <summary>Report group (dbREPORTGROUPS) holding the named report (dbREPORTGROUPS_DET).</summary>
        private static void GetOrCreateGroup(string group, string report)
            => SqlHelper.ExecuteDatatable("IF NOT EXISTS (SELECT 1 FROM dbREPORTGROUPS WHERE NAME = @GROUP) INSERT INTO dbREPORTGROUPS (NAME) VALUES (@GROUP); " +
                "INSERT INTO dbREPORTGROUPS_DET (GROUPID, REPORTID) SELECT G.ID, R.ID FROM dbREPORTGROUPS G INNER JOIN dbCONF_REPORTES R ON R.NAME = @REPORT " +
                "WHERE G.NAME = @GROUP AND NOT EXISTS (SELECT 1 FROM dbREPORTGROUPS_DET D WHERE D.GROUPID = G.ID AND D.REPORTID = R.ID)",
                new System.Collections.Hashtable { { "@GROUP", group }, { "@REPORT", report } }, Books.System, 300);

        /// <summary>Helps AYUDA-Anios, AYUDA-Meses-, AYUDA-SioNo (over views it creates) and AYUDA-gTipoComprobanteFiltradoIE.</summary>
        public void CreateGroupHelpers()
        {
            SqlHelper.ExecuteNonQuery("CREATE OR ALTER VIEW dbo.vw_AYUDA_ANIOS AS SELECT TOP 100 YEAR(GETDATE()) - number ANIO, CAST(YEAR(GETDATE()) - number AS NVARCHAR(4)) DESCRIPCION FROM master..spt_values WHERE type = 'P' AND number < 30", Books.System);
            SqlHelper.ExecuteNonQuery("CREATE OR ALTER VIEW dbo.vw_AYUDA_MESES AS SELECT number MES, DATENAME(MONTH, DATEFROMPARTS(2000, number, 1)) DESCRIPCION FROM master..spt_values WHERE type = 'P' AND number BETWEEN 1 AND 12", Books.System);
            SqlHelper.ExecuteNonQuery("CREATE OR ALTER VIEW dbo.vw_AYUDA_SIONO AS SELECT 'S' VALOR, 'Si' DESCRIPCION UNION ALL SELECT 'N', 'No'", Books.System);
            Helps.GetOrCreate("AYUDA-Anios", "AF4-Anios", "vw_AYUDA_ANIOS", "AÑO", "ANIO", "DESCRIPCION", "DESCRIPCION");
            Helps.GetOrCreate("AYUDA-Meses-", "AF4-Meses", "vw_AYUDA_MESES", "MES", "MES", "DESCRIPCION", "DESCRIPCION");
            Helps.GetOrCreate("AYUDA-SioNo", "AF4-SioNo", "vw_AYUDA_SIONO", "VALOR", "VALOR", "DESCRIPCION", "DESCRIPCION");
            var book = new LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_Book().GetBook(CLS_gTipoComprobante.BookName);
            if (book != null)
            {
                SqlHelper.ExecuteNonQuery($"CREATE OR ALTER VIEW dbo.vw_AYUDA_TIPOCOMPROBANTE_IE AS SELECT Nombre, Descripcion FROM [{book.HeaderTableName}] WHERE NUM_DOC > 0 AND Nombre IN ('Ingreso', 'Egreso')", Books.System);
                Helps.GetOrCreate("AYUDA-gTipoComprobanteFiltradoIE", "AF4-" + book.Id + "FiltradoIE", "vw_AYUDA_TIPOCOMPROBANTE_IE", "TIPO", "Nombre", "DESCRIPCION", "Descripcion");
            }
        }
    }
}
