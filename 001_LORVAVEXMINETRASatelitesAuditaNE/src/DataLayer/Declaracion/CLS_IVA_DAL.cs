/*
 * Data access for IVA (VAT) reports and CFDI exports on SQL Server. Report methods build an "EXEC
 * usp_RPT_..." string and pass it to query helpers that run it in a transaction. The helpers take
 * one of two forms: one opens its own connection and commits, the other runs on a connection and
 * transaction the caller owns. All of them share ConnectionString and TimeoutQuery. Other methods
 * check or drop tables, rewrite the data sources of a stored dashboard XML, and export CFDI XML
 * from GMAESTRASAT into folders in batches, reporting progress through Callback.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BackgroundTask2;
using LORVAVEX.PROCNASA;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.IO;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using Org.BouncyCastle.Bcpg;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Declaracion
{
    /// <summary>
    /// Every public method catches failures and rethrows a new Exception whose message is prefixed
    /// with "ClassName.MethodName: ". Nested calls therefore stack prefixes, e.g.
    /// "CLS_IVA_DAL.GetSummaryPerMonth: CLS_IVA_DAL.GetDatatableWithTransaction: &lt;SQL
    /// message&gt;". The new exception carries the message text only.
    /// </summary>
    public class CLS_IVA_DAL
    {
        #region Declaracion IVA report names

        public const string ReportNameIVAMaster = "GET_IVA_CALCULO_MASTER";
        public const string ReportNameSummaryPerMonth = "GET_IVA_CALCULO_RESUMEN_MENSUAL";
        public const string ReportNameDetailPerTaxes = "GET_IVA_CALCULO_DETALLE_IMPUESTOS";
        public const string ReportNameSummaryPerMonthGrouped = "GET_IVA_CALCULO_RESUMEN_MENSUAL_GROUPING";
        public const string ReportNameDetailPerTaxesGrouped = "GET_IVA_CALCULO_DETALLE_IMPUESTOS_GROUPING";
        public const string ReportNameDetailPerCFDI = "GET_IVA_CALCULO_DETALLE_CFDI";
        public const string ReportNameDetailCFDIStructure = "GET_IVA_CFDI_STRUCTURE";
        #endregion

        /// <summary>
        /// Filled by the constructor from the global configuration and read by every query helper
        /// when it opens a connection; setting it later redirects all later calls.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// The getter returns true and the setter discards its value, so assigning false has no
        /// effect and the '!' prefix in the master calls is never added.
        /// </summary>
        public bool IsRoundedSAT { get => true; set { } } // Deshabilitado hasta que el SAT proporcione el ajuste, cuando Verdad se utilizarán los montos con el redondeo del SAT

        /// <summary>
        /// Optional progress sink; when null, no LOADING or DONE events are raised.
        /// </summary>
        public CLS_BackgroundCallBack Callback { get; set; } = null;

        /// <summary>
        /// Seconds applied as the command timeout when greater than zero; zero or a negative value
        /// leaves the ADO.NET default of 30 seconds.
        /// </summary>
        public int TimeoutQuery { get; set; }

        /// <summary>
        /// ConnectionString is still empty when the constructor runs, so the first test comes down
        /// to whether GLOBAL.CONFIG has a non-empty SystemConnectionString. Without one,
        /// construction fails.
        /// </summary>
        public CLS_IVA_DAL()
        {
            try
            {
                if (string.IsNullOrEmpty(ConnectionString) && (GLOBAL.CONFIG != null && !string.IsNullOrEmpty(GLOBAL.CONFIG.SystemConnectionString))) ConnectionString = GLOBAL.CONFIG.SystemConnectionString;
                if (string.IsNullOrEmpty(ConnectionString)) throw new Exception("La cadena de conexión es inválida");
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }

        public int StartProcessIVA(DateTime InitDate, DateTime EndDate)
        {
            try
            {
                if (InitDate > EndDate) throw new Exception("La fecha inicial no puede ser mayor a la fecha final...");
                var auxRounded = string.Empty;
                if(!IsRoundedSAT) auxRounded+= '!';
                return GetNonQueryWithTransaction(string.Format("EXEC usp_RPT_{0} '{1:yyyy-MM-dd}', '{2:yyyy-MM-dd}', '{3}TODOS'", ReportNameIVAMaster, InitDate, EndDate, auxRounded));
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }

        /// <summary>
        /// Same master procedure and date check as StartProcessIVA, but in "RESUMEN" mode, and the
        /// first result set is returned as a table.
        /// </summary>
        public DataTable GetSummaryPerMonth(DateTime InitDate, DateTime EndDate)
        {
            try
            {
                if (InitDate > EndDate) throw new Exception("La fecha inicial no puede ser mayor a la fecha final...");
                var auxRounded = string.Empty;
                if(!IsRoundedSAT) auxRounded+= '!';
                return GetDatatableWithTransaction(string.Format("EXEC usp_RPT_{0} '{1:yyyy-MM-dd}', '{2:yyyy-MM-dd}', '{3}RESUMEN'", ReportNameIVAMaster, InitDate, EndDate,auxRounded));
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Reads stored monthly summary rows for one calendar year; the year is written unquoted as
        /// an integer argument.
        /// </summary>
        public DataTable GetStoredSummaryPerMonth(int year)
        {
            try
            {
                return GetDatatableWithTransaction(string.Format("EXEC usp_RPT_{0} {1}", ReportNameSummaryPerMonth, year));
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Grouped variant of the yearly monthly summary; same single integer argument.
        /// </summary>
        public DataTable GetStoredSummaryPerMonthGrouped(int year)
        {
            try
            {
                return GetDatatableWithTransaction(string.Format("EXEC usp_RPT_{0} {1}", ReportNameSummaryPerMonthGrouped, year));
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Master procedure in "DETALLE" mode over the given date range, returning the first result
        /// set.
        /// </summary>
        public DataTable GetDetailPerTaxes(DateTime InitDate, DateTime EndDate)
        {
            try
            {
                if (InitDate > EndDate) throw new Exception("La fecha inicial no puede ser mayor a la fecha final...");
                var auxRounded=string.Empty;
                if(!IsRoundedSAT) auxRounded+= '!';
                return GetDatatableWithTransaction(string.Format("EXEC usp_RPT_{0} '{1:yyyy-MM-dd}', '{2:yyyy-MM-dd}', '{3}DETALLE'", ReportNameIVAMaster, InitDate, EndDate,auxRounded));
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Stored tax detail for one year and month, passed as two unquoted integers in that order.
        /// </summary>
        public DataTable GetStoredDetailPerTaxes(int year, int month)
        {
            try
            {
                return GetDatatableWithTransaction(string.Format("EXEC usp_RPT_{0} {1}, {2}", ReportNameDetailPerTaxes, year, month));
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Grouped variant of the stored tax detail; takes the same year, month arguments.
        /// </summary>
        public DataTable GetStoredDetailPerTaxesGrouped(int year, int month)
        {
            try
            {
                return GetDatatableWithTransaction(string.Format("EXEC usp_RPT_{0} {1}, {2}", ReportNameDetailPerTaxesGrouped, year, month));
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Master procedure in "CFDI" mode over the given date range.
        /// </summary>
        public DataTable GetDetailPerCFDI(DateTime InitDate, DateTime EndDate)
        {
            try
            {
                if (InitDate > EndDate) throw new Exception("La fecha inicial no puede ser mayor a la fecha final...");
                var auxRounded=string.Empty;
                if(!IsRoundedSAT) auxRounded+= '!';
                return GetDatatableWithTransaction(string.Format("EXEC usp_RPT_{0} '{1:yyyy-MM-dd}', '{2:yyyy-MM-dd}', '{3}CFDI'", ReportNameIVAMaster, InitDate, EndDate,auxRounded));
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Calls the per-CFDI detail procedure with only the two quoted dates; it has no mode
        /// argument and no rounding prefix.
        /// </summary>
        public DataTable GetStoredDetailPerCFDI(DateTime InitDate, DateTime EndDate)
        {
            try
            {
                if (InitDate > EndDate) throw new Exception("La fecha inicial no puede ser mayor a la fecha final...");
                return GetDatatableWithTransaction(string.Format("EXEC usp_RPT_{0} '{1:yyyy-MM-dd}', '{2:yyyy-MM-dd}'", ReportNameDetailPerCFDI, InitDate, EndDate));
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Runs the structure procedure with no arguments; its result describes the per-CFDI
        /// layout.
        /// </summary>
        public DataTable GetStructureDetailPerCFDI()
        {
            try
            {
                return GetDatatableWithTransaction("EXEC usp_RPT_GET_IVA_CFDI_STRUCTURE");
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }

        #region Public Methods CRUD

        /// <summary>
        /// Both TRUNCATE statements run as one batch inside one transaction, so if the second fails
        /// the rollback also undoes the first.
        /// </summary>
        public int CleanPortalSync()
        {
            try
            {
                StringBuilder query = new StringBuilder();
                query.AppendLine("TRUNCATE TABLE VisoresSAT_ENC ");
                query.AppendLine("TRUNCATE TABLE VisoresSATData_ENC ");
                return GetNonQueryWithTransaction(query.ToString());
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Drops the table only when it exists as a user table ('U') and the named column is
        /// missing. COL_LENGTH gives NULL for a missing column.
        /// </summary>
        public int DropTableIfNotExistColumn(string tableName, string columnNameToCheck)
        {
            try
            {
                // Both names go inside single-quoted SQL literals, so embedded quotes are doubled
                // first.
                var table = EscapeSqlText(tableName);
                var column = EscapeSqlText(columnNameToCheck);
                StringBuilder query = new StringBuilder();
                // The DROP is built as dynamic SQL from the schema and name that OBJECT_ID
                // resolved, each wrapped in QUOTENAME, so the statement names the object that was
                // actually found.
                query.AppendLine("IF COL_LENGTH('" + table + "', '" + column + "') IS NULL AND OBJECT_ID('" + table + "', 'U') IS NOT NULL BEGIN DECLARE @SQL NVARCHAR(MAX) = N'DROP TABLE ' + QUOTENAME(OBJECT_SCHEMA_NAME(OBJECT_ID('" + table + "', 'U'))) + N'.' + QUOTENAME(OBJECT_NAME(OBJECT_ID('" + table + "', 'U'))); EXEC(@SQL) END");
                return GetNonQueryWithTransaction(query.ToString());
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Returns true only when the user table exists and has the column; a missing table or
        /// column yields false.
        /// </summary>
        public bool CheckIfExistColumn(string tableName, string columnNameToCheck)
        {
            try
            {
                var table = EscapeSqlText(tableName);
                var column = EscapeSqlText(columnNameToCheck);
                StringBuilder query = new StringBuilder();
                query.AppendLine("DECLARE @RESULT INT = 0");
                query.AppendLine("IF COL_LENGTH('" + table + "', '" + column + "') IS NOT NULL AND OBJECT_ID('" + table + "', 'U') IS NOT NULL BEGIN SET @RESULT = 1 END");
                query.AppendLine("SELECT @RESULT [RESULT]");
                // The batch always selects @RESULT, so the scalar is 0 or 1 and the string
                // comparison decides the result.
                return GetScalarWithTransaction(query.ToString()).ToString() == "1";
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Drops a user table if OBJECT_ID finds it, using the same resolved schema and name as
        /// DropTableIfNotExistColumn; a missing table is a no-op.
        /// </summary>
        public int DropTable(string tableName)
        {
            try
            {
                var table = EscapeSqlText(tableName);
                StringBuilder query = new StringBuilder();
                query.AppendLine("IF OBJECT_ID('" + table + "', 'U') IS NOT NULL BEGIN DECLARE @SQL NVARCHAR(MAX) = N'DROP TABLE ' + QUOTENAME(OBJECT_SCHEMA_NAME(OBJECT_ID('" + table + "', 'U'))) + N'.' + QUOTENAME(OBJECT_NAME(OBJECT_ID('" + table + "', 'U'))); EXEC(@SQL) END");
                return GetNonQueryWithTransaction(query.ToString());
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a SQL string literal, e.g. a'b
        /// becomes a''b. Null becomes an empty string.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
        #endregion

        #region Public Methods Query
        /// <summary>
        /// Self-contained read: opens a new connection, starts a transaction, loads the reader into
        /// a new DataTable, then commits. Only the first result set goes into the table.
        /// </summary>
        public DataTable GetDatatableWithTransaction(string query)
        {
            SqlTransaction tran = null;
            try
            {
                DataTable dt = new DataTable();
                SqlConnection conn = new SqlConnection(ConnectionString);
                conn.Open();
                tran = conn.BeginTransaction();
                //Para agregar timeout a un query.
                SqlCommand myCommand = new SqlCommand(query, conn) { Transaction = tran };
                // The timeout is set before execution, since CommandTimeout applies when the
                // command is run.
                if (TimeoutQuery > 0) myCommand.CommandTimeout = TimeoutQuery;
                SqlDataReader reader = myCommand.ExecuteReader();
                dt.Load(reader);
                tran.Commit();
                myCommand.Dispose();
                reader.Close();
                conn.Close();
                return dt;
            }
            catch (Exception ex)
            {
                // tran is null when the connection or transaction could not be started, so
                // rollback runs only once a transaction exists.
                if (tran != null) tran.Rollback();
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Runs on a connection and transaction the caller opened; nothing is committed or closed
        /// here, so several calls can share one unit of work. On failure it rolls back the caller's
        /// transaction before rethrowing, so the caller cannot keep using that transaction
        /// afterwards.
        /// </summary>
        public DataTable GetDatatableWithTransaction(string query, SqlTransaction transaction, SqlConnection connection)
        {
            try
            {
                DataTable dt = new DataTable();
                //Para agregar timeout a un query.
                SqlCommand myCommand = new SqlCommand(query, connection) { Transaction = transaction };
                if (TimeoutQuery > 0) myCommand.CommandTimeout = TimeoutQuery;
                SqlDataReader reader = myCommand.ExecuteReader();
                dt.Load(reader);
                myCommand.Dispose();
                reader.Close();
                return dt;
            }
            catch (Exception ex)
            {
                if (transaction != null) transaction.Rollback();
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Self-contained command: own connection and transaction, committed on success; returns
        /// the row count from ExecuteNonQuery, which is -1 for statements that report no rows.
        /// </summary>
        public int GetNonQueryWithTransaction(string query)
        {
            SqlTransaction tran = null;
            try
            {
                SqlConnection conn = new SqlConnection(ConnectionString);
                conn.Open();
                tran = conn.BeginTransaction();
                //Para agregar timeout a un query.
                SqlCommand myCommand = new SqlCommand(query, conn) { Transaction = tran };
                if (TimeoutQuery > 0) myCommand.CommandTimeout = TimeoutQuery;
                int affectedRows = myCommand.ExecuteNonQuery();
                tran.Commit();
                myCommand.Dispose();
                conn.Close();
                return affectedRows;
            }
            catch (Exception ex)
            {
                if (tran != null) tran.Rollback();
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Shared-transaction form of the non-query helper. The caller commits or closes, and a
        /// failure rolls back the caller's transaction.
        /// </summary>
        public int GetNonQueryWithTransaction(string query, SqlTransaction transaction, SqlConnection connection)
        {
            try
            {
                //Para agregar timeout a un query.
                SqlCommand myCommand = new SqlCommand(query, connection) { Transaction = transaction };
                if (TimeoutQuery > 0) myCommand.CommandTimeout = TimeoutQuery;
                int affectedRows = myCommand.ExecuteNonQuery();
                myCommand.Dispose();
                return affectedRows;
            }
            catch (Exception ex)
            {
                if (transaction != null) transaction.Rollback();
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Self-contained scalar read: returns the first column of the first row, or null when
        /// there are no rows, after committing its own transaction.
        /// </summary>
        public object GetScalarWithTransaction(string query)
        {
            SqlTransaction tran = null;
            try
            {
                SqlConnection conn = new SqlConnection(ConnectionString);
                conn.Open();
                tran = conn.BeginTransaction();
                //Para agregar timeout a un query.
                SqlCommand myCommand = new SqlCommand(query, conn) { Transaction = tran };
                if (TimeoutQuery > 0) myCommand.CommandTimeout = TimeoutQuery;
                object obj = myCommand.ExecuteScalar();
                tran.Commit();
                myCommand.Dispose();
                conn.Close();
                return obj;
            }
            catch (Exception ex)
            {
                if (tran != null) tran.Rollback();
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// Shared-transaction form of the scalar helper; same ownership and rollback rule as the
        /// other shared overloads.
        /// </summary>
        public object GetScalarWithTransaction(string query, SqlTransaction transaction, SqlConnection connection)
        {
            try
            {
                //Para agregar timeout a un query.
                SqlCommand myCommand = new SqlCommand(query, connection) { Transaction = transaction };
                if (TimeoutQuery > 0) myCommand.CommandTimeout = TimeoutQuery;
                object obj = myCommand.ExecuteScalar();
                myCommand.Dispose();
                return obj;
            }
            catch (Exception ex)
            {
                if (transaction != null) transaction.Rollback();
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        #endregion

        #region To XML

        /// <summary>
        /// Looks up stored dashboard definitions by name and returns the XML content of the first
        /// match; no match is an error.
        /// </summary>
        public string GetDashboardXML(string dashboardName)
        {
            try
            {
                var dashboardItem = new CLS_DashboardDAL().FindBy(new CLS_DashboardInfo() { Name = dashboardName }).FirstOrDefault();
                if (dashboardItem == null) throw new Exception("Verifica que el contenido diseñado exista...");
                return dashboardItem.XMLContent;
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }

        /// <summary>
        /// Rewrites a dashboard's XML so it reads from report-specific data sources. The order of
        /// steps matters: query names and calculated fields are collected before the DataSources
        /// element is emptied. New sources are inserted with their calculated fields, old
        /// DataSource references are renamed, and DataMember attributes naming the removed queries
        /// are stripped.
        /// </summary>
        public string UpdateDashboardDataSources(string dashboardXML, List<ReplaceDataSource> replaceDataSources, List<XElement> newDataSourcesXML)
        {
            try
            {
                XmlDocument dataPackage = new XmlDocument();
                // With no resolver, the parser does not fetch external entities or DTDs named in
                // the XML.
                dataPackage.XmlResolver = null;
                dataPackage.LoadXml(dashboardXML);

                //Eliminación de data sources principales, si no se reemplaza se deben de eliminar de lo contrario envía abortNotResolvedError()
                XmlNodeList listQueries = dataPackage.DocumentElement.SelectNodes("//Query");
                // Collects the Name attribute of every Query element anywhere in the document;
                // these names are later removed from DataMember attributes.
                List<string> listToRemove = new List<string>();
                if (listQueries.Count > 0)
                {
                    for (int i = 0; i < listQueries.Count; i++)
                    {
                        listToRemove.Add(listQueries.Item(i).Attributes.GetNamedItem("Name").Value);
                    }
                }

                //Migración de los campos calculados, obedece a los data sources principales, por lo que si estos se eliminan la información se perdería
                XmlNodeList listCalculatedFields = dataPackage.DocumentElement.SelectNodes("//CalculatedField");
                // Each entry is stored as "ComponentName|calculated field XML", where
                // ComponentName comes from the field's grandparent element (its owning data
                // source). The entries are later matched to new sources by that owner name.
                List<string> listAllCalculatedFields = new List<string>();
                if (listCalculatedFields.Count > 0)
                {
                    for (int i = 0; i < listCalculatedFields.Count; i++)
                    {
                        listAllCalculatedFields.Add(listCalculatedFields.Item(i).ParentNode.ParentNode.Attributes.GetNamedItem("ComponentName").Value + "|" + listCalculatedFields.Item(i).OuterXml);
                    }
                }

                // Empties only the first DataSources element, removing its children and
                // attributes. The literal "<DataSources></DataSources>" replacement below depends
                // on how this emptied element serializes.
                dataPackage.DocumentElement.SelectNodes("//DataSources").Item(0).RemoveAll();
                dashboardXML = dataPackage.OuterXml;
                // Starts as null; concatenating strings onto null behaves like concatenating onto
                // an empty string, so with no new sources the DataSources element stays empty.
                var newDataSourceRow = (string)null;

                //Adición de data sources personalizados por reportes
                if (newDataSourcesXML != null && newDataSourcesXML.Count > 0)
                {
                    foreach (var item in newDataSourcesXML)
                    {
                        //Agregar calculated fields al data source correspondiente
                        var dsName = item.Attributes().Where(a => a.Name == "ComponentName").First().Value;
                        dsName = replaceDataSources.Where(a => a.NewDataSource == dsName).First().OldDataSource;
                        // Splits each entry at '|' back into owner and XML, keeps those owned by
                        // the old source name, and joins their XML with no separator.
                        var aux_listCalculatedFields = string.Join("", listAllCalculatedFields.Select(x => new { ds = x.Split('|').First(), txt = x.Split('|').Last() }).ToList().Where(x => x.ds == dsName).Select(x => x.txt));
                        // $& re-inserts the matched closing tag, so the calculated fields end up
                        // inside the ObjectDataSource element just before it closes. Every closing
                        // tag in the item's text gets them.
                        newDataSourceRow += Regex.Replace(item.ToString(), "</ObjectDataSource>", "<CalculatedFields>" + aux_listCalculatedFields + "</CalculatedFields>$&");
                    }
                }
                // All rebuilt sources are placed inside the emptied DataSources element in a
                // single replacement.
                dashboardXML = dashboardXML.Replace("<DataSources></DataSources>", "<DataSources>" + newDataSourceRow + "</DataSources>");

                //Reemplazo del DataSource
                if (replaceDataSources.Count > 0)
                {
                    foreach (var item in replaceDataSources)
                    {
                        // Renames every DataSource="old" attribute in the whole text to the new
                        // name; the old name is used as a regex pattern.
                        dashboardXML = Regex.Replace(dashboardXML, "DataSource=\"" + item.OldDataSource + "\"", "DataSource=\"" + item.NewDataSource + "\"");
                    }
                }

                //Eliminación de data members que usaban data sources principales
                if (listToRemove.Count > 0)
                {
                    foreach (var item in listToRemove)
                    {
                        // Removes DataMember attributes naming one of the original queries, since
                        // those queries are no longer in the dashboard.
                        dashboardXML = Regex.Replace(dashboardXML, "DataMember=\"" + item + "\"", "");
                    }
                }

                return dashboardXML;
            }
            catch (Exception ex)
            {
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }
        #endregion

        #region Export process

        public Task ExportPDF(List<string> uuids, string saveTo)
        {
            try
            {
                return Task.Run(() =>
                {

                });
            }
            catch (Exception ex)
            {
                if (Callback != null) Callback.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "DONE" });
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }

        #region Export XML

        /// <summary>
        /// The member name is used verbatim as a column name in both the temporary table and the
        /// GMAESTRASAT join, so each member must match a GMAESTRASAT column.
        /// </summary>
        public enum ColumnBy : ushort
        {
            NUM_DOC,
            UUIDSAT
        }

        /// <summary>
        /// Exports stored CFDI XML for the given document numbers or UUIDs into saveTo. The
        /// connection and transaction are opened on the calling thread, before the Task is
        /// returned, so a connection failure surfaces in this method's catch. The batches then run
        /// in the background task on that one transaction.
        /// </summary>
        public Task ExportXML(List<string> data, string saveTo, ColumnBy columnBy)
        {
            try
            {
                // Empty or null input and an empty target path fail before any folder or
                // connection is created.
                if (data == null || data.Count == 0) throw new Exception("No hay elementos a exportar");
                if (string.IsNullOrEmpty(saveTo)) throw new Exception("Ruta no válida '" + saveTo + "'");
                if (Callback != null) Callback.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "LOADING", MssgDet = string.Format("Iniciando la exportación de XML's | Total: {0}", data.Count), MssgGral = "Por favor espere..." });

                //Sub folders
                var subfolderAcreIngreso = Path.Combine(saveTo, string.Format("Acreditable{0}Ingreso", Path.DirectorySeparatorChar));
                var subfolderAcrePago = Path.Combine(saveTo, string.Format("Acreditable{0}Pago", Path.DirectorySeparatorChar));
                var subfolderAcargoIngreso = Path.Combine(saveTo, string.Format("A Cargo{0}Ingreso", Path.DirectorySeparatorChar));
                var subfolderAcargoPago = Path.Combine(saveTo, string.Format("A Cargo{0}Pago", Path.DirectorySeparatorChar));

                if (!Directory.Exists(subfolderAcreIngreso)) Directory.CreateDirectory(subfolderAcreIngreso);
                if (!Directory.Exists(subfolderAcrePago)) Directory.CreateDirectory(subfolderAcrePago);
                if (!Directory.Exists(subfolderAcargoIngreso)) Directory.CreateDirectory(subfolderAcargoIngreso);
                if (!Directory.Exists(subfolderAcargoPago)) Directory.CreateDirectory(subfolderAcargoPago);
                DataTable dtXML = null;
                DataTable dtData = null;
                // Lookup batch size. For 12000 values, batches are flushed after items 5000, 10000
                // and 12000, the last by the count check.
                const int MAX_XML_TO_PROCESS = 5000;
                StreamWriter smWriter = null;
                string currentFilePathXML = null;
                string currentSplash = null;

                // One connection and one transaction serve every batch; they are committed and
                // closed only after the last batch.
                var connection = new SqlConnection(ConnectionString);
                connection.Open();
                var transaction = connection.BeginTransaction();

                return Task.Run(() =>
                {
                    //Preparar la data de a cuerdo a los documentos a buscar
                    dtData = new DataTable();
                    // Staging table with one string column named after columnBy, matching the
                    // temporary table column for SqlBulkCopy.
                    dtData.Columns.Add(columnBy.ToString(), typeof(string));
                    for (var x = 0; x < data.Count; x++)
                    {
                        // The assignment expression inside the array evaluates to data[x], so the
                        // added row holds that value; the row from NewRow is not the one added.
                        dtData.Rows.Add(new object[] { dtData.NewRow()[columnBy.ToString()] = data[x] });
                        if (Callback != null) Callback.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "LOADING", MssgDet = string.Format("{0}: {1}", columnBy, data[x]), MssgGral = "Por favor espere..." });
                        // Flushes when a full batch has accumulated or the last item has been
                        // staged.
                        if ((x + 1) % MAX_XML_TO_PROCESS == 0 || (x + 1) == data.Count)
                        {
                            // NUM_DOC values are staged as INT and UUIDs as NVARCHAR(60). The UUID
                            // column has an explicit case-insensitive collation, so the join
                            // compares without regard to letter case.
                            GetNonQueryWithTransaction(string.Format("CREATE TABLE #CFDI_TO_SAVE ({0} {1})", columnBy, columnBy == ColumnBy.NUM_DOC ? "INT" : "NVARCHAR(60) COLLATE SQL_LATIN1_GENERAL_CP1_CI_AS"), transaction, connection);
                            using (var bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.Default, transaction)) { bulkCopy.DestinationTableName = "#CFDI_TO_SAVE"; bulkCopy.WriteToServer(dtData); }
                            // Clearing after the bulk copy lets the next batch start empty even if
                            // this batch finds no XML.
                            dtData.Clear();
                            if (Callback != null) Callback.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "LOADING", MssgDet = "Obteniendo XML's por lote", MssgGral = "Por favor espere..." });
                            // Year and month come from the billing date for INGRESO and the
                            // payment date for PAGO. Origin maps CLIENTES to 1 and PROVEEDORES to
                            // 2, type maps INGRESO to 1 and PAGO to 2, and anything else becomes
                            // 0. UUIDs are lowercased, which gives lowercase file names.
                            string query = @"SELECT LOWER(GM.UUIDSAT) [UUID]
                                            , GM.XMLSAT [XML]
                                            , CASE WHEN GM.TIPOCOMPROBANTESAT = 'INGRESO' THEN YEAR(GM.FECHAFACTURACIONSAT) WHEN GM.TIPOCOMPROBANTESAT = 'PAGO' THEN YEAR(GM.FECHAPAGOSAT) ELSE 0 END [ANIO]
                                            , CASE WHEN GM.TIPOCOMPROBANTESAT = 'INGRESO' THEN MONTH(GM.FECHAFACTURACIONSAT) WHEN GM.TIPOCOMPROBANTESAT = 'PAGO' THEN MONTH(GM.FECHAPAGOSAT) ELSE 0 END [MES_ID]
                                            , CASE WHEN GM.ORIGENSAT = 'CLIENTES' THEN 1 WHEN GM.ORIGENSAT = 'PROVEEDORES' THEN 2 ELSE 0 END [CFDI_ORIGEN]
                                            , CASE WHEN GM.TIPOCOMPROBANTESAT = 'INGRESO' THEN 1 WHEN GM.TIPOCOMPROBANTESAT = 'PAGO' THEN 2 ELSE 0 END [CFDI_TIPO]
                                            FROM #CFDI_TO_SAVE CTS "
                                         + string.Format("INNER JOIN GMAESTRASAT GM ON GM.{0} = CTS.{1} ", columnBy, columnBy) +
                                        @"WHERE GM.NUM_DOC > 0 AND GM.XMLSAT IS NOT NULL DROP TABLE #CFDI_TO_SAVE ";
                            // The query ends by dropping #CFDI_TO_SAVE, so the next batch can
                            // create it again on the same connection.
                            dtXML = GetDatatableWithTransaction(query, transaction, connection);

                            // A batch with no matching stored XML skips straight to the next item;
                            // nothing is written.
                            if (dtXML.Rows.Count == 0) continue;

                            //Generar folders por cada grupo                        
                            foreach (var item in dtXML.Rows.OfType<DataRow>().Select(x => new { Anio = x["ANIO"].ToString(), Mes = x["MES_ID"].ToString(), CfdiTipo = x["CFDI_TIPO"].ToString(), CfdiOrigen = x["CFDI_ORIGEN"].ToString() }).Distinct().ToList())
                            {
                                // Origin 1 goes under "A Cargo" and origin 2 under "Acreditable";
                                // type 1 is Ingreso and type 2 is Pago. Months are unpadded, e.g.
                                // month 3 becomes folder "3".
                                if (item.CfdiOrigen == "1" && item.CfdiTipo == "1" && !Directory.Exists(Path.Combine(subfolderAcargoIngreso, item.Anio, item.Mes))) Directory.CreateDirectory(Path.Combine(subfolderAcargoIngreso, item.Anio, item.Mes));
                                if (item.CfdiOrigen == "1" && item.CfdiTipo == "2" && !Directory.Exists(Path.Combine(subfolderAcargoPago, item.Anio, item.Mes))) Directory.CreateDirectory(Path.Combine(subfolderAcargoPago, item.Anio, item.Mes));
                                if (item.CfdiOrigen == "2" && item.CfdiTipo == "1" && !Directory.Exists(Path.Combine(subfolderAcreIngreso, item.Anio, item.Mes))) Directory.CreateDirectory(Path.Combine(subfolderAcreIngreso, item.Anio, item.Mes));
                                if (item.CfdiOrigen == "2" && item.CfdiTipo == "2" && !Directory.Exists(Path.Combine(subfolderAcrePago, item.Anio, item.Mes))) Directory.CreateDirectory(Path.Combine(subfolderAcrePago, item.Anio, item.Mes));
                            }

                            foreach (DataRow item in dtXML.Rows)
                            {
                                // The target path is chosen from the same origin/type pairs used
                                // to create the folders above, so the directory already exists
                                // when the file is opened. A row of any other origin/type has no
                                // folder and is skipped, rather than overwriting the previous file.
                                currentFilePathXML = null;
                                if (int.Parse(item["CFDI_ORIGEN"].ToString()) == 1 && int.Parse(item["CFDI_TIPO"].ToString()) == 1) { currentSplash = string.Format("Guardando XML A cargo | Ingreso | {0}", item["UUID"]); currentFilePathXML = Path.Combine(subfolderAcargoIngreso, item["ANIO"].ToString(), item["MES_ID"].ToString(), string.Format("{0}.xml", item["UUID"])); }
                                if (int.Parse(item["CFDI_ORIGEN"].ToString()) == 1 && int.Parse(item["CFDI_TIPO"].ToString()) == 2) { currentSplash = string.Format("Guardando XML A cargo | Pago | {0}", item["UUID"]); currentFilePathXML = Path.Combine(subfolderAcargoPago, item["ANIO"].ToString(), item["MES_ID"].ToString(), string.Format("{0}.xml", item["UUID"])); }
                                if (int.Parse(item["CFDI_ORIGEN"].ToString()) == 2 && int.Parse(item["CFDI_TIPO"].ToString()) == 1) { currentSplash = string.Format("Guardando XML Acreditable | Ingreso | {0}", item["UUID"]); currentFilePathXML = Path.Combine(subfolderAcreIngreso, item["ANIO"].ToString(), item["MES_ID"].ToString(), string.Format("{0}.xml", item["UUID"])); }
                                if (int.Parse(item["CFDI_ORIGEN"].ToString()) == 2 && int.Parse(item["CFDI_TIPO"].ToString()) == 2) { currentSplash = string.Format("Guardando XML Acreditable | Pago | {0}", item["UUID"]); currentFilePathXML = Path.Combine(subfolderAcrePago, item["ANIO"].ToString(), item["MES_ID"].ToString(), string.Format("{0}.xml", item["UUID"])); }

                                if (currentFilePathXML == null) continue;
                                if (Callback != null) Callback.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "LOADING", MssgDet = currentSplash, MssgGral = "Por favor espere..." });

                                //Generar archivo XML
                                using (smWriter = new StreamWriter(currentFilePathXML))
                                {
                                    smWriter.Write(item["XML"].ToString());
                                    smWriter.Close();
                                }
                            }
                        }
                    }
                    // DONE is raised once after every batch has been written, then the shared
                    // transaction is committed and the connection closed.
                    if (Callback != null) Callback.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "DONE" });
                    transaction.Commit();
                    connection.Close();
                    transaction.Dispose();
                });
            }
            catch (Exception ex)
            {
                // Reached only for failures before the Task is returned (validation, folder
                // creation, opening the connection). DONE is still raised so a listener waiting on
                // progress is released.
                if (Callback != null) Callback.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "DONE" });
                throw new Exception(GetType().Name + "." + MethodBase.GetCurrentMethod().Name + ": " + ex.Message + Environment.NewLine);
            }
        }


        #endregion
        #endregion

    }
}
