/*
 * Keeps the step-by-step log of a process run, keyed by a run GUID, in an eBOOK book. The
 * connection string is fixed at construction. The book's physical header table is looked up
 * through CLS_MAESTRA the first time a method needs it, then cached in HeaderTableName. Insert
 * goes through the eBOOK InsertinBook routine with field/value pairs, while reads and deletes
 * build SQL around the cached table name and send the GUID as a parameter. GetEntityObject turns
 * each returned row back into a CLS_ProcessLog_Info, mirroring the field list Insert writes. The
 * other public methods rethrow failures as a plain Exception whose message is the method name plus
 * the original message.
 */
using CFDI.Draberex.Core.EntityObjects.Enums;
using CFDI.Draberex.Core.EntityObjects.ProcessLogs;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace CFDI.Draberex.Core.DataLayer.ProcessLogs
{
    /// <summary>
    /// Data access for the process log book. Queries go to the header table resolved for
    /// BookName; values travel as parameters.
    /// </summary>
    public class CLS_ProcessLog_DAL
    {
        public const string BookName = "gProcessLogs";
        /// <summary>
        /// Public and writable. An empty value means not yet resolved, and any non-blank value here
        /// is used as the table name in SQL text without a further lookup.
        /// </summary>
        public string HeaderTableName = string.Empty;
        /// <summary>
        /// Seconds, applied both to SqlHelper queries and to the SqlCommand in
        /// DeleteLogsByProcessGuid.
        /// </summary>
        private readonly int CommandTimeOut = 900;
        private string _ConnectionString;

        public string ConnectionString
        {
            get { return _ConnectionString; }
            // Every assignment runs a database lookup of the book's header table with the new
            // connection and replaces HeaderTableName, so later queries use that database's table.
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
        public CLS_ProcessLog_DAL(string ConnectionString = "")
        {
            // Writes the backing field, not the property, so construction does not touch the
            // database.
            _ConnectionString = string.IsNullOrWhiteSpace(ConnectionString) ? LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString : ConnectionString;
        }

        private string GetHeaderTableName()
        {
            // Reassigning the same connection string through the property is what triggers the
            // lookup, and it runs only while no name is cached.
            if (string.IsNullOrWhiteSpace(HeaderTableName))
                ConnectionString = _ConnectionString;
            // A lookup that still gives a blank name stops here, before any SQL is built with an
            // empty table name.
            if (string.IsNullOrWhiteSpace(HeaderTableName))
                throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}].", BookName));
            return HeaderTableName;
        }

        public int Insert(CLS_ProcessLog_Info ProcessLog)
        {
            try
            {
                // Booleans are written as "1"/"0" and enums as their integer values.
                // GetEntityObject casts those integers back, so renumbering eLogType or eLogLevel
                // changes how stored rows read.
                List<CLS_FieldValues> Header = new List<CLS_FieldValues>
                {
                    new CLS_FieldValues(CLS_ProcessLog_Info.FieldNames.ProcessGuid, ProcessLog.ProcessGuid),
                    new CLS_FieldValues(CLS_ProcessLog_Info.FieldNames.Date, ProcessLog.Date.ToString(), LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Date),
                    new CLS_FieldValues(CLS_ProcessLog_Info.FieldNames.DescriptionStep, ProcessLog.DescriptionStep),
                    new CLS_FieldValues(CLS_ProcessLog_Info.FieldNames.ResultStep, ProcessLog.ResultStep ? "1" : "0"),
                    new CLS_FieldValues(CLS_ProcessLog_Info.FieldNames.ErrorMessage, ProcessLog.ErrorMessage),
                    new CLS_FieldValues(CLS_ProcessLog_Info.FieldNames.AdditionalData, ProcessLog.AdditionalData),
                    new CLS_FieldValues(CLS_ProcessLog_Info.FieldNames.LogType, ((int)ProcessLog.LogType).ToString()),
                    new CLS_FieldValues(CLS_ProcessLog_Info.FieldNames.LogLevel, ((int)ProcessLog.LogLevel).ToString())
                };
                // Called for its check only, so a missing header table fails with the message that
                // names the book.
                GetHeaderTableName();
                return LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.Functions.InsertinBook(BookName, Header, null, ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("Insert: " + ex.Message);
            }
        }

        /// <summary>
        /// Live rows of one run, oldest first.
        /// </summary>
        public List<CLS_ProcessLog_Info> GetLogsByProcessGuid(string processGuid)
        {
            try
            {
                StringBuilder sql = new StringBuilder();
                sql.AppendLine("SELECT * FROM " + GetHeaderTableName());
                // NUM_DOC > 0 limits the read to live rows. The table name is concatenated into
                // the text, while the GUID goes as @ProcessGuid.
                sql.AppendLine("WHERE NUM_DOC > 0 AND " + CLS_ProcessLog_Info.FieldNames.ProcessGuid + " = @ProcessGuid");
                // Rows with the same Date come out in NUM_DOC order.
                sql.AppendLine("ORDER BY [" + CLS_ProcessLog_Info.FieldNames.Date + "], NUM_DOC");
                Hashtable parametros = new Hashtable();
                // A null GUID is sent as an empty string, so it matches rows with an empty GUID,
                // not rows where the column is NULL.
                parametros.Add("@ProcessGuid", processGuid ?? string.Empty);
                DataTable dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql.ToString(), parametros, ConnectionString, CommandTimeOut);

                List<CLS_ProcessLog_Info> logs = new List<CLS_ProcessLog_Info>();
                // A null table from the helper gives an empty list, the same as no matching rows.
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                        logs.Add(GetEntityObject(row));
                }
                return logs;
            }
            catch (Exception ex)
            {
                throw new Exception("GetLogsByProcessGuid: " + ex.Message);
            }
        }

        public int DeleteLogsByProcessGuid(string processGuid)
        {
            try
            {
                // Deletes every row of the run whatever its NUM_DOC, unlike the read above, and
                // returns the number of rows affected.
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                using (SqlCommand command = new SqlCommand("DELETE FROM " + GetHeaderTableName() + " WHERE " + CLS_ProcessLog_Info.FieldNames.ProcessGuid + " = @ProcessGuid", connection) { CommandTimeout = CommandTimeOut })
                {
                    command.Parameters.AddWithValue("@ProcessGuid", processGuid ?? string.Empty);
                    connection.Open();
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("DeleteLogsByProcessGuid: " + ex.Message);
            }
        }

        public CLS_ProcessLog_Info GetEntityObject(DataRow row)
        {
            CLS_ProcessLog_Info entity = new CLS_ProcessLog_Info();
            // Each column must exist in the row, because the DataRow indexer throws otherwise. A
            // DBNull leaves the property at whatever a new CLS_ProcessLog_Info holds.
            if (row[CLS_ProcessLog_Info.FieldNames.Id] != DBNull.Value) { entity.Id = Convert.ToInt32(row[CLS_ProcessLog_Info.FieldNames.Id]); }
            if (row[CLS_ProcessLog_Info.FieldNames.ProcessGuid] != DBNull.Value) { entity.ProcessGuid = row[CLS_ProcessLog_Info.FieldNames.ProcessGuid].ToString(); }
            if (row[CLS_ProcessLog_Info.FieldNames.Date] != DBNull.Value) { entity.Date = Convert.ToDateTime(row[CLS_ProcessLog_Info.FieldNames.Date]); }
            if (row[CLS_ProcessLog_Info.FieldNames.DescriptionStep] != DBNull.Value) { entity.DescriptionStep = row[CLS_ProcessLog_Info.FieldNames.DescriptionStep].ToString(); }
            if (row[CLS_ProcessLog_Info.FieldNames.ResultStep] != DBNull.Value) { entity.ResultStep = Convert.ToBoolean(row[CLS_ProcessLog_Info.FieldNames.ResultStep]); }
            if (row[CLS_ProcessLog_Info.FieldNames.ErrorMessage] != DBNull.Value) { entity.ErrorMessage = row[CLS_ProcessLog_Info.FieldNames.ErrorMessage].ToString(); }
            if (row[CLS_ProcessLog_Info.FieldNames.AdditionalData] != DBNull.Value) { entity.AdditionalData = row[CLS_ProcessLog_Info.FieldNames.AdditionalData].ToString(); }
            if (row[CLS_ProcessLog_Info.FieldNames.LogType] != DBNull.Value) { entity.LogType = (eLogType)Convert.ToInt32(row[CLS_ProcessLog_Info.FieldNames.LogType]); }
            if (row[CLS_ProcessLog_Info.FieldNames.LogLevel] != DBNull.Value) { entity.LogLevel = (eLogLevel)Convert.ToInt32(row[CLS_ProcessLog_Info.FieldNames.LogLevel]); }
            return entity;
        }
    }
}
