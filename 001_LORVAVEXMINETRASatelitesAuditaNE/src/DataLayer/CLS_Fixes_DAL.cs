/*
 * Runs one-off repair and maintenance SQL against several databases. It rewrites process
 * executable paths, merges duplicated menu, file and ribbon-header rows for a program, and grants
 * folder permissions where a folder holds permitted options. It also creates or alters SQL
 * functions and changes column types. Statements are built as text with values spliced in, and
 * string values pass through EscapeSql first. The permission repair is a two-step chain: the
 * no-code overload reads every user, position and group code and calls the per-code overload,
 * which calls the recursive folder walk. Most methods rethrow failures as a new Exception whose
 * message starts with the method name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Only fixProcessButtons and UpdateQuestionHelp use the instance connectionString. Every other
    /// method reads a connection string from PROCNASA.GLOBAL.CONFIG at call time or delegates to
    /// other classes.
    /// </summary>
    public class CLS_Fixes_DAL
    {
        /// <summary>
        /// Stays null unless the system connection string is non-blank at construction or a caller
        /// assigns it later.
        /// </summary>
        public string connectionString { get; set; }
        /// <summary>
        /// Executing assembly name with ".dll" appended; for an assembly named X this is "X.dll".
        /// </summary>
        private string DefaulDLL = $"{Assembly.GetExecutingAssembly().GetName().Name}.dll";
        /// <summary>
        /// Version of the executing assembly; fixProcessButtons stamps it into the executable file
        /// names it writes.
        /// </summary>
        private Version DLLVersion = Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>
        /// The configured system connection string is copied once, here, so a later change to the
        /// config does not reach an existing instance.
        /// </summary>
        public CLS_Fixes_DAL()
        {
            if (!string.IsNullOrWhiteSpace(PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
            {
                connectionString = PROCNASA.GLOBAL.CONFIG.SystemConnectionString;                
            }
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' SQL literal; "it's" becomes
        /// "it''s". A null comes back as null, and spliced into an interpolated or concatenated
        /// string it yields an empty literal ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        public void fixProcessButtons()
        {
            try
            {
                CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA dataLayer = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA()
                {
                    ConnectionString = connectionString
                };

                // The header table for "iProcess" is looked up through CLS_MAESTRA using this
                // instance's connectionString. The name is then spliced into the SQL as is.
                string tableName = dataLayer.GetHeaderTableName("iProcess");

                // DLLVersion.ToString() yields all four parts here because an assembly version
                // always defines them.
                string core_exe = $"AuditaNETCore.v{DLLVersion.ToString()}.dll";
                string winforms_exe = $"AuditaNetWinForms.v{DLLVersion.ToString()}.dll";                

                StringBuilder sbSQL = new StringBuilder();                
                // A row whose path matches both patterns is updated twice, and the second
                // statement's value is the one that stays.
                sbSQL.AppendLine($@"UPDATE {tableName} SET ExeFullPath = '{core_exe}' WHERE ExeFullPath LIKE '%AuditaNETCore%'");
                sbSQL.AppendLine($@"UPDATE {tableName} SET ExeFullPath = '{winforms_exe}' WHERE ExeFullPath LIKE '%AuditaNetWinForms%'");

                // Both UPDATE statements go to the server as one batch on the instance connection
                // string.
                PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sbSQL.ToString(), this.connectionString);

            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, so its stack trace is
                // preserved.
                throw new Exception($"fixProcessButtons: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Runs only when the satellite's recorded version is below sVersionMax. It works in three
        /// passes on the Estuder database. First it merges active type-1 menu/file pairs that share
        /// a PARAM01. Then it deletes childless copies of inactive menu folders that share a name.
        /// Last it merges ribbon headers that share a description.
        /// </summary>
        public void FixItemsMenuDuplicados(string ProgramCode, string sVersionMax)
        {
            try
            {
                CoreFoundation.Chk_Net.BusinessLayer.CLS_SatelliteBAL satbal = new CoreFoundation.Chk_Net.BusinessLayer.CLS_SatelliteBAL();
                CoreFoundation.CHK_NET.EntityObjects.CLS_SatelliteInfo sat = null;
                // Any failure while looking up the satellite is swallowed and treated like a
                // missing satellite, so the method returns without touching data.
                try
                {
                    sat = satbal.GetSatellite(ProgramCode);
                }
                catch { }

                if (sat == null) return;

                Version cver = new Version($"0.0.0.0");
                if (sat.Version != null && !string.IsNullOrWhiteSpace(sat.Version))
                    cver = new Version(sat.Version);
                Version vmax = new Version(sVersionMax);

                if (cver < vmax)
                {
                    // Lists the PARAM01 values held by more than one active type-1 file row under
                    // an active menu of this program. Each value listed had at least two matching
                    // pairs when the query ran.
                    string sSQLDuplicity = $@"
                    SELECT F.PARAM01
                    FROM DBNIVMEN00 M
                    INNER JOIN dbDBFILE01 F ON M.ID = F.IDPADRE01
                    WHERE 
                    M.ID > 0 
                    AND F.ID > 0 
                    AND M.ACTIVA00 = 1 
                    AND F.TIPO01 = 1
                    AND M.PROGRAMCODE00 = '{EscapeSql(ProgramCode)}'
                    AND F.PROGRAMCODE = '{EscapeSql(ProgramCode)}'
                    GROUP BY F.PARAM01
                    HAVING COUNT(*) > 1";

                    DataTable dtDuplicity = PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);

                    if (dtDuplicity != null && dtDuplicity.Rows.Count > 0)
                    {
                        foreach (DataRow drDuplicity in dtDuplicity.Rows)
                        {
                            string sDPF = drDuplicity["PARAM01"].ToString();

                            // Fetches every menu/file pair carrying this PARAM01. There is no
                            // ORDER BY, so the row order is whatever the server returns.
                            sSQLDuplicity = $@"
                            SELECT 
                            M.ID AS IDMENU
                            , F.ID AS IDFILE
                            FROM DBNIVMEN00 M
                            INNER JOIN dbDBFILE01 F ON M.ID = F.IDPADRE01
                            WHERE 
                            M.ID > 0 
                            AND F.ID > 0 
                            AND M.ACTIVA00 = 1 
                            AND F.TIPO01 = 1
                            AND M.PROGRAMCODE00 = '{EscapeSql(ProgramCode)}'
                            AND F.PROGRAMCODE = '{EscapeSql(ProgramCode)}' 
                            AND F.PARAM01 = '{EscapeSql(sDPF)}'";
                            DataTable dtDuplicate = PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);

                            // Only one pair is merged per PARAM01 per call. With exactly two rows,
                            // row 1 is folded into row 0. With three or more, row 2 is folded into
                            // row 1 and row 0 is left alone, so further duplicates need more runs.
                            // The (int) casts require int ID columns.
                            int idm_tokeep = 0, idm_toremove = 0;
                            int idf_tokeep = 0, idf_toremove = 0;
                            if (dtDuplicate.Rows.Count > 2)
                            {
                                idm_tokeep = (int)dtDuplicate.Rows[1]["IDMENU"];
                                idm_toremove = (int)dtDuplicate.Rows[2]["IDMENU"];
                                idf_tokeep = (int)dtDuplicate.Rows[1]["IDFILE"];
                                idf_toremove = (int)dtDuplicate.Rows[2]["IDFILE"];
                            }
                            else
                            {
                                idm_tokeep = (int)dtDuplicate.Rows[0]["IDMENU"];
                                idm_toremove = (int)dtDuplicate.Rows[1]["IDMENU"];
                                idf_tokeep = (int)dtDuplicate.Rows[0]["IDFILE"];
                                idf_toremove = (int)dtDuplicate.Rows[1]["IDFILE"];
                            }

                            #region DBDBFILE
                            // Copies every listed column of the file row being removed onto the
                            // kept row, so the kept ID ends up holding the removed row's data. The
                            // UPDATE must run before the DELETE, because its subqueries read the
                            // row that the DELETE then removes.
                            sSQLDuplicity = string.Format(@"
                            UPDATE dbDBFILE01
                            SET 
                            CLAVE01 = (SELECT CLAVE01 FROM dbDBFILE01 WHERE ID = {0}),
                            TIPO01 = (SELECT TIPO01 FROM dbDBFILE01 WHERE ID = {1}),
                            ARCHIVO01 = (SELECT ARCHIVO01 FROM dbDBFILE01 WHERE ID = {2}),
	                        DESCCT01 = (SELECT DESCCT01 FROM dbDBFILE01 WHERE ID = {3}),
                            DESCLG01 = (SELECT DESCLG01 FROM dbDBFILE01 WHERE ID = {4}),
                            PARAM01 = (SELECT PARAM01 FROM dbDBFILE01 WHERE ID = {5}),
                            ICONO01 = (SELECT ICONO01 FROM dbDBFILE01 WHERE ID = {6}),
                            URLDocumentation = (SELECT URLDocumentation FROM dbDBFILE01 WHERE ID = {7})
                            WHERE ID = {8};",
                            idf_toremove, idf_toremove, idf_toremove, idf_toremove, idf_toremove, idf_toremove, idf_toremove, idf_toremove, idf_tokeep);
                            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);

                            sSQLDuplicity = $"DELETE FROM dbDBFILE01 WHERE ID = {idf_toremove};";
                            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
                            #endregion
                            #region DBNIVMEN00
                            // The menu row is merged the same way: the kept menu ID takes the
                            // removed menu's parent, codes, names and unique name.
                            sSQLDuplicity = string.Format(@"
                            UPDATE DBNIVMEN00
                            SET 
                            IDPADRE00 = (SELECT IDPADRE00 FROM DBNIVMEN00 WHERE ID = {0}),
                            CLAVES00 = (SELECT CLAVES00 FROM DBNIVMEN00 WHERE ID = {1}),
                            OPCION00 = (SELECT OPCION00 FROM DBNIVMEN00 WHERE ID = {2}),
                            DESCRI00 = (SELECT DESCRI00 FROM DBNIVMEN00 WHERE ID = {3}),
                            UNIQUENAME00 = (SELECT UNIQUENAME00 FROM DBNIVMEN00 WHERE ID = {4})
                            WHERE ID = {5};",
                            idm_toremove, idm_toremove, idm_toremove, idm_toremove, idm_toremove, idm_tokeep);
                            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);

                            sSQLDuplicity = $@"
                            SELECT COUNT(*) AS isOk FROM dbRibbonConfiguration WHERE MenuOptionId = {idm_toremove}";
                            // COUNT(*) comes back as an int, so the direct cast holds.
                            int isOk = (int)PROCNASA.DataAccess.SqlHelper.ExecuteScalar(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
                            // The removed menu row is deleted only when no ribbon entry points at
                            // it and it is a different row from the kept one. When both files hung
                            // under the same menu, the two IDs match, so the menu stays.
                            if (isOk == 0 && idm_tokeep != idm_toremove)
                            {
                                sSQLDuplicity = $"DELETE FROM DBNIVMEN00 WHERE ID = {idm_toremove};";
                                PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
                            }
                            #endregion
                        }
                    }

                    //Remove PARENT IDs on empty folders
                    #region Remove PARENT IDs
                    sSQLDuplicity = $@"
                    SELECT OPCION00
                    FROM DBNIVMEN00 
                    WHERE 
                    ID > 0 
                    AND ACTIVA00 = 0 
                    AND PROGRAMCODE00 = '{EscapeSql(ProgramCode)}'
                    GROUP BY OPCION00
                    HAVING COUNT(*) > 1";

                    // Finds names that appear more than once among inactive menu rows of this
                    // program.
                    DataTable dtExtraIDS = PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
                    if (dtExtraIDS != null && dtExtraIDS.Rows.Count > 0)
                    {
                        foreach (DataRow drExtraIDs in dtExtraIDS.Rows)
                        {
                            string sDPF = drExtraIDs["OPCION00"].ToString();

                            sSQLDuplicity = $@"
                            SELECT ID
                            FROM DBNIVMEN00
                            WHERE ID > 0 
                            AND ACTIVA00 = 0
                            AND PROGRAMCODE00 = '{EscapeSql(ProgramCode)}'
                            AND OPCION00 = '{EscapeSql(sDPF)}'";

                            DataTable dtExtra = PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
                            if (dtExtra != null && dtExtra.Rows.Count > 0)
                            {
                                // Every copy with no child rows is deleted, so if no copy has
                                // children, no row with that name remains.
                                foreach (DataRow drDuplicate in dtExtra.Rows)
                                {
                                    string id = drDuplicate["ID"].ToString();

                                    // Children are counted across all programs and regardless of
                                    // ACTIVA00, so a child anywhere keeps the folder.
                                    sSQLDuplicity = $@"
                                    SELECT COUNT(*) FROM DBNIVMEN00
                                    WHERE ID > 0                                     
                                    AND IDPADRE00 = {id}";

                                    int isExists = (int)PROCNASA.DataAccess.SqlHelper.ExecuteScalar(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
                                    if (isExists == 0)
                                    {
                                        sSQLDuplicity = $"DELETE FROM DBNIVMEN00 WHERE ID = {id};";
                                        PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
                                    }
                                }

                            }
                        }
                    }
                    #endregion
                    #region Remove Headers                                                                                          
                    // Finds ribbon header rows (ItemType 2) of this program that share a
                    // Description.
                    sSQLDuplicity = $@"
                    SELECT [Description]
                    FROM dbRibbonConfiguration
                    WHERE 
                    ID > 0 
                    AND PROGRAMCODE = '{EscapeSql(ProgramCode)}'
                    AND ItemType = 2
                    GROUP BY [Description]
                    HAVING COUNT(*) > 1";

                    DataTable dtHeadersDuplicity = PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
                    if (dtHeadersDuplicity != null && dtHeadersDuplicity.Rows.Count > 0)
                    {
                        foreach (DataRow drHeaderDuplicy in dtHeadersDuplicity.Rows)
                        {
                            string sDPF = drHeaderDuplicy["Description"].ToString();

                            // This query has no ID filter, but only header rows with the same
                            // description are returned. Rows 0 and 1 are merged in the order the
                            // server returns them.
                            sSQLDuplicity = $@"
                            SELECT Id 
                            FROM dbRibbonConfiguration 
                            WHERE [Description] = '{EscapeSql(sDPF)}' 
                            AND ProgramCode = '{EscapeSql(ProgramCode)}'
                            AND ItemType = 2";

                            DataTable dtHeaderDuplicate = PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);

                            // At least two rows are expected, since the grouping query saw a count
                            // above one. Only rows 0 and 1 are handled on each call.
                            int idh_tokeep = (int)dtHeaderDuplicate.Rows[0]["Id"];
                            int idh_toremove = (int)dtHeaderDuplicate.Rows[1]["Id"];

                            #region DBDBFILE
                            // As with file rows, the kept header takes the removed header's
                            // parent, text, order and type before the removed header is deleted.
                            // The ID of a merged header is kept; its contents come from the other
                            // row.
                            sSQLDuplicity = string.Format(@"
                            UPDATE dbRibbonConfiguration
                            SET 
                            ParentId = (SELECT ParentId FROM dbRibbonConfiguration WHERE ID = {0}),
                            [Description] = (SELECT [Description] FROM dbRibbonConfiguration WHERE ID = {1}),
                            [Order] = (SELECT [Order] FROM dbRibbonConfiguration WHERE ID = {2}),
                            ItemType = (SELECT ItemType FROM dbRibbonConfiguration WHERE ID = {3})
                            WHERE ID = {4};",
                            idh_toremove, idh_toremove, idh_toremove, idh_toremove, idh_tokeep);
                            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);

                            sSQLDuplicity = $"DELETE FROM dbRibbonConfiguration WHERE ID = {idh_toremove};";
                            PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sSQLDuplicity, PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
                            #endregion                        
                        }
                    }
                    #endregion                                
                }

            }
            catch (Exception ex)
            {
                // Only the message text is carried over here; no inner exception is attached,
                // unlike most other methods in this class.
                throw new Exception($"FixItemsMenuDuplicados: {ex.Message}");
            }
        }

        /// <summary>
        /// Sets the help ID of one question row through the instance connection string. Both values
        /// are ints, so nothing needs escaping. If no row has that ID, nothing changes and no error
        /// is raised.
        /// </summary>
        public void UpdateQuestionHelp(int QuestionId, int HelpId)
        {
            try
            {                
                StringBuilder sbSQL = new StringBuilder();                
                sbSQL.AppendLine($@"UPDATE dbconf_variablesx SET HELPID = {HelpId} WHERE ID = {QuestionId};");                
                PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sbSQL.ToString(), this.connectionString);

            }
            catch (Exception ex)
            {
                throw new Exception($"UpdateQuestionHelp: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Reads every user code, position code and group name from the Pass database and runs the
        /// per-code repair for each against the given program. Codes are trimmed first, so
        /// surrounding spaces in stored values are not part of the match. A failure for one code
        /// stops all remaining codes, because the exception leaves the loop.
        /// </summary>
        public void FixFoldersPermissions(string assembly_name)
        {
            try
            {
                string sSQL = "";

                sSQL = @"SELECT ID, INICPW FROM DBTABPASS;";
                DataTable dtu = PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sSQL, PROCNASA.GLOBAL.CONFIG.PassConnectionString);
                if (dtu != null && dtu.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtu.Rows)
                    {
                        FixFoldersPermissions(dr["INICPW"].ToString().Trim(), assembly_name, ePermissionType.USER);
                    }
                }

                sSQL = @"SELECT ID, CVEPUESS FROM DBTABPUESS;";
                DataTable dtp = PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sSQL, PROCNASA.GLOBAL.CONFIG.PassConnectionString);
                if (dtp != null && dtp.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtp.Rows)
                    {
                        FixFoldersPermissions(dr["CVEPUESS"].ToString().Trim(), assembly_name, ePermissionType.POSITION);
                    }
                }

                sSQL = @"SELECT ID, GROUP_NAME FROM DBGROUPS;";
                DataTable dtg = PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sSQL, PROCNASA.GLOBAL.CONFIG.PassConnectionString);
                if (dtg != null && dtg.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtg.Rows)
                    {
                        FixFoldersPermissions(dr["GROUP_NAME"].ToString().Trim(), assembly_name, ePermissionType.GROUP);
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception($"FixFoldersPermissions: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Brings one code's folder permissions in line with its option permissions. It maps the
        /// permission type to its permission table and code column and loads every menu row of the
        /// program with this code's permission, if any. Then it finds the folders above permitted
        /// options and sends those with no permission row to SaveMenuPermition as allowed. An
        /// unlisted enum value returns without doing anything.
        /// </summary>
        public void FixFoldersPermissions(string code, string assembly_name, ePermissionType permission_type)
        {
            try
            {
                string esquema_permiso = "";
                string esquema_codigo = "";

                #region INITIAL CHECKS
                switch (permission_type)
                {
                    case ePermissionType.USER:
                        esquema_permiso = "dbPERMITMENU";
                        esquema_codigo = "INICPW";
                        break;
                    case ePermissionType.POSITION:
                        esquema_permiso = "dbPPOSITIONMENU";
                        esquema_codigo = "CVEPUESS";
                        break;
                    case ePermissionType.GROUP:
                        esquema_permiso = "dbGROUPMENU";
                        esquema_codigo = "GROUP_NAME";
                        break;
                    default:
                        return;
                }
                #endregion

                StringBuilder sql_code = new StringBuilder();
                sql_code.AppendLine("select menu.ID, menu.IDPADRE00, menu.OPCION00, perm.PERMISO");
                // The code filter sits in the ON clause rather than in WHERE, so menu rows without
                // a permission row for this code still come back, with PERMISO NULL. Moved to
                // WHERE, it would drop them and no missing folder could be found.
                sql_code.AppendLine($"from dbNIVMEN00 menu left join {esquema_permiso} perm on menu.Id = perm.Id_Item and perm.{esquema_codigo} = '{EscapeSql(code)}'");
                sql_code.AppendLine($"where menu.PROGRAMCODE00 = '{EscapeSql(assembly_name)}';");
                DataTable dt = PROCNASA.DataAccess.SqlHelper.ExecuteDatatable(sql_code.ToString(), PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);

                List<CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo> lst_menus = new List<CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo th_menu = new CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo();
                        // ID and IDPADRE00 must be non-null, because Convert.ToInt32 throws on
                        // DBNull.Value.
                        th_menu.Id = Convert.ToInt32(dr["ID"]);
                        th_menu.ParentId = Convert.ToInt32(dr["IDPADRE00"]);
                        th_menu.OptionName = dr["OPCION00"].ToString();
                        // -1 marks "no permission row", which differs from a stored 0. Only Permit
                        // > 0 counts as permitted, and only Permit < 0 is chosen for insertion, so
                        // a folder with an explicit 0 is left as it is.
                        if (dr["PERMISO"] != DBNull.Value)
                            th_menu.Permit = Convert.ToInt32(dr["PERMISO"]);
                        else th_menu.Permit = -1;

                        lst_menus.Add(th_menu);
                    }
                }

                // verifying parents menu options to retrieve
                List<CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo> folders_to_insert = null;
                // Find returns the first row with ParentId 0, and only that row's subtree is
                // walked. With no such row, nothing is inserted.
                CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo root = lst_menus.Find(x => x.ParentId == 0);
                if (root != null)
                {
                    folders_to_insert = GetMenuFoldersWithOptionPermissions(lst_menus, root);
                    if (folders_to_insert != null && folders_to_insert.Count > 0)
                        folders_to_insert = folders_to_insert.FindAll(x => x.Permit < 0);
                }

                if (folders_to_insert != null && folders_to_insert.Count > 0)
                {
                    // Builds the Id/Estatus table that SaveMenuPermition receives. Every chosen
                    // folder gets Estatus true, and the enum is passed as its number (1, 2 or 3).
                    DataTable dtFoldersToInsert = new DataTable();
                    dtFoldersToInsert.Columns.Add("Id", typeof(int));
                    dtFoldersToInsert.Columns.Add("Estatus", typeof(bool));

                    foreach (CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo allowed_folder in folders_to_insert)
                    {
                        dtFoldersToInsert.Rows.Add(allowed_folder.Id, true);
                    }
                    CoreFoundation.Estuder.DataLayer.CLS_MenuPermitions dalMenuPermitions = new CoreFoundation.Estuder.DataLayer.CLS_MenuPermitions();
                    dalMenuPermitions.SaveMenuPermition(code, dtFoldersToInsert, (int)permission_type);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"FixFoldersPermissions: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Recursively collects every node under and including option that has children and either
        /// has a direct child with Permit &gt; 0 or lies above such a node. Leaves never appear.
        /// Example: root R has child folder F, which has option O with Permit 1. Call(F) adds F
        /// because O is permitted, and Call(O) returns empty. Back in Call(R), F's list is appended
        /// and R is added, giving [F, R]. The parent links must form a tree: a cycle, or a row
        /// whose ParentId is its own ID, recurses without end.
        /// </summary>
        public List<CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo> GetMenuFoldersWithOptionPermissions(List<CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo> menu, CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo option)
        {
            List<CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo> retorno = new List<CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo>();
            if (menu != null && menu.Count > 0)
            {
                List<CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo> lst_opciones = menu.FindAll(x => x.ParentId == option.Id);
                if (lst_opciones != null && lst_opciones.Count > 0)
                {
                    // A folder qualifies directly when any immediate child carries a positive
                    // permission.
                    bool isAllowed = lst_opciones.Exists(x => x.Permit > 0);
                    if (isAllowed) retorno.Add(option);

                    bool canContinue = false;
                    foreach (CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo opcion in lst_opciones)
                    {
                        List<CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo> lst_folders = GetMenuFoldersWithOptionPermissions(menu, opcion);
                        if (lst_folders != null && lst_folders.Count > 0)
                        {
                            retorno.AddRange(lst_folders);
                            canContinue = true;
                        }
                    }

                    // A folder that only qualifies through a descendant is added after that
                    // descendant's results. The Exists check keeps it from being listed twice when
                    // it was already added for a direct child.
                    if (canContinue && !retorno.Exists(x => x.Id == option.Id))
                        retorno.Add(option);
                }
            }
            return retorno;
        }

        /// <summary>
        /// This method and the next four pass straight through to the matching method of the
        /// Guardata fixes business class. They return its int result and wrap any failure with this
        /// method's name.
        /// </summary>
        public int CreateSQLFunctionStringSplit()
        {
            try
            {
                return new Satelites.Guardata.Core.BusinessLayer.CLS_FixesBAL().CreateSQLFunctionStringSplit();
            }
            catch (Exception ex)
            {
                throw new Exception($"CreateSQLFunctionStringSplit: {ex.Message}", ex);
            }
        }

        public int CreateSQLFunctionEOMonth()
        {
            try
            {
                return new Satelites.Guardata.Core.BusinessLayer.CLS_FixesBAL().CreateSQLFunctionEOMonth();
            }
            catch (Exception ex)
            {
                throw new Exception($"CreateSQLFunctionEOMonth: {ex.Message}", ex);
            }
        }

        public int CreateSQLFunctionDateFromParts()
        {
            try
            {
                return new Satelites.Guardata.Core.BusinessLayer.CLS_FixesBAL().CreateSQLFunctionDateFromParts();
            }
            catch (Exception ex)
            {
                throw new Exception($"CreateSQLFunctionDateFromParts: {ex.Message}", ex);
            }
        }

        public int CreateSQLFunctionLimitPrecision()
        {
            try
            {
                return new Satelites.Guardata.Core.BusinessLayer.CLS_FixesBAL().CreateSQLFunctionLimitPrecision();
            }
            catch (Exception ex)
            {
                throw new Exception($"CreateSQLFunctionLimitPrecision: {ex.Message}", ex);
            }
        }

        public int CreateSQLFunctionRoundSAT()
        {
            try
            {
                return new Satelites.Guardata.Core.BusinessLayer.CLS_FixesBAL().CreateSQLFunctionRoundSAT();
            }
            catch (Exception ex)
            {
                throw new Exception($"CreateSQLFunctionRoundSAT: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// This one and CreateSQLFunctionFormatNumber instead pass SQL text from this assembly's
        /// embedded resources to the Guardata data layer's CreateOrAlterSQLFunction.
        /// </summary>
        public int CreateSQLFunctionCountDaysSAT()
        {
            try
            {
                return new Satelites.Guardata.Core.DataLayer.CLS_FixesDAL().CreateOrAlterSQLFunction(LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties.Resources.Function_SQL_Count_Days_SAT);
            }
            catch (Exception ex)
            {
                throw new Exception($"CreateSQLFunctionCountDaysSAT: {ex.Message}", ex);
            }
        }

        public int CreateSQLFunctionFormatNumber()
        {
            try
            {
                return new Satelites.Guardata.Core.DataLayer.CLS_FixesDAL().CreateOrAlterSQLFunction(LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties.Resources.Function_SQL_Format_Number);
            }
            catch (Exception ex)
            {
                throw new Exception($"CreateSQLFunctionFormatNumber: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Sets both DBNIVMEN00 text columns to the stated NVARCHAR lengths in one batch. There is
        /// no try/catch here, so database errors reach the caller unwrapped. SQL Server refuses a
        /// shorter length if existing values would be truncated.
        /// </summary>
        public int AlterColumnsDBNIVMEN00()
        {
            StringBuilder sql_code = new StringBuilder();            
            sql_code.AppendLine("ALTER TABLE DBNIVMEN00 ALTER COLUMN OPCION00 NVARCHAR (255) ");
            sql_code.AppendLine("ALTER TABLE DBNIVMEN00 ALTER COLUMN DESCRI00 NVARCHAR (400) ");
            return PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sql_code.ToString(), PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
        }

        /// <summary>
        /// Same pattern for PARAM01, which the duplicate merge groups and matches on.
        /// </summary>
        public int AlterColumnsDBDBFILE01()
        {
            StringBuilder sql_code = new StringBuilder();            
            sql_code.AppendLine("ALTER TABLE DBDBFILE01 ALTER COLUMN PARAM01 NVARCHAR (500)");
            return PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sql_code.ToString(), PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
        }

        /// <summary>
        /// Deletes the menu rows matching every field set on MenuInfo, together with their file
        /// rows and the ribbon entries pointing at them. Ints count as set when above 0 and strings
        /// when non-empty. With nothing set it returns 0, so an empty object never deletes every
        /// row. Example: only ProgramCode "ABC" set removes all of that program's menu rows.
        /// </summary>
        public int RemoveMenuOptionByEntityObject(CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo MenuInfo)
        {
            try
            {
                string SQLWhere = string.Empty;
                if (MenuInfo.Id > 0)
                    SQLWhere += $"AND ID = {MenuInfo.Id} ";
                if (MenuInfo.ParentId > 0)
                    SQLWhere += $"AND IDPADRE00 = {MenuInfo.ParentId} ";
                if (!string.IsNullOrEmpty(MenuInfo.Code))
                    SQLWhere += "AND CLAVES00 = '" + EscapeSql(MenuInfo.Code) + "' ";
                if (!string.IsNullOrEmpty(MenuInfo.OptionName))
                    SQLWhere += "AND OPCION00 = '" + EscapeSql(MenuInfo.OptionName) + "' ";
                if (!string.IsNullOrEmpty(MenuInfo.Description))
                    SQLWhere += "AND DESCRI00 = '" + EscapeSql(MenuInfo.Description) + "' ";
                if (!string.IsNullOrEmpty(MenuInfo.ProgramCode))
                    SQLWhere += "AND PROGRAMCODE00 = '" + EscapeSql(MenuInfo.ProgramCode) + "' ";
                if (!string.IsNullOrEmpty(MenuInfo.UniqueName))
                    SQLWhere += "AND UNIQUENAME00 = '" + EscapeSql(MenuInfo.UniqueName) + "' ";

                if (string.IsNullOrEmpty(SQLWhere)) return 0;

                StringBuilder sbSQL = new StringBuilder();
                // The matching IDs are captured first in #ITEMS, so all three deletes act on the
                // same set. File and ribbon rows are deleted before the menu rows they reference.
                sbSQL.AppendLine("SELECT ID INTO #ITEMS FROM DBNIVMEN00 WHERE ID > 0 " + SQLWhere + " ");
                // With the temp table on the right side of the join, only rows that match an ID
                // are deleted; unmatched IDs give NULL left rows and delete nothing.
                sbSQL.AppendLine("DELETE FF FROM DBDBFILE01 FF RIGHT JOIN #ITEMS II ON II.ID = FF.IDPADRE01 ");
                sbSQL.AppendLine("DELETE RB FROM DBRIBBONCONFIGURATION RB RIGHT JOIN #ITEMS II ON II.ID = RB.MENUOPTIONID ");
                sbSQL.AppendLine("DELETE MEN FROM DBNIVMEN00 MEN RIGHT JOIN #ITEMS II ON II.ID = MEN.ID ");
                sbSQL.AppendLine("DROP TABLE #ITEMS ");

                return PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sbSQL.ToString(), PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("RemoveMenuOptionByEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Updates the DBNIVMEN00 rows matched by the set fields of MenuToFindInfo with the set
        /// fields of MenuDataInfo. The same set-field rule as the remove method applies, so a value
        /// cannot be cleared or set to 0 this way. Either side being empty returns 0 without
        /// running anything.
        /// </summary>
        public int UpdateMenuOptionByEntityObject(CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo MenuToFindInfo, CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo MenuDataInfo)
        {
            try
            {
                string SQLWhere = string.Empty;
                // Numeric values are quoted here; SQL Server converts the literal back to the
                // column's numeric type.
                if (MenuToFindInfo.Id > 0)
                    SQLWhere += $"AND MEN.ID = '{MenuToFindInfo.Id}' ";
                if (MenuToFindInfo.ParentId > 0)
                    SQLWhere += $"AND MEN.IDPADRE00 = '{MenuToFindInfo.ParentId}' ";
                if (!string.IsNullOrEmpty(MenuToFindInfo.Code))
                    SQLWhere += "AND MEN.CLAVES00 = '" + EscapeSql(MenuToFindInfo.Code) + "' ";
                if (!string.IsNullOrEmpty(MenuToFindInfo.OptionName))
                    SQLWhere += "AND MEN.OPCION00 = '" + EscapeSql(MenuToFindInfo.OptionName) + "' ";
                if (!string.IsNullOrEmpty(MenuToFindInfo.Description))
                    SQLWhere += "AND MEN.DESCRI00 = '" + EscapeSql(MenuToFindInfo.Description) + "' ";
                if (!string.IsNullOrEmpty(MenuToFindInfo.ProgramCode))
                    SQLWhere += "AND MEN.PROGRAMCODE00 = '" + EscapeSql(MenuToFindInfo.ProgramCode) + "' ";
                if (!string.IsNullOrEmpty(MenuToFindInfo.UniqueName))
                    SQLWhere += "AND MEN.UNIQUENAME00 = '" + EscapeSql(MenuToFindInfo.UniqueName) + "' ";

                if (string.IsNullOrEmpty(SQLWhere)) return 0;

                string SQLSet = string.Empty;
                if (MenuDataInfo.Id > 0)
                    SQLSet += $"MEN.ID = '{MenuDataInfo.Id}', ";
                if (MenuDataInfo.ParentId > 0)
                    SQLSet += $"MEN.IDPADRE00 = '{MenuDataInfo.ParentId}', ";
                if (!string.IsNullOrEmpty(MenuDataInfo.Code))
                    SQLSet += "MEN.CLAVES00 = '" + EscapeSql(MenuDataInfo.Code) + "', ";
                if (!string.IsNullOrEmpty(MenuDataInfo.OptionName))
                    SQLSet += "MEN.OPCION00 = '" + EscapeSql(MenuDataInfo.OptionName) + "', ";
                if (!string.IsNullOrEmpty(MenuDataInfo.Description))
                    SQLSet += "MEN.DESCRI00 = '" + EscapeSql(MenuDataInfo.Description) + "', ";
                if (!string.IsNullOrEmpty(MenuDataInfo.ProgramCode))
                    SQLSet += "MEN.PROGRAMCODE00 = '" + EscapeSql(MenuDataInfo.ProgramCode) + "', ";
                if (!string.IsNullOrEmpty(MenuDataInfo.UniqueName))
                    SQLSet += "MEN.UNIQUENAME00 = '" + EscapeSql(MenuDataInfo.UniqueName) + "', ";

                if (string.IsNullOrEmpty(SQLSet)) return 0;
                // Drops the trailing ", " of the last assignment and appends FROM. For example,
                // OptionName "A" and Description "B" give "UPDATE MEN SET MEN.OPCION00 = 'A',
                // MEN.DESCRI00 = 'B' FROM DBNIVMEN00 MEN WHERE MEN.ID > 0 AND ...".
                SQLSet = SQLSet.Substring(0, (SQLSet.Length - 2));                
                SQLSet += " FROM";

                StringBuilder sbSQL = new StringBuilder();
                sbSQL.AppendLine("UPDATE MEN SET " + SQLSet + " DBNIVMEN00 MEN WHERE MEN.ID > 0 " + SQLWhere);

                return PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sbSQL.ToString(), PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("UpdateMenuOptionByEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Renames one menu option and every ribbon entry pointing at it, in one batch. The option
        /// is found by unique name plus its current name.
        /// </summary>
        public int UpdateMenuOptionName(string uniquename, string old_name, string new_name)
        {
            try
            {
                StringBuilder sbSQL = new StringBuilder();

                // Values longer than the declared variable sizes are silently cut on assignment. A
                // unique name over 50 characters is then matched on its first 50, and a new name
                // over 200 is stored shortened.
                sbSQL.AppendLine("declare @UNIQUENAME nvarchar(50);");
                sbSQL.AppendLine("declare @OLD_NAME nvarchar(200);");
                sbSQL.AppendLine("declare @NEW_NAME nvarchar(200);");
                sbSQL.AppendLine("set @UNIQUENAME =  '" + EscapeSql(uniquename) + "';");
                sbSQL.AppendLine("set @OLD_NAME = '" + EscapeSql(old_name) + "';");
                sbSQL.AppendLine("set @NEW_NAME = '" + EscapeSql(new_name) + "';");
                sbSQL.AppendLine("declare @ID int;");
                sbSQL.AppendLine("set @ID = 0;");

                // TOP 1 without ORDER BY picks an arbitrary row when several match, so only one
                // menu row is renamed. When none match, @ID stays 0 and the IF skips both updates.
                sbSQL.AppendLine("SELECT top 1 @ID = ID FROM DBNIVMEN00 WHERE ID > 0 AND UNIQUENAME00 = @UNIQUENAME AND OPCION00 = @OLD_NAME;");

                sbSQL.AppendLine("if isnull(@ID,0) > 0 begin");
                sbSQL.AppendLine("	update DBNIVMEN00 set OPCION00 = @NEW_NAME where ID = @ID");
                sbSQL.AppendLine("	update DBRIBBONCONFIGURATION set [Description] = @NEW_NAME where MenuOptionId = @ID");
                sbSQL.AppendLine("end");

                return PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(sbSQL.ToString(), PROCNASA.GLOBAL.CONFIG.EstuderConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("UpdateMenuOptionName: " + ex.Message);
            }
        }

        /// <summary>
        /// The numbers 1, 2 and 3 are what FixFoldersPermissions passes to SaveMenuPermition, so
        /// changing them changes the value sent. Any other value makes the per-code overload return
        /// early.
        /// </summary>
        public enum ePermissionType
        {
            USER = 1,
            POSITION,
            GROUP
        }
    }
}
