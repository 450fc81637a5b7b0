/*
 * Runs payment report queries. GetStoredProcedurePagAnt takes SQL text from a resource, puts the
 * year, month and two flag values into it, and executes it with SqlHelper on the stored connection
 * string. Numbers go in only when they are all digits, otherwise as NULL, and the flags are
 * upper-cased and quoted, with single quotes doubled.
 */
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.PROCNASA;
using LORVAVEX.PROCNASA.DataAccess;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;


namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.Pagos
{
    class CLS_RecepcionPagosDAO
    {
        private string m_ConnectionString;
        public string ConnectionString { get => m_ConnectionString; set => m_ConnectionString = value; }

        /// <summary>
        /// Takes the system connection string from GLOBAL.CONFIG when one is set; otherwise
        /// ConnectionString stays null until it is assigned.
        /// </summary>
        public CLS_RecepcionPagosDAO()
        {
            if (GLOBAL.CONFIG != null && !string.IsNullOrEmpty(GLOBAL.CONFIG.SystemConnectionString)){
                ConnectionString = GLOBAL.CONFIG.SystemConnectionString;
            }
        }

        /// <summary>
        /// Only a non-empty, digits-only string passes through: "12" stays 12, while "1a", "-1", ""
        /// or null become the SQL literal NULL.
        /// </summary>
        private static string SqlNumber(string value)
        {
            return !string.IsNullOrEmpty(value) && value.All(char.IsDigit) ? value : "NULL";
        }

        /// <summary>
        /// An rfcemisor longer than 10 characters selects the SP_RPT_PAGOSRECIBIDOSEXCEL_AUDITANET
        /// template, and any shorter one selects SP_RPT_PAGOSAUDITANET; rfcemisor itself is not put
        /// into the SQL. A null rfcemisor, porfechapago or vercancelados throws
        /// NullReferenceException, which is rethrown.
        /// </summary>
        public DataTable GetStoredProcedurePagAnt(string Anio, string Mes, string rfcemisor, string porfechapago, string vercancelados)
        {
            try
            {
                DataTable result;
                if (rfcemisor.Length > 10)
                {
                    result = null;
                    string SPName;
                    SPName = (Properties.Resources.SP_RPT_PAGOSRECIBIDOSEXCEL_AUDITANET.ToString());
                    
                    CLS_MAESTRA oMaestra = new CLS_MAESTRA()
                    {
                        ConnectionString = this.ConnectionString
                    };
                    SPName = SPName.Replace("@AN_ACT", SqlNumber(Anio));
                    SPName = SPName.Replace("@MES", SqlNumber(Mes));
                    // For example, porfechapago "si'n" becomes 'SI''N', a quoted SQL string with
                    // the quote doubled.
                    string porFechaPagoSql = "'" + porfechapago.ToUpper().Replace("'", "''") + "'";
                    string verCanceladosSql = "'" + vercancelados.ToUpper().Replace("'", "''") + "'";
                    // Both flags are replaced in one regex pass, so the text put in for
                    // @PORFECHAPAGO is never scanned again, even if it contains @VERCANCELADOS.
                    SPName = Regex.Replace(SPName, "@PORFECHAPAGO|@VERCANCELADOS", m => m.Value == "@PORFECHAPAGO" ? porFechaPagoSql : verCanceladosSql);
                    result = SqlHelper.ExecuteDatatable(SPName, this.ConnectionString);
                }
                else
                {
                    DataTable result2 = null;
                    string SPName2;
                   SPName2 = (Properties.Resources.SP_RPT_PAGOSAUDITANET.ToString());
                    
                    CLS_MAESTRA oMaestra3 = new CLS_MAESTRA()
                    {
                        ConnectionString = this.ConnectionString
                    };
                    // Same substitution as in the other branch, applied to the second template.
                    SPName2 = SPName2.Replace("@AN_ACT", SqlNumber(Anio));
                    SPName2 = SPName2.Replace("@MES", SqlNumber(Mes));
                    string porFechaPagoSql = "'" + porfechapago.ToUpper().Replace("'", "''") + "'";
                    string verCanceladosSql = "'" + vercancelados.ToUpper().Replace("'", "''") + "'";
                    SPName2 = Regex.Replace(SPName2, "@PORFECHAPAGO|@VERCANCELADOS", m => m.Value == "@PORFECHAPAGO" ? porFechaPagoSql : verCanceladosSql);
                    result2 = SqlHelper.ExecuteDatatable(SPName2, this.ConnectionString);
                    result = result2;
                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
