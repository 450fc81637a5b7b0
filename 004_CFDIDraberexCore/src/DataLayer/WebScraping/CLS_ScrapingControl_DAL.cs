/*
 * Tracks, per project, download method and day, how many items were downloaded and an availability
 * flag, in the gScrapingControl book. GetEntityObject returns a day's row together with its Id,
 * which Update needs to target that row. Insert and Update both write the same five fields built
 * by GetFieldValues through the eBOOK routines. The header table is resolved lazily through
 * CLS_MAESTRA and cached in HeaderTableName, which the reads and deletes embed in their SQL while
 * values go as parameters. DeleteHistoricalRegisters prunes old days, and failures are rethrown as
 * plain Exceptions prefixed with the method name.
 */
using CFDI.Draberex.Core.EntityObjects.Enums;
using CFDI.Draberex.Core.EntityObjects.WebScraping;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace CFDI.Draberex.Core.DataLayer.WebScraping
{
    /// <summary>
    /// Data access for the book of daily download counters, one row per project, download method
    /// and day. Values travel as parameters.
    /// </summary>
    public class CLS_ScrapingControl_DAL
    {
        public const string BookName = "gScrapingControl";
        /// <summary>
        /// Public and writable. An empty value means not yet resolved, and any non-blank value is
        /// used as the table name in SQL text without a further lookup.
        /// </summary>
        public string HeaderTableName = string.Empty;
        /// <summary>
        /// Seconds, used for both the SqlHelper query and the delete command.
        /// </summary>
        private readonly int CommandTimeOut = 900;
        private string _ConnectionString;

        public string ConnectionString
        {
            get { return _ConnectionString; }
            // Each assignment performs a database lookup with the new connection and replaces the
            // cached table name.
            set
            {
                _ConnectionString = value;
                HeaderTableName = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = _ConnectionString }.GetHeaderTableName(BookName);
            }
        }

        /// <summary>
        /// An empty or blank argument falls back to the system connection string from global
        /// configuration. The header table is resolved on first use.
        /// </summary>
        public CLS_ScrapingControl_DAL(string ConnectionString = "")
        {
            // Only the field is set here, so no database call happens until a method needs the
            // table.
            _ConnectionString = string.IsNullOrWhiteSpace(ConnectionString) ? LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString : ConnectionString;
        }

        private string GetHeaderTableName()
        {
            // Reassigning the current connection through the property triggers the lookup, only
            // while no name is cached.
            if (string.IsNullOrWhiteSpace(HeaderTableName))
                ConnectionString = _ConnectionString;
            // Fails with the book name instead of letting SQL run against an empty table name.
            if (string.IsNullOrWhiteSpace(HeaderTableName))
                throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}].", BookName));
            return HeaderTableName;
        }

        /// <summary>
        /// Id is not in the list. Update passes it separately to pick the row, and the boolean goes
        /// as "1"/"0" and the enum as its integer, matching how GetEntityObject reads them back.
        /// </summary>
        private List<CLS_FieldValues> GetFieldValues(CLS_ScrapingControl_Info ScrapingControl)
        {
            return new List<CLS_FieldValues>
            {
                new CLS_FieldValues(CLS_ScrapingControl_Info.FieldNames.ProjectId, ScrapingControl.ProjectId.ToString()),
                new CLS_FieldValues(CLS_ScrapingControl_Info.FieldNames.DownloadMethod, ((int)ScrapingControl.DownloadMethod).ToString()),
                new CLS_FieldValues(CLS_ScrapingControl_Info.FieldNames.CurrentDay, ScrapingControl.CurrentDay.ToString(), LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Date),
                new CLS_FieldValues(CLS_ScrapingControl_Info.FieldNames.TotalDownloaded, ScrapingControl.TotalDownloaded.ToString()),
                new CLS_FieldValues(CLS_ScrapingControl_Info.FieldNames.Available, ScrapingControl.Available ? "1" : "0")
            };
        }

        public int Insert(CLS_ScrapingControl_Info ScrapingControl)
        {
            try
            {
                List<CLS_FieldValues> Header = GetFieldValues(ScrapingControl);
                // Called for its check only, so a missing header table surfaces with the
                // book-named message.
                GetHeaderTableName();
                return LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.Functions.InsertinBook(BookName, Header, null, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Insert: " + ex.Message);
            }
        }

        public int Update(CLS_ScrapingControl_Info ScrapingControl)
        {
            try
            {
                List<CLS_FieldValues> Header = GetFieldValues(ScrapingControl);
                GetHeaderTableName();
                // The row to overwrite is chosen by ScrapingControl.Id, such as the one
                // GetEntityObject filled in, and all five fields are sent whether changed or not.
                return LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.Functions.UpdateinBook(BookName, Header, null, ScrapingControl.Id, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Update: " + ex.Message);
            }
        }

        /// <summary>
        /// The live row of the given project, method and day, or null.
        /// </summary>
        public CLS_ScrapingControl_Info GetEntityObject(int projectId, DownloadMethod downloadMethod, DateTime currentDay)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                // TOP 1 with the ordering below returns a single row even when several live rows
                // share the key.
                sql.AppendLine("SELECT TOP 1 * FROM " + GetHeaderTableName());
                sql.AppendLine("WHERE NUM_DOC > 0 AND " + CLS_ScrapingControl_Info.FieldNames.ProjectId + " = @ProjectId");
                sql.AppendLine("AND " + CLS_ScrapingControl_Info.FieldNames.DownloadMethod + " = @DownloadMethod");
                // Both sides are cast to DATE, so time of day is ignored: a row stored at 18:30
                // matches a call passing 09:00 of the same day.
                sql.AppendLine("AND CONVERT(DATE, " + CLS_ScrapingControl_Info.FieldNames.CurrentDay + ") = CONVERT(DATE, @CurrentDay)");
                // With more than one live row for the key, the one with the highest NUM_DOC wins.
                sql.AppendLine("ORDER BY NUM_DOC DESC");
                Hashtable parametros = new Hashtable();
                parametros.Add("@ProjectId", projectId);
                parametros.Add("@DownloadMethod", (int)downloadMethod);
                // The time is stripped before sending, on top of the CONVERT done on the server.
                parametros.Add("@CurrentDay", currentDay.Date);
                DataTable dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), parametros, ConnectionString, CommandTimeOut);
                // Null means there is no live row yet for that project, method and day.
                if (dt == null || dt.Rows.Count == 0)
                    return null;

                DataRow row = dt.Rows[0];
                CLS_ScrapingControl_Info entity = new CLS_ScrapingControl_Info();
                // Each column must exist in the row. A DBNull column keeps the default of a new
                // CLS_ScrapingControl_Info.
                if (row[CLS_ScrapingControl_Info.FieldNames.Id] != DBNull.Value) { entity.Id = Convert.ToInt32(row[CLS_ScrapingControl_Info.FieldNames.Id]); }
                if (row[CLS_ScrapingControl_Info.FieldNames.ProjectId] != DBNull.Value) { entity.ProjectId = Convert.ToInt32(row[CLS_ScrapingControl_Info.FieldNames.ProjectId]); }
                if (row[CLS_ScrapingControl_Info.FieldNames.DownloadMethod] != DBNull.Value) { entity.DownloadMethod = (DownloadMethod)Convert.ToInt32(row[CLS_ScrapingControl_Info.FieldNames.DownloadMethod]); }
                if (row[CLS_ScrapingControl_Info.FieldNames.CurrentDay] != DBNull.Value) { entity.CurrentDay = Convert.ToDateTime(row[CLS_ScrapingControl_Info.FieldNames.CurrentDay]); }
                if (row[CLS_ScrapingControl_Info.FieldNames.TotalDownloaded] != DBNull.Value) { entity.TotalDownloaded = Convert.ToInt32(row[CLS_ScrapingControl_Info.FieldNames.TotalDownloaded]); }
                if (row[CLS_ScrapingControl_Info.FieldNames.Available] != DBNull.Value) { entity.Available = Convert.ToBoolean(row[CLS_ScrapingControl_Info.FieldNames.Available]); }
                return entity;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Borra los contadores de los días hasta la fecha indicada, inclusive.
        /// </summary>
        public int DeleteHistoricalRegisters(DateTime upTo)
        {
            try
            {
                // Removes matching rows for every project and method and whatever their NUM_DOC,
                // and returns the number of rows affected.
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                using (SqlCommand command = new SqlCommand("DELETE FROM " + GetHeaderTableName() + " WHERE " + CLS_ScrapingControl_Info.FieldNames.CurrentDay + " <= @UpTo", connection) { CommandTimeout = CommandTimeOut })
                {
                    // upTo is sent as given, time included, unlike the day lookup, which truncates
                    // to DATE. For example, an upTo at 00:00 keeps rows of that same day stored
                    // with a later time.
                    command.Parameters.AddWithValue("@UpTo", upTo);
                    connection.Open();
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("DeleteHistoricalRegisters: " + ex.Message);
            }
        }
    }
}
