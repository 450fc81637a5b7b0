/*
 * Runs one command-line option against the shared global CONFIG. ExecuteOption splits the argument
 * string, and Login fills the global configuration if it is empty, checks the database and the
 * user, and reads the option key and extra parameters into properties. The switch then runs CHK or
 * Download, and for CFDIDOWN, VerifySelectProject may first repoint every global connection string
 * at another project. Each run ends in a Response built by GetResponseFromString from a
 * pipe-delimited string: code "0" on success, or "1" with the exception message on failure. Login
 * must run before the switch, because it is what sets OptionKey and ParameterList.
 */
using CFDI.Draberex.Core.BusinessLayer.Configuration;
using CFDI.Draberex.Core.EntityObjects.Configuration;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using LORVAVEXProcnasaGLB = LORVAVEX.PROCNASA.GLOBAL;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace CFDI.Draberex.Core.BusinessLayer.Classes
{
    /// <summary>
    /// Each instance loads the configuration file once, in its constructor; OptionKey,
    /// ParameterList and ResponseSZ are overwritten by each ExecuteOption call, and the static
    /// global CONFIG it changes is shared by every other user of it in the process.
    /// </summary>
    public class CLS_Execute
    {
        #region Propiedades
        /// <summary>
        /// The third space-separated argument, set by Login; it selects the case in ExecuteOption's
        /// switch.
        /// </summary>
        public string OptionKey { get; set; }
        /// <summary>
        /// The arguments from the fourth onward, in order; Login only creates this list when there
        /// are more than three arguments, so otherwise it keeps its earlier value, which is null on
        /// a fresh instance.
        /// </summary>
        public List<string> ParameterList { get; set; }
        private string ExecutionPath { get; set; }

        #endregion

        #region CampoLorvavex

        /// <summary>
        /// Loaded from file in the constructor; it supplies ProgramName for the global
        /// CLAVE_SISTEMA and ClientName for the log names.
        /// </summary>
        private CLS_Configuration_Info Configuration;

        /// <summary>
        /// Holds the last Response produced by ExecuteOption.
        /// </summary>
        private LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Response ResponseSZ = new LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Response();
        #endregion

        public CLS_Execute()
        {
            Configuration = new CLS_Configuration_BAL().LoadFromFile();
        }

        /// <summary>
        /// Id is not read here. args is the whole command line, e.g. "user pass CFDIDOWN 5
        /// [ProjectId=12]", and path is where the configuration is read from while the global
        /// CONFIG is still empty. Errors raised inside the try come back as a failed Response, not
        /// as an exception.
        /// </summary>
        public object ExecuteOption(string Id, string args, string path)
        {
            try
            {
                // Runs of spaces count as one separator, so "user  pass   CHK" gives three
                // parameters; tabs are not separators.
                string[] Parameters = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                ExecutionPath = path;

                // Login reports problems as a message instead of throwing; a non-empty message is
                // thrown here so the catch below turns it into a failed Response.
                string setupErrMsg = Login(Parameters, path);

                if (!string.IsNullOrEmpty(setupErrMsg))
                    throw new Exception(setupErrMsg);

                #region Opciones Lorvavex

                // Matching is exact and case-sensitive, so "chk" falls to the default case and
                // fails.
                switch (OptionKey)
                {
                    case "CHK":
                        CHK();
                        break;

                    case "CFDIDOWN":
                        // VerifySelectProject only acts when a "[ProjectId=" parameter is present;
                        // otherwise Download runs with the connection strings Login left in place.
                        VerifySelectProject(ParameterList);
                        Download();
                        break;

                    default:
                        throw new Exception(string.Format("La opción especificada [{0}] no existe", OptionKey));
                }

                #endregion

                // A finished option answers with a filled success Response (code "0", OK true),
                // so the host records the run as successful.
                ResponseSZ = GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", "0", true, string.Format("La opción [{0}] se ejecutó correctamente", OptionKey)));

                return ResponseSZ;
            }
            catch (Exception ex)
            {
                // ex.Message becomes the third field; if it contains '|' it splits into extra
                // fields, so Description keeps only the text before the first pipe.
                ResponseSZ = GetResponseFromString(string.Format("{0}|{1}|{2}|||||||", "1", false, ex.Message));

                return ResponseSZ;
            }
        }

        /// <summary>
        /// Returns an empty string on success, or an error message otherwise, including any
        /// exception message. The steps run in order (configuration, connection check, user check,
        /// option parsing), so a bad connection is reported before bad credentials.
        /// </summary>
        private string Login(string[] Parameters, string Path)
        {
            try
            {
                // The file at Path is read only while CONFIG is missing or has no
                // SystemConnectionString; later calls reuse the global values, including strings
                // set by VerifySelectProject.
                if (LORVAVEXProcnasaGLB.CONFIG == null || string.IsNullOrEmpty(LORVAVEXProcnasaGLB.CONFIG.SystemConnectionString))
                {
                    LORVAVEXProcnasaGLB.CONFIG = new LORVAVEX.PROCNASA.BusinessLayer.CLS_Config99("Lorvavex", Path);
                    LORVAVEXProcnasaGLB.CONFIG.Read();

                    // The aliases are paired as SIST with the Estuder string, PASS with the Pass
                    // string and BOOK with the System string; VerifySelectProject repeats the same
                    // pairing.
                    LORVAVEXProcnasaGLB.CONFIG.CONN_STRING_SIST = LORVAVEXProcnasaGLB.CONFIG.EstuderConnectionString;
                    LORVAVEXProcnasaGLB.CONFIG.CONN_STRING_PASS = LORVAVEXProcnasaGLB.CONFIG.PassConnectionString;
                    LORVAVEXProcnasaGLB.CONFIG.CONN_STRING_BOOK = LORVAVEXProcnasaGLB.CONFIG.SystemConnectionString;

                    LORVAVEXProcnasaGLB.CONFIG.CLAVE_SISTEMA = Configuration.ProgramName;
                }

                if (!LORVAVEX.PROCNASA.DataAccess.SqlHelper.VerifyDatabaseConnection(LORVAVEXProcnasaGLB.CONFIG.SystemConnectionString))
                    return string.Format("No fue posible conectarse con los datos de conexion: {0}", LORVAVEXProcnasaGLB.CONFIG.ProjectName);

                // The first two parameters are login and password; with fewer than two, the run
                // stops before any user lookup.
                if (Parameters.Length > 1)
                {
                    // On a match, the user record is loaded by login into the global gUsuario.
                    if (ExistUsuario_(Parameters[0], Parameters[1], LORVAVEXProcnasaGLB.CONFIG.PassConnectionString))
                        LORVAVEXProcnasaGLB.gUsuario = LORVAVEX.PROCNASA.Classes.CLS_USUARIO.GetUsuaurioByLogin_(Parameters[0]);
                    else
                        return "El usuario especificado no existe, favor de verificar los datos.";
                }
                else
                    return "No se establecieron los datos de usuario";

                // Example: "u p CFDIDOWN 5" sets OptionKey to "CFDIDOWN" and ParameterList to
                // ["5"], while "u p CHK" sets only OptionKey.
                if (Parameters.Length > 2)
                {
                    OptionKey = Parameters[2];

                    if (Parameters.Length > 3)
                    {
                        ParameterList = new List<string>();

                        for (int i = 3; i < Parameters.Length; i++)
                        {
                            ParameterList.Add(Parameters[i]);
                        }
                    }
                }
                else
                    return "No se ha especificado la opción a ejecutar";

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Verify if user exists.
        /// </summary>
        private bool ExistUsuario_(string user, string password, string passConnectionString)
        {
            // The query matches the login and accepts the password in either of two encoded forms;
            // only the second comparison forces a case-sensitive collation.
            try
            {
                StringBuilder query = new StringBuilder();

                query.AppendLine("SELECT");
                query.AppendLine("ID");
                query.AppendLine(",LOGIN");
                query.AppendLine(",PASET");
                query.AppendLine("FROM dbTABPASS");
                query.AppendLine("WHERE LOGIN=@login");
                query.AppendLine("AND (PASET=@pasetCodified ");
                query.AppendLine("OR PASET COLLATE SQL_Latin1_General_CP1_CS_AS = @paset)");
                query.AppendLine("");

                using (SqlConnection connection = new SqlConnection(passConnectionString))
                using (SqlCommand command = new SqlCommand(query.ToString(), connection))
                {
                    // Values are passed as SQL parameters, and a null login or encoded password
                    // becomes an empty string.
                    command.Parameters.AddWithValue("@login", user ?? string.Empty);
                    command.Parameters.AddWithValue("@pasetCodified", LORVAVEX.PROCNASA.Funciones.Codifica_(password, true) ?? string.Empty);
                    command.Parameters.AddWithValue("@paset", LORVAVEX.PROCNASA.Funciones.Codifica_(password) ?? string.Empty);

                    connection.Open();

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Only whether any row exists matters; the selected columns are never
                        // read.
                        return reader.HasRows;
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection and query failures are rethrown with the method name prefixed, and
                // Login then returns that message.
                throw new Exception("ExistUsuario_: " + ex.Message, ex);
            }
        }

        #region Private

        /// <summary>
        /// Expects at least ten '|'-separated fields: field 1 is compared case-insensitively with
        /// "true" for OK, field 2 becomes Description, and fields 0 to 9 fill one row. Example:
        /// "0|True|done|||||||" has ten fields and gives OK true and Description "done". With fewer
        /// fields, the Response keeps its default values.
        /// </summary>
        private LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Response GetResponseFromString(string _result)
        {
            LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Response Result = new LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Response();

            try
            {
                string[] result = _result.Split('|');

                if (result.Length >= 10)
                {
                    Result.OK = result[1].Trim().ToLower() == "true";
                    Result.Description = result[2];

                    #region Convert to DataSet

                    DataTable dt = new DataTable("Response");

                    // The columns are named Campo1 to Campo10, so field 0 lands in Campo1.
                    for (int i = 1; i <= 10; i++)
                        dt.Columns.Add(string.Format("Campo{0}", i.ToString()));

                    DataRow dr = dt.NewRow();

                    // Any fields past the tenth are dropped.
                    for (int j = 0; j < 10; j++)
                        dr[j] = result[j];
                    dt.Rows.Add(dr);

                    DataSet ds = new DataSet("Result");

                    ds.Tables.Add(dt);

                    // Data holds the XML of the DataSet "Result", which contains the single-row
                    // table "Response".
                    Result.Data = ds.GetXml();

                    #endregion Convert to DataSet
                }

                return Result;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Verifica si se seleccione el proyecto a ejectuar
        /// </summary>
        private void VerifySelectProject(List<string> paramList)
        {
            // When there are no parameters, or none carries the "[ProjectId=" marker, the global
            // configuration stays as Login left it.
            if (paramList == null || !paramList.Any())
                return;

            // Only the first parameter that contains the marker is used.
            string projectIdParam = paramList.Find(x => x.Contains("[ProjectId="));
            if (string.IsNullOrWhiteSpace(projectIdParam))
                return;

            // Takes the first run of digits, so "[ProjectId=42]" gives "42". With no digits the
            // value is empty and Convert.ToInt32 throws, which ExecuteOption reports as a failed
            // Response.
            string projectId = System.Text.RegularExpressions.Regex.Match(projectIdParam, @"\d+").Value;
            // The local project list is tried first; the remote service is called only when that
            // lookup returns null.
            var project = new LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer.CLS_Project().GetProjectFromSys(Convert.ToInt32(projectId));

            if (project == null)
            {
                using (var consoftLicenseService = new LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService.Service())
                {
                    // The service is given a SOAP auth header with encrypted credentials before
                    // GetProject is called.
                    consoftLicenseService.AuthSoapHdValue = new LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService.AuthSoapHd();
                    consoftLicenseService.AuthSoapHdValue.UserName = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt("<LICENSE_SERVICE_USER>");
                    consoftLicenseService.AuthSoapHdValue.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt("<LICENSE_SERVICE_PASSWORD>");
                    var _project = consoftLicenseService.GetProject(Convert.ToInt32(projectId));
                    if (_project == null)
                    {
                        // An unknown project is thrown so the caller gets a failed Response.
                        throw new Exception(string.Format("No fue posible encontrar al proyecto [{0}] especificado en el Projects.sys", projectId));
                    }


                    // A remote project is copied into a local project object with IdSerial 0 and
                    // an empty LicenseSerial, so LicenseCode becomes "0".
                    project = new LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo();
                    project.EstuderDatabase = _project.EstuderDatabsase;
                    project.PasswordDatabase = _project.PasswordDatabase;
                    project.EbookDatabase = _project.EbookDatabase;
                    project.PasswordPassword = _project.PasswordPassword;
                    project.ConfigurationName = _project.ConfigurationName;
                    project.PasswordServer = _project.PasswordServer;
                    project.PasswordUser = _project.PasswordUser;
                    project.IdSerial = 0;
                    project.Id = _project.Id;
                    project.LicenseObjectId = _project.LicenseObjectId;
                    project.LicenseSerial = string.Empty;

                    project.ProjectCode = _project.ProjectCode;
                }
            }

            // From here the global CONFIG is overwritten for all later users in the process,
            // including later ExecuteOption calls, which then skip rereading the file.
            LORVAVEXProcnasaGLB.CONFIG.DbEstuder = project.EstuderDatabase;
            LORVAVEXProcnasaGLB.CONFIG.DbPass = project.PasswordDatabase;
            LORVAVEXProcnasaGLB.CONFIG.DbSystem = project.EbookDatabase;
            LORVAVEXProcnasaGLB.CONFIG.Password = project.PasswordPassword;
            LORVAVEXProcnasaGLB.CONFIG.ProjectName = project.ConfigurationName;
            LORVAVEXProcnasaGLB.CONFIG.Server = project.PasswordServer;
            LORVAVEXProcnasaGLB.CONFIG.Username = project.PasswordUser;
            LORVAVEXProcnasaGLB.CONFIG.LicenseCode = project.IdSerial.ToString();
            LORVAVEXProcnasaGLB.CONFIG.ProjectCode = project.ProjectCode;
            LORVAVEXProcnasaGLB.CONFIG.LicenseObjectId = project.LicenseObjectId;
            LORVAVEXProcnasaGLB.CONFIG.LicenseSerial = project.LicenseSerial;


            // A non-blank project user name selects SQL logins with uid and pwd; a blank one
            // selects Windows integrated security. In both branches the three strings share the
            // server and differ only in the database.
            if (!string.IsNullOrWhiteSpace(LORVAVEXProcnasaGLB.CONFIG.Username))
            {
                LORVAVEXProcnasaGLB.CONFIG.SystemConnectionString = string.Format(
                    "server={0};uid={1};pwd={2};database={3}",
                    LORVAVEXProcnasaGLB.CONFIG.Server.ToString().Trim(),
                    LORVAVEXProcnasaGLB.CONFIG.Username.ToString().Trim(),
                    LORVAVEXProcnasaGLB.CONFIG.Password.ToString().Trim(),
                    LORVAVEXProcnasaGLB.CONFIG.DbSystem.ToString().Trim());

                LORVAVEXProcnasaGLB.CONFIG.PassConnectionString = string.Format(
                    "server={0};uid={1};pwd={2};database={3}",
                    LORVAVEXProcnasaGLB.CONFIG.Server.ToString().Trim(),
                    LORVAVEXProcnasaGLB.CONFIG.Username.ToString().Trim(),
                    LORVAVEXProcnasaGLB.CONFIG.Password.ToString().Trim(),
                    LORVAVEXProcnasaGLB.CONFIG.DbPass.ToString().Trim());

                LORVAVEXProcnasaGLB.CONFIG.EstuderConnectionString = string.Format(
                    "server={0};uid={1};pwd={2};database={3}",
                    LORVAVEXProcnasaGLB.CONFIG.Server.ToString().Trim(),
                    LORVAVEXProcnasaGLB.CONFIG.Username.ToString().Trim(),
                    LORVAVEXProcnasaGLB.CONFIG.Password.ToString().Trim(),
                    LORVAVEXProcnasaGLB.CONFIG.DbEstuder.ToString().Trim());
            }
            else
            {
                LORVAVEXProcnasaGLB.CONFIG.SystemConnectionString = string.Format(
                    "Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}",
                    LORVAVEXProcnasaGLB.CONFIG.DbSystem.ToString().Trim(),
                    LORVAVEXProcnasaGLB.CONFIG.Server.ToString().Trim());

                LORVAVEXProcnasaGLB.CONFIG.PassConnectionString = string.Format(
                    "Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}",
                    LORVAVEXProcnasaGLB.CONFIG.DbPass.ToString().Trim(),
                    LORVAVEXProcnasaGLB.CONFIG.Server.ToString().Trim());

                LORVAVEXProcnasaGLB.CONFIG.EstuderConnectionString = string.Format(
                    "Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}",
                    LORVAVEXProcnasaGLB.CONFIG.DbEstuder.ToString().Trim(),
                    LORVAVEXProcnasaGLB.CONFIG.Server.ToString().Trim());
            }


            // The aliases are refreshed so that code reading them sees the new project rather than
            // the one Login set up.
            LORVAVEXProcnasaGLB.CONFIG.CONN_STRING_SIST = LORVAVEXProcnasaGLB.CONFIG.EstuderConnectionString;
            LORVAVEXProcnasaGLB.CONFIG.CONN_STRING_PASS = LORVAVEXProcnasaGLB.CONFIG.PassConnectionString;
            LORVAVEXProcnasaGLB.CONFIG.CONN_STRING_BOOK = LORVAVEXProcnasaGLB.CONFIG.SystemConnectionString;

            LORVAVEXProcnasaGLB.CONFIG.CLAVE_SISTEMA = Configuration.ProgramName;



            // The connection is checked again with the new project settings, and failing it throws
            // just as an unknown project does.
            if (!LORVAVEX.PROCNASA.DataAccess.SqlHelper.VerifyDatabaseConnection(LORVAVEXProcnasaGLB.CONFIG.SystemConnectionString))
            {
                throw new Exception(string.Format("No fue posible contectarse al proyecto especificado: {0}", projectId));
            }
        }

        #endregion
        #region CHK

        /// <summary>
        /// Builds the book structure through ChkDraberex; failures are logged under "Chk" plus the
        /// client name and not rethrown, so ExecuteOption still reports success.
        /// </summary>
        private void CHK()
        {
            try
            {

                ChkDraberex chk = new ChkDraberex();

                chk.ExecuteAssemblyBookStructure();

            }
            catch (Exception ex)
            {
                CFDI.Draberex.Core.Global.Funciones.Log("CHK: " + ex.Message, "Chk" + Configuration.ClientName);
            }
        }
        #endregion

        #region Download 
        /// <summary>
        /// The first extra parameter is read as the number of days back: "u p CFDIDOWN 7" sets
        /// BackDays to 7. As with CHK, any failure, including a missing or non-numeric first
        /// parameter, is only logged under the client name plus "Process", and the option still
        /// reports success.
        /// </summary>
        private void Download()
        {
            try
            {
                var _process = new CLS_DraberexProcess_BAL("", 0, "")
                {
                    BackDays = Convert.ToInt32(ParameterList.First())
                };
                _process.ExecuteProcess();

            }
            catch (Exception ex)
            {
                CFDI.Draberex.Core.Global.Funciones.Log("Download: " + ex.Message, Configuration.ClientName + "Process");
            }
        }
        #endregion
    }
}
