/*
 * Keeps a service's settings in one XML file, held in memory as the typed DataSet `Configuration`,
 * and maps its rows to and from entity objects. The tables hold tasks, task-list members
 * (TaskGroup), mail settings, email templates, scheduled tasks, conditional tasks and one general
 * settings row. Rows refer to each other only through string keys. LoadConfiguration runs from the
 * constructors: it reads the file, or backs it up and repairs it by pruning rows that point at
 * missing parents, or writes a default file when none exists. The
 * Insert/Update/Delete/Enable/SaveGeneralConfig methods change the DataSet and then rewrite the
 * whole file through SaveConfiguration. The helpers for child rows (TaskList and ConditionalTask
 * inserts and deletes) leave saving to their caller. Secret task and mail fields are stored
 * encrypted through CLS_Encryption, and template bodies live in separate .html files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Data = ServerZeroCore.DataLayer.DS_Configuration;
using Enumeradores = ServerZeroCore.Global.Enumeradores;
using Entidades = ServerZeroCore.EntityObjects;

namespace ServerZeroCore.DataLayer
{
    /// <summary>
    /// Every public method below reads or changes the one shared `Configuration` DataSet. Most of
    /// them catch any exception and rethrow a new one whose message is prefixed with the method
    /// name. Only the message text is carried over, so nested calls produce chained prefixes such
    /// as "InsertTask: InsertTaskList: ...".
    /// </summary>
    public class CLS_Configuration_DAL
    {
        #region Variables
        #endregion
        #region Propiedades
        /// <summary>
        /// Defaults to a CONFIG folder beside the application. Changing it after construction does
        /// not reload anything. It only changes where later saves, loads and email bodies go.
        /// </summary>
        public string ConfigurationPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CONFIG");
        /// <summary>
        /// Replaced wholesale by LoadConfiguration. Callers may hold a reference to an older
        /// instance if they cache it across a reload.
        /// </summary>
        public Data Configuration { get; private set; }
        #endregion
        #region Constructores
        /// <summary>
        /// Loads the configuration at once, so constructing the object fails if the file cannot be
        /// read, repaired or written.
        /// </summary>
        public CLS_Configuration_DAL()
        {
            try
            {
                this.LoadConfiguration();
            }
            catch (Exception ex)
            {
                // A failure surfaces as "CLS_Configuration_DAL: LoadConfiguration: ..." because
                // LoadConfiguration adds its own prefix first.
                throw new Exception(string.Format("CLS_Configuration_DAL: {0}", ex.Message));
            }
        }
        /// <summary>
        /// A null or blank path argument keeps the default CONFIG folder rather than failing.
        /// </summary>
        public CLS_Configuration_DAL(string ConfigurationPath)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ConfigurationPath))
                {
                    this.ConfigurationPath = ConfigurationPath;
                }

                this.LoadConfiguration();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CLS_Configuration_DAL: {0}", ex.Message));
            }
        }
        #endregion
        #region Funciones y Métodos

        #region Métodos generales

        /// <summary>
        /// Fills `Configuration` from disk, recovering from unreadable content, or creates a
        /// default file when none exists. Any failure is rethrown with the "LoadConfiguration:"
        /// prefix.
        /// </summary>
        public void LoadConfiguration()
        {
            try
            {
                // The path property is public and settable, so it is checked here before any file
                // access.
                if (string.IsNullOrWhiteSpace(this.ConfigurationPath))
                {
                    throw new Exception("No se recibió la ruta de la configuración.");
                }

                string ConfigurationFile = Path.Combine(this.ConfigurationPath, Properties.Resources.ConfigurationName);
                bool isNewFile = false;
                // The backup name is built up front but used only if the file cannot be loaded. It
                // is a 17-digit year-to-millisecond stamp plus ".BACKUP", placed in the same
                // folder as the configuration file.
                string ConfigBackup = Path.Combine(this.ConfigurationPath, string.Format("{0}.BACKUP", DateTime.Now.ToString("yyyyMMddHHmmssfff")));
                // Starts from a fresh, empty DataSet so a reload never merges with rows left from
                // an earlier load.
                this.Configuration = new Data();

                if (File.Exists(ConfigurationFile))
                {
                    try
                    {
                        // Reads the whole text first so the same string can be handed to TryToFix
                        // if parsing fails.
                        string ConfigXml = Global.Funciones.FileReadAllText(ConfigurationFile, 10000);

                        try
                        {
                            using (StringReader XmlStringReader = new StringReader(ConfigXml))
                            {
                                // ReadXml loads the rows into the typed tables. Any parse or
                                // constraint error lands in the catch blocks below.
                                this.Configuration.ReadXml(XmlStringReader);
                            }

                        }
                        catch (OutOfMemoryException) 
                        {
                            // Memory exhaustion is passed on unchanged instead of being treated as
                            // a corrupt file.
                            throw;
                        }
                        catch
                        {
                            // The first parse failure moves the original file aside as the backup.
                            // The flag makes sure the move happens once, because the outer handler
                            // below may reach the same step after a failed repair.
                            if (!isNewFile)
                            {
                                File.Move(ConfigurationFile, ConfigBackup);
                                isNewFile = true;
                            }

                            // TryToFix strips scheduled tasks, task-list members and conditional
                            // tasks whose referenced keys are missing. If the text is not
                            // well-formed XML it comes back unchanged, so the ReadXml below throws
                            // again.
                            ConfigXml = this.TryToFix(ConfigXml);
                            // Discards any rows the failed first read had already loaded before
                            // reading the repaired text.
                            this.Configuration = new Data();

                            using (StringReader XmlStringReader = new StringReader(ConfigXml))
                            {
                                this.Configuration.ReadXml(XmlStringReader);
                            }

                            // The repaired data is written under the original file name, so the
                            // next start loads it normally. The broken original stays in the
                            // backup file.
                            this.Configuration.WriteXml(ConfigurationFile);
                        }
                        
                    }
                    catch (IOException)
                    {
                        // File access errors are passed on as they are, so a locked or unreadable
                        // file is reported instead of replaced.
                        throw;
                    }
                    catch (OutOfMemoryException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached when the repaired text still cannot be loaded, or on any other
                        // non-IO failure. If the original was not already moved it is backed up
                        // now, and the file is replaced with an empty configuration.
                        if (!isNewFile)
                        {
                            File.Move(ConfigurationFile, ConfigBackup);
                            isNewFile = true;
                        }

                        this.Configuration = new Data();
                        // This empty DataSet gets no GeneralConfig row, because the return below
                        // skips the default seeding for any existing file.
                        this.Configuration.WriteXml(ConfigurationFile);
                    }

                    // Every path that found an existing file ends here. The directory creation and
                    // default row below run only when no file was found.
                    return;
                }

                if (!Directory.Exists(this.ConfigurationPath))
                {
                    Directory.CreateDirectory(this.ConfigurationPath);
                }

                // `Configuration` was just created empty, so this always adds the single default
                // GeneralConfig row when no file existed.
                if (this.Configuration.GeneralConfig.Rows.Count <= 0)
                {
                    Data.GeneralConfigRow mGeneralConfigRow = (this.Configuration.GeneralConfig.NewRow() as Data.GeneralConfigRow);
                    // A new installation gets both ports set to 3578 and an empty client host
                    // name. SaveGeneralConfig later overwrites this row in place.
                    mGeneralConfigRow.ClientPort = 3578;
                    mGeneralConfigRow.ServicePort = 3578;
                    mGeneralConfigRow.ClientHostName = string.Empty;
                    this.Configuration.GeneralConfig.Rows.Add(mGeneralConfigRow);
                }

                // Creates the configuration file so the next load finds it.
                this.Configuration.WriteXml(ConfigurationFile);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("LoadConfiguration: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Overwrites the configuration file with the full current contents of the DataSet. Every
        /// top-level write method calls this after changing rows, and removed rows simply disappear
        /// from the file.
        /// </summary>
        public void SaveConfiguration()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.ConfigurationPath))
                {
                    throw new Exception("No se recibió la ruta de la configuración.");
                }

                // Creates the folder on demand, since ConfigurationPath may have been changed to a
                // new location after loading.
                if (!Directory.Exists(this.ConfigurationPath))
                {
                    Directory.CreateDirectory(this.ConfigurationPath);
                }

                string ConfigurationFile = Path.Combine(this.ConfigurationPath, Properties.Resources.ConfigurationName);
                this.Configuration.WriteXml(ConfigurationFile);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SaveConfiguration: {0}", ex.Message));
            }
        }

        #endregion

        #region Tareas

        /// <summary>
        /// Devuelve la tarea de la configuración que coincida con los parámetros recibidos.
        /// </summary>
        public Entidades.CLS_Task_Info GetEntityTask(Data.TaskRow TaskRow)
        {
            // Builds a task entity from a row. Each optional column is copied only when it is not
            // DBNull, because typed-row getters throw on DBNull values, and otherwise the entity
            // keeps its own default. Key is read without that check.
            try
            {
                Entidades.CLS_Task_Info Task = new Entidades.CLS_Task_Info();

                Task.Key = TaskRow.Key;

                if (!TaskRow.IsTaskTypeNull())
                {
                    // Stored as an int. A number with no matching enum member is cast without
                    // error and yields an undefined eTipoTarea value.
                    Task.TaskType = (Enumeradores.eTipoTarea)TaskRow.TaskType;
                }

                if (!TaskRow.IsTaskDescriptionNull())
                {
                    Task.TaskDescription = TaskRow.TaskDescription;
                }

                if (!TaskRow.IsPathNull())
                {
                    Task.Path = TaskRow.Path;
                }

                if (!TaskRow.IsParametersNull())
                {
                    Task.Parameters = TaskRow.Parameters;
                }

                if (!TaskRow.IsServerNull())
                {
                     Task.Server = TaskRow.Server;
                }

                if (!TaskRow.IsUserNull())
                {
                    Task.User = TaskRow.User;
                }

                // The three secret columns are decrypted only when they hold non-blank text. A
                // blank stored value leaves the entity property at its default instead of calling
                // Decrypt on it.
                if (!TaskRow.IsPasswordNull() && !string.IsNullOrWhiteSpace(TaskRow.Password))
                {
                    Task.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(TaskRow.Password);
                }

                if (!TaskRow.IsDataBaseNull())
                {
                    Task.DataBase = TaskRow.DataBase;
                }

                if (!TaskRow.IsEmailTemplateKeyNull())
                {
                    Task.EmailTemplateKey = TaskRow.EmailTemplateKey;
                }

                if (!TaskRow.IsAuthorizationNull() && !string.IsNullOrWhiteSpace(TaskRow.Authorization))
                {
                    Task.Authorization = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(TaskRow.Authorization);
                }

                if (!TaskRow.IsAppIdNull() && !string.IsNullOrWhiteSpace(TaskRow.AppId))
                {
                    Task.AppId = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(TaskRow.AppId);
                }

                if (!TaskRow.IsTitleNull())
                {
                    Task.Title = TaskRow.Title;
                }

                if (!TaskRow.IsMessageNull())
                {
                    Task.Message = TaskRow.Message;
                }

                if (!TaskRow.IsDescriptionNull())
                {
                    Task.Description = TaskRow.Description;
                }

                if (!TaskRow.IsBackgroundAppNull())
                {
                    Task.BackgroundApp = TaskRow.BackgroundApp;
                }

                if (!TaskRow.IsIndexNull())
                {
                    Task.Index = TaskRow.Index;
                }

                if (!TaskRow.IsProjectIdNull())
                {
                    Task.ProjectId = TaskRow.ProjectId;
                }

                if (!TaskRow.IsPriorityNull())
                {
                    Task.Priority = TaskRow.Priority;
                }

                if (!TaskRow.IsTimeOutNull())
                {
                    Task.TimeOut = TaskRow.TimeOut;
                }

                if (!TaskRow.IsKillOnTimeOutNull())
                {
                    Task.KillOnTimeOut = TaskRow.KillOnTimeOut;
                }

                if (!TaskRow.IsRemoteExecutionNull())
                {
                    Task.RemoteExecution = TaskRow.RemoteExecution;
                }

                if (!TaskRow.IsURLNull())
                {
                    Task.URL = TaskRow.URL;
                }

                // Task lists also load their member references from TaskGroup. Members come back
                // as keys only, so building a list task never loads the member tasks themselves.
                if (Task.TaskType == Enumeradores.eTipoTarea.LISTA_DE_TAREAS)
                {
                    Task.TasksList = this.GetEntityTaskList(Task.Key);
                }

                return Task;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityTask: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Devuelve la tarea de la configuración que coincida con la llave recibida.
        /// </summary>
        /// <param name="TaskKey">Llave de la tarea.</param>
        public Entidades.CLS_Task_Info GetEntityTask(string TaskKey)
        {
            // Returns null for a null or empty key or for no match. If several rows share the key,
            // only the first one returned by Select is used.
            try
            {
                if (string.IsNullOrEmpty(TaskKey))
                {
                    return null;
                }

                // Builds a DataTable filter such as Key='abc'. The key is placed between single
                // quotes exactly as given.
                Data.TaskRow[] TaskRows = this.Configuration.Task.Select(string.Format("{0}='{1}'", "Key", TaskKey)) as Data.TaskRow[];

                if (TaskRows != null && TaskRows.Length > 0)
                {
                    return this.GetEntityTask(TaskRows[0]);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityTask: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Goes from a scheduled task to the task it runs. Returns null when the scheduled task is
        /// missing or has a blank TaskKey. The conditional tasks loaded along the way are not used.
        /// </summary>
        public Entidades.CLS_Task_Info GetEntityTaskByScheduledTask(string ScheduledTaskKey)
        {
            try
            {
                Entidades.CLS_ScheduledTask_Info ScheduledTask = this.GetEntityScheduledTask(ScheduledTaskKey);

                if (ScheduledTask != null && !string.IsNullOrWhiteSpace(ScheduledTask.TaskKey))
                {
                    return this.GetEntityTask(ScheduledTask.TaskKey);
                }
                else 
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityTaskByScheduledTask: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Adds a task row and returns its key, generating one when the entity's Key is blank. For
        /// list tasks it also syncs the TaskGroup members, then saves once.
        /// </summary>
        public string InsertTask(Entidades.CLS_Task_Info TaskInfo)
        {
            try
            {
                Data.TaskRow TaskRow = (this.Configuration.Task.NewRow() as Data.TaskRow);

                // BeginEdit/EndEdit group the column assignments so the row's changes are
                // committed together at EndEdit.
                TaskRow.BeginEdit();

                TaskRow.Key = string.IsNullOrWhiteSpace(TaskInfo.Key) ? Global.Funciones.GenerateId() : TaskInfo.Key;
                TaskRow.TaskType = (int)TaskInfo.TaskType;
                TaskRow.TaskDescription = TaskInfo.TaskDescription;
                TaskRow.Path = TaskInfo.Path;
                TaskRow.Parameters = TaskInfo.Parameters;
                TaskRow.Server = TaskInfo.Server;
                TaskRow.User = TaskInfo.User;

                // Secrets are encrypted only when provided. On a new row a missing password,
                // authorization or AppId simply leaves that column unset.
                if(!string.IsNullOrEmpty(TaskInfo.Password))
                TaskRow.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(TaskInfo.Password);

                TaskRow.DataBase = TaskInfo.DataBase;
                TaskRow.EmailTemplateKey = TaskInfo.EmailTemplateKey;

                if (!string.IsNullOrEmpty(TaskInfo.Authorization))
                    TaskRow.Authorization = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(TaskInfo.Authorization);

                if (!string.IsNullOrEmpty(TaskInfo.AppId))
                    TaskRow.AppId = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(TaskInfo.AppId);

                TaskRow.Title = TaskInfo.Title;
                TaskRow.Message = TaskInfo.Message;
                TaskRow.Description = TaskInfo.Description;
                TaskRow.BackgroundApp = TaskInfo.BackgroundApp;
                TaskRow.Index = TaskInfo.Index;
                TaskRow.ProjectId = TaskInfo.ProjectId;
                TaskRow.Priority = TaskInfo.Priority;
                TaskRow.TimeOut = TaskInfo.TimeOut;
                TaskRow.KillOnTimeOut = TaskInfo.KillOnTimeOut;
                TaskRow.RemoteExecution = TaskInfo.RemoteExecution;
                TaskRow.URL = TaskInfo.URL;

                TaskRow.EndEdit();

                // The task row is added before its list members, and the file is written only
                // once, after both are in place.
                this.Configuration.Task.Rows.Add(TaskRow);

                if (TaskInfo.TaskType == Enumeradores.eTipoTarea.LISTA_DE_TAREAS)
                {
                    // Uses the incoming key, not the generated one. When the caller left Key
                    // blank, DeleteTaskList returns at once and InsertTaskList then files every
                    // member under the generated key. When Key was given, stored members of that
                    // list that are absent from TasksList are removed first.
                    this.DeleteTaskList(TaskInfo.Key, TaskInfo.TasksList);
                    this.InsertTaskList(TaskRow.Key, TaskInfo.TasksList);
                }

                this.SaveConfiguration();
                return TaskRow.Key;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("InsertTask: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Overwrites an existing task identified by TaskInfo.Key and returns that key, or returns
        /// null without saving when no row matches. The Key column itself is never changed.
        /// </summary>
        public string UpdateTask(Entidades.CLS_Task_Info TaskInfo)
        {
            try
            {
                DataRow[] mRows = this.Configuration.Task.Select(string.Format("{0}='{1}'", "Key", TaskInfo.Key));

                if (mRows != null && mRows.Length > 0)
                {
                    Data.TaskRow TaskRow = mRows[0] as Data.TaskRow;

                    TaskRow.BeginEdit();

                    TaskRow.TaskType = (int)TaskInfo.TaskType;
                    TaskRow.TaskDescription = TaskInfo.TaskDescription;
                    TaskRow.Path = TaskInfo.Path;
                    TaskRow.Parameters = TaskInfo.Parameters;
                    TaskRow.Server = TaskInfo.Server;
                    TaskRow.User = TaskInfo.User;

                    // A blank password, authorization or AppId keeps the stored encrypted value.
                    // So callers that do not reload secrets can update other fields without
                    // erasing them.
                    if (!string.IsNullOrEmpty(TaskInfo.Password))
                        TaskRow.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(TaskInfo.Password);

                    TaskRow.DataBase = TaskInfo.DataBase;
                    TaskRow.EmailTemplateKey = TaskInfo.EmailTemplateKey;

                    if (!string.IsNullOrEmpty(TaskInfo.Authorization))
                        TaskRow.Authorization = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(TaskInfo.Authorization);

                    if (!string.IsNullOrEmpty(TaskInfo.AppId))
                        TaskRow.AppId = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(TaskInfo.AppId);

                    TaskRow.Title = TaskInfo.Title;
                    TaskRow.Message = TaskInfo.Message;
                    TaskRow.Description = TaskInfo.Description;
                    TaskRow.BackgroundApp = TaskInfo.BackgroundApp;
                    TaskRow.Index = TaskInfo.Index;
                    TaskRow.ProjectId = TaskInfo.ProjectId;
                    TaskRow.Priority = TaskInfo.Priority;
                    TaskRow.TimeOut = TaskInfo.TimeOut;
                    TaskRow.KillOnTimeOut = TaskInfo.KillOnTimeOut;
                    TaskRow.RemoteExecution = TaskInfo.RemoteExecution;
                    TaskRow.URL = TaskInfo.URL;

                    TaskRow.EndEdit();

                    // Syncs list membership in two steps. First it drops members whose Key is not
                    // in TasksList. Then it updates the members whose Key matches and adds the
                    // rest with fresh keys. Example: stored members A and B, incoming A plus a
                    // keyless item gives A kept and updated, B removed, one new row added.
                    if (TaskInfo.TaskType == Enumeradores.eTipoTarea.LISTA_DE_TAREAS)
                    {
                        this.DeleteTaskList(TaskInfo.Key, TaskInfo.TasksList);
                        this.InsertTaskList(TaskInfo.Key, TaskInfo.TasksList);
                    }

                    this.SaveConfiguration();
                    return TaskRow.Key;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("UpdateTask: {0}", ex.Message));
            }
        }


        /// <summary>
        /// Removes one task by key. Returns false if none matched, or true after saving. Scheduled
        /// tasks and conditional tasks that refer to this key are left untouched here.
        /// </summary>
        public bool DeleteTask(string TaskKey)
        {
            try
            {
                DataRow[] mRows = this.Configuration.Task.Select(string.Format("{0}='{1}'", "Key", TaskKey));

                if (mRows != null && mRows.Length > 0)
                {
                    Data.TaskRow TaskRow = mRows[0] as Data.TaskRow;
                    // The type is taken before the row leaves the table, so the cascade decision
                    // below does not depend on reading a removed row.
                    int TaskType = TaskRow.TaskType;
                    this.Configuration.Task.RemoveTaskRow(TaskRow);

                    if (TaskType == (int)Enumeradores.eTipoTarea.LISTA_DE_TAREAS)
                    {
                        // A null list makes DeleteTaskList remove every TaskGroup row owned by
                        // this list. Rows in other lists that name this task as a member remain.
                        this.DeleteTaskList(TaskKey, null);
                    }

                    this.SaveConfiguration();
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteTask: {0}", ex.Message));
            }
        }


        /// <summary>
        /// Returns the members of the list task with the given key, as TaskGroup row keys plus
        /// member task keys. The list is always non-null and is empty for a blank key or when there
        /// are no members.
        /// </summary>
        public List<Entidades.CLS_Task_Info.CLS_TaskList_Info> GetEntityTaskList(String TaskKey)
        {
            try
            {
                List<Entidades.CLS_Task_Info.CLS_TaskList_Info> TaskList = new List<Entidades.CLS_Task_Info.CLS_TaskList_Info>();

                if (!string.IsNullOrWhiteSpace(TaskKey) && this.Configuration.TaskGroup.Rows.Count > 0)
                {
                    Data.TaskGroupRow[] TaskGroupRows = this.Configuration.TaskGroup.Select(string.Format("{0}='{1}'", "TaskListKey", TaskKey)) as Data.TaskGroupRow[];

                    if (TaskGroupRows != null && TaskGroupRows.Length > 0)
                    {
                        foreach (Data.TaskGroupRow TaskGroupRow in TaskGroupRows)
                        {
                            Entidades.CLS_Task_Info.CLS_TaskList_Info Task = new Entidades.CLS_Task_Info.CLS_TaskList_Info()
                            {
                                Key = TaskGroupRow.Key,
                                TaskKey = TaskGroupRow.TaskKey
                            };

                            TaskList.Add(Task);
                        }
                    }
                }

                return TaskList;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityTaskList: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Upserts members of a list without saving. An item whose Key matches an existing member
        /// of this same list updates that row. Any other item, including one carrying a key that is
        /// not found, becomes a new row with a freshly generated key. The new key is not written
        /// back to the item.
        /// </summary>
        public void InsertTaskList(string TaskKey, List<Entidades.CLS_Task_Info.CLS_TaskList_Info> TaskList)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(TaskKey) && TaskList != null && TaskList.Count > 0)
                {
                    foreach (Entidades.CLS_Task_Info.CLS_TaskList_Info iTask in TaskList)
                    {
                        bool isNewRecord = false;
                        Data.TaskGroupRow TaskGroupRow = null;

                        if (!string.IsNullOrWhiteSpace(iTask.Key))
                        {
                            // The lookup is limited to rows of this list, so a member key that
                            // belongs to another list is treated as not found.
                            Data.TaskGroupRow[] TaskGroupRows = this.Configuration.TaskGroup.Select(string.Format("{0}='{1}' AND {2}='{3}'", "TaskListKey", TaskKey, "Key", iTask.Key)) as Data.TaskGroupRow[];

                            if (TaskGroupRows != null && TaskGroupRows.Length > 0)
                            {
                                TaskGroupRow = TaskGroupRows[0];
                            }
                        }

                        if (TaskGroupRow == null)
                        {
                            TaskGroupRow = this.Configuration.TaskGroup.NewRow() as Data.TaskGroupRow;
                            isNewRecord = true;
                        }

                        TaskGroupRow.BeginEdit();
                        TaskGroupRow.Key = isNewRecord ? Global.Funciones.GenerateId() : iTask.Key;
                        TaskGroupRow.TaskListKey = TaskKey;
                        TaskGroupRow.TaskKey = iTask.TaskKey;
                        TaskGroupRow.EndEdit();

                        if (isNewRecord)
                        {
                            this.Configuration.TaskGroup.Rows.Add(TaskGroupRow);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("InsertTaskList: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Removes the members of list TaskKey that are not kept by TaskList, without saving.
        /// Members are matched by Key, ignoring case. A null or empty TaskList removes all of them,
        /// and items with a blank Key never keep a row.
        /// </summary>
        public void DeleteTaskList(string TaskKey, List<Entidades.CLS_Task_Info.CLS_TaskList_Info> TaskList)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(TaskKey) && this.Configuration.TaskGroup.Rows.Count > 0)
                {
                    Data.TaskGroupRow[] TaskGroupRows = this.Configuration.TaskGroup.Select(string.Format("{0}='{1}'", "TaskListKey", TaskKey)) as Data.TaskGroupRow[];

                    if (TaskGroupRows != null && TaskGroupRows.Length > 0)
                    {
                        // Loops over the array returned by Select rather than the table's row
                        // collection, so removing rows inside the loop does not disturb the
                        // enumeration.
                        foreach (Data.TaskGroupRow iTask in TaskGroupRows)
                        {
                            if (TaskList == null || TaskList.Count <= 0 || TaskList.Find(x => !string.IsNullOrEmpty(x.Key) && x.Key.Equals(iTask.Key, StringComparison.OrdinalIgnoreCase)) == null)
                            {
                                this.Configuration.TaskGroup.RemoveTaskGroupRow(iTask);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteTaskList: {0}", ex.Message));
            }
        }
        #endregion

        #region Configuración de correo

        /// <summary>
        /// Maps a mail settings row to its entity. Unlike the task secrets, the password is
        /// decrypted whenever the column is not DBNull, even if it holds an empty string.
        /// </summary>
        public Entidades.CLS_EmailConfig_Info GetEntityMailConfig(Data.EmailConfigRow EmailConfigRow)
        {
            try
            {
                Entidades.CLS_EmailConfig_Info MailConfig = new Entidades.CLS_EmailConfig_Info();

                MailConfig.Key = EmailConfigRow.Key;

                if (!EmailConfigRow.IsServerNull())
                {
                    MailConfig.Server = EmailConfigRow.Server;
                }

                if (!EmailConfigRow.IsPortNull())
                {
                    MailConfig.Port = EmailConfigRow.Port;
                }

                if (!EmailConfigRow.IsLoginNull())
                {
                    MailConfig.Login = EmailConfigRow.Login;
                }

                if (!EmailConfigRow.IsPasswordNull())
                {
                    MailConfig.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(EmailConfigRow.Password);
                }

                if (!EmailConfigRow.IsEnableSSLNull())
                {
                    MailConfig.EnableSSL = EmailConfigRow.EnableSSL;
                }

                return MailConfig;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityMailConfig: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Reads only the first EmailConfig row and returns null when the table is empty. The
        /// mapping duplicates the overload above, so a change to one must be copied to the other.
        /// </summary>
        public Entidades.CLS_EmailConfig_Info GetEntityMailConfig()
        {
            try
            {

                if (this.Configuration.EmailConfig.Rows.Count <= 0)
                {
                    return null;
                }

                Data.EmailConfigRow EmailConfigRow = this.Configuration.EmailConfig.Rows[0] as Data.EmailConfigRow;

                Entidades.CLS_EmailConfig_Info MailConfig = new Entidades.CLS_EmailConfig_Info();

                MailConfig.Key = EmailConfigRow.Key;

                if (!EmailConfigRow.IsServerNull())
                {
                    MailConfig.Server = EmailConfigRow.Server;
                }

                if (!EmailConfigRow.IsPortNull())
                {
                    MailConfig.Port = EmailConfigRow.Port;
                }

                if (!EmailConfigRow.IsLoginNull())
                {
                    MailConfig.Login = EmailConfigRow.Login;
                }

                if (!EmailConfigRow.IsPasswordNull())
                {
                    MailConfig.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(EmailConfigRow.Password);
                }

                if (!EmailConfigRow.IsEnableSSLNull())
                {
                    MailConfig.EnableSSL = EmailConfigRow.EnableSSL;
                }

                return MailConfig;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityMailConfig: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Appends a mail settings row and saves. Nothing stops several rows from existing, but the
        /// parameterless GetEntityMailConfig only ever returns the first.
        /// </summary>
        public string InsertMailConfig(Entidades.CLS_EmailConfig_Info EmailConfigInfo)
        {
            try
            {
                Data.EmailConfigRow EmailConfigRow = this.Configuration.EmailConfig.NewRow() as Data.EmailConfigRow;

                EmailConfigRow.BeginEdit();

                EmailConfigRow.Key = string.IsNullOrWhiteSpace(EmailConfigInfo.Key) ? Global.Funciones.GenerateId() : EmailConfigInfo.Key;
                EmailConfigRow.Server = EmailConfigInfo.Server;
                EmailConfigRow.Port = EmailConfigInfo.Port;
                EmailConfigRow.Login = EmailConfigInfo.Login;
                // The password is passed to Encrypt unconditionally, unlike task secrets, which
                // are skipped when empty.
                EmailConfigRow.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(EmailConfigInfo.Password);
                EmailConfigRow.EnableSSL = EmailConfigInfo.EnableSSL;

                EmailConfigRow.EndEdit();

                this.Configuration.EmailConfig.Rows.Add(EmailConfigRow);

                this.SaveConfiguration();

                return EmailConfigRow.Key;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("InsertMailConfig: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Overwrites the mail settings row matching the entity's Key and returns that key, or
        /// returns null when none matches. The password is re-encrypted on every update, so the
        /// caller must supply the current clear password or it is replaced.
        /// </summary>
        public string UpdateMailConfig(Entidades.CLS_EmailConfig_Info EmailConfigInfo)
        {
            try
            {
                DataRow[] mRows = this.Configuration.EmailConfig.Select(string.Format("{0}='{1}'", "Key", EmailConfigInfo.Key));

                if (mRows != null && mRows.Length > 0)
                {
                    Data.EmailConfigRow EmailConfigRow = mRows[0] as Data.EmailConfigRow;

                    EmailConfigRow.BeginEdit();

                    EmailConfigRow.Server = EmailConfigInfo.Server;
                    EmailConfigRow.Port = EmailConfigInfo.Port;
                    EmailConfigRow.Login = EmailConfigInfo.Login;
                    EmailConfigRow.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(EmailConfigInfo.Password);
                    EmailConfigRow.EnableSSL = EmailConfigInfo.EnableSSL;

                    EmailConfigRow.EndEdit();

                    this.SaveConfiguration();

                    return EmailConfigRow.Key;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("UpdateMailConfig: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Removes the mail settings row with the given key and saves. Returns false if no row
        /// matched.
        /// </summary>
        public bool DeleteMailConfig(string EmailConfigKey)
        {
            try
            {
                DataRow[] mRows = this.Configuration.EmailConfig.Select(string.Format("{0}='{1}'", "Key", EmailConfigKey));

                if (mRows != null && mRows.Length > 0)
                {
                    Data.EmailConfigRow EmailConfigRow = mRows[0] as Data.EmailConfigRow;
                    this.Configuration.EmailConfig.RemoveEmailConfigRow(EmailConfigRow);
                    this.SaveConfiguration();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteMailConfig: {0}", ex.Message));
            }
        }
        #endregion

        #region Templates de correo

        /// <summary>
        /// Builds a template entity from its row. The body is not stored in the XML and is read
        /// from the template's .html file, so Body is null when that file does not exist.
        /// </summary>
        public Entidades.CLS_EmailTemplate_Info GetEntityEmailTemplate(Data.EmailTemplateRow EmailTemplateRow)
        {
            try
            {
                Entidades.CLS_EmailTemplate_Info EmailTemplate = new Entidades.CLS_EmailTemplate_Info();

                EmailTemplate.Key = EmailTemplateRow.Key;

                if (!EmailTemplateRow.IsReceiversNull())
                {
                    EmailTemplate.Receivers = EmailTemplateRow.Receivers;
                }

                if (!EmailTemplateRow.IsCCNull())
                {
                    EmailTemplate.CC = EmailTemplateRow.CC;
                }

                if (!EmailTemplateRow.IsSubjectNull())
                {
                    EmailTemplate.Subject = EmailTemplateRow.Subject;
                }

                EmailTemplate.Body = this.LoadEmailBody(EmailTemplateRow.Key);             

                return EmailTemplate;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityEmailTemplate: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Looks a template up by key and maps the first match, or returns null.
        /// </summary>
        public Entidades.CLS_EmailTemplate_Info GetEntityEmailTemplate(string EmailTemplateKey)
        {
            try
            {
                Data.EmailTemplateRow[] mRows = this.Configuration.EmailTemplate.Select(string.Format("{0}='{1}'", "Key", EmailTemplateKey)) as Data.EmailTemplateRow[];

                if (mRows != null && mRows.Length > 0)
                {
                    return GetEntityEmailTemplate(mRows[0]);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityEmailTemplate: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Creates a template row and writes its body file, then saves and returns the key. The
        /// body file is written before the row is added to the table. If that write throws,
        /// CancelEdit discards the pending values and the row is never added.
        /// </summary>
        public string InsertEmailTemplate(Entidades.CLS_EmailTemplate_Info EmailTemplateInfo)
        {
            try
            {
                Data.EmailTemplateRow EmailTemplateRow = this.Configuration.EmailTemplate.NewRow() as Data.EmailTemplateRow;

                EmailTemplateRow.BeginEdit();
                try
                {
                    EmailTemplateRow.Key = string.IsNullOrWhiteSpace(EmailTemplateInfo.Key) ? Global.Funciones.GenerateId() : EmailTemplateInfo.Key;

                    EmailTemplateRow.Receivers = EmailTemplateInfo.Receivers;
                    EmailTemplateRow.CC = EmailTemplateInfo.CC;
                    EmailTemplateRow.Subject = EmailTemplateInfo.Subject;

                    this.SaveEmailBody(EmailTemplateRow.Key, EmailTemplateInfo.Body);

                    EmailTemplateRow.EndEdit();

                    this.Configuration.EmailTemplate.Rows.Add(EmailTemplateRow);
                    this.SaveConfiguration();
                    return EmailTemplateRow.Key;
                }
                catch (Exception ex) 
                {
                    EmailTemplateRow.CancelEdit();
                    // Hands the exception to the outer handler, which adds the method prefix to
                    // its message.
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("InsertEmailTemplate: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Updates the recipients, CC and subject of the template matching the entity's Key and
        /// rewrites its body file. Returns the key, or null when no row matches.
        /// </summary>
        public string UpdateEmailTemplate(Entidades.CLS_EmailTemplate_Info EmailTemplateInfo)
        {
            try
            {
                DataRow[] mRows = this.Configuration.EmailTemplate.Select(string.Format("{0}='{1}'", "Key", EmailTemplateInfo.Key));

                if (mRows != null && mRows.Length > 0)
                {
                    Data.EmailTemplateRow EmailTemplateRow = mRows[0] as Data.EmailTemplateRow;

                    EmailTemplateRow.BeginEdit();

                    try
                    {
                        EmailTemplateRow.Receivers = EmailTemplateInfo.Receivers;
                        EmailTemplateRow.CC = EmailTemplateInfo.CC;
                        EmailTemplateRow.Subject = EmailTemplateInfo.Subject;

                        // The body file is rewritten before EndEdit. A failure here cancels the
                        // pending column edits, but any file already written stays on disk.
                        this.SaveEmailBody(EmailTemplateInfo.Key, EmailTemplateInfo.Body);

                        EmailTemplateRow.EndEdit();
                        this.SaveConfiguration();

                        return EmailTemplateRow.Key;

                    }
                    catch (Exception ex)
                    {
                        EmailTemplateRow.CancelEdit();
                        throw ex;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("UpdateEmailTemplate: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Removes only the template row. Its .html body file in EMAIL_TEMPLATES stays on disk.
        /// </summary>
        public bool DeletEmailTemplate(string EmailTemplateKey)
        {
            try
            {
                DataRow[] mRows = this.Configuration.EmailTemplate.Select(string.Format("{0}='{1}'", "Key", EmailTemplateKey));

                if (mRows != null && mRows.Length > 0)
                {
                    Data.EmailTemplateRow EmailTemplateRow = mRows[0] as Data.EmailTemplateRow;
                    this.Configuration.EmailTemplate.RemoveEmailTemplateRow(EmailTemplateRow);
                    this.SaveConfiguration();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeletEmailTemplate: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Writes a template body to CONFIG/EMAIL_TEMPLATES/{key}.html, creating the folder when
        /// needed. A blank key silently does nothing. This does not touch the XML configuration or
        /// call SaveConfiguration.
        /// </summary>
        public void SaveEmailBody(string EmailTemplateKey, string EmailBody)
        {
            if (string.IsNullOrWhiteSpace(EmailTemplateKey))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(this.ConfigurationPath))
            {
                throw new Exception("No se recibió la ruta de la configuración.");
            }

            string EmailTemplateBodyPath = Path.Combine(this.ConfigurationPath, "EMAIL_TEMPLATES");

            if (!Directory.Exists(EmailTemplateBodyPath))
            {
                Directory.CreateDirectory(EmailTemplateBodyPath);
            }

            // The key is trimmed for the file name, so keys differing only in surrounding spaces
            // share one body file.
            string EmailTemplateBodyFile = Path.Combine(EmailTemplateBodyPath, $"{EmailTemplateKey.Trim()}.html");

            Global.Funciones.FileWriteAllText(EmailTemplateBodyFile, EmailBody, 10000);
        }

        /// <summary>
        /// Reads a template body from the same path SaveEmailBody writes to. Returns null for a
        /// blank key or a missing file, and throws only when ConfigurationPath is blank.
        /// </summary>
        public string LoadEmailBody(string EmailTemplateKey)
        {
            if (string.IsNullOrWhiteSpace(EmailTemplateKey))
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(this.ConfigurationPath))
            {
                throw new Exception("No se recibió la ruta de la configuración.");
            }

            string EmailTemplateBodyFile = Path.Combine(Path.Combine(this.ConfigurationPath, "EMAIL_TEMPLATES"), $"{EmailTemplateKey.Trim()}.html");
            
            if (File.Exists(EmailTemplateBodyFile))
            {
                return Global.Funciones.FileReadAllText(EmailTemplateBodyFile, 10000);
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Tareas programadas

        /// <summary>
        /// Maps a scheduled task row to its entity. Enabled is read without a DBNull check. The
        /// other columns are copied only when set, and the day strings are decoded back into
        /// arrays.
        /// </summary>
        public Entidades.CLS_ScheduledTask_Info GetEntityScheduledTask(Data.ScheduledTaskRow ScheduledTaskRow)
        {
            try
            {
                Entidades.CLS_ScheduledTask_Info ScheduledTask = new Entidades.CLS_ScheduledTask_Info();

                ScheduledTask.Key = ScheduledTaskRow.Key;
                ScheduledTask.Enabled = ScheduledTaskRow.Enabled;

                if (!ScheduledTaskRow.IsTaskKeyNull())
                {
                    ScheduledTask.TaskKey = ScheduledTaskRow.TaskKey;
                }

                if (!ScheduledTaskRow.IsPeriodicityNull())
                {
                    ScheduledTask.Periodicity = (Enumeradores.ePeriodicidad)ScheduledTaskRow.Periodicity;
                }

                if (!ScheduledTaskRow.IsFrequencyNull())
                {
                    ScheduledTask.Frequency = ScheduledTaskRow.Frequency;
                }

                if (!ScheduledTaskRow.IsOcurrencesNull())
                {
                    ScheduledTask.Ocurrences = ScheduledTaskRow.Ocurrences;
                }

                if (!ScheduledTaskRow.IsDateNull())
                {
                    ScheduledTask.Date = ScheduledTaskRow.Date;
                }

                if (!ScheduledTaskRow.IsTimeNull())
                {
                    ScheduledTask.Time = ScheduledTaskRow.Time;
                }

                if (!ScheduledTaskRow.IsRetriesNull())
                {
                    ScheduledTask.Retries = ScheduledTaskRow.Retries;
                }

                if (!ScheduledTaskRow.IsRetryTimeNull())
                {
                    ScheduledTask.RetryTime = ScheduledTaskRow.RetryTime;
                }

                if (!ScheduledTaskRow.IsMonitorTimeNull())
                {
                    ScheduledTask.MonitorTime = ScheduledTaskRow.MonitorTime;
                }

                if (!ScheduledTaskRow.IsDaysOfWeekNull())
                {
                    // DaysOfWeek is stored as the undelimited concatenation produced by
                    // ConvertSelectedDaysOfWeek, and GetSelectedDaysOfWeek turns it back into a
                    // list.
                    ScheduledTask.DaysOfWeek = Global.Funciones.GetSelectedDaysOfWeek(ScheduledTaskRow.DaysOfWeek).ToArray();
                }

                if (!ScheduledTaskRow.IsDaysOfMonthNull())
                {
                    // DaysOfMonth is stored comma-separated, as written by InsertScheduledTask and
                    // UpdateScheduledTask. GetSelectedDaysOfMonth parses it back.
                    ScheduledTask.DaysOfMonth = Global.Funciones.GetSelectedDaysOfMonth(ScheduledTaskRow.DaysOfMonth).ToArray();
                }

                if (!ScheduledTaskRow.IsMonthRuleNull())
                {
                    ScheduledTask.MonthRule = (Enumeradores.eReglasMensuales)ScheduledTaskRow.MonthRule;
                }

                // Always assigns a list, which is empty when no conditional tasks reference this
                // key.
                ScheduledTask.ConditionalTasks = this.GetEntityConditionalTaskList(ScheduledTask.Key);

                return ScheduledTask;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityScheduledTask: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Looks a scheduled task up by key and maps the first match, or returns null.
        /// </summary>
        public Entidades.CLS_ScheduledTask_Info GetEntityScheduledTask(string ScheduledTaskKey)
        {
            try
            {
                Data.ScheduledTaskRow[] mRows = this.Configuration.ScheduledTask.Select(string.Format("{0}='{1}'", "Key", ScheduledTaskKey)) as Data.ScheduledTaskRow[];

                if (mRows != null && mRows.Length > 0)
                {
                    return GetEntityScheduledTask(mRows[0]);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityScheduledTask: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Adds a scheduled task row, generating a key when blank. It then adds its conditional
        /// tasks under that key, saves once and returns the key.
        /// </summary>
        public string InsertScheduledTask(Entidades.CLS_ScheduledTask_Info ScheduledTaskInfo)
        {
            try
            {
                Data.ScheduledTaskRow ScheduledTaskRow = this.Configuration.ScheduledTask.NewRow() as Data.ScheduledTaskRow;

                ScheduledTaskRow.BeginEdit();

                ScheduledTaskRow.Key = string.IsNullOrWhiteSpace(ScheduledTaskInfo.Key) ? Global.Funciones.GenerateId() : ScheduledTaskInfo.Key;
                ScheduledTaskRow.TaskKey = ScheduledTaskInfo.TaskKey;
                ScheduledTaskRow.Periodicity = (int)ScheduledTaskInfo.Periodicity;
                ScheduledTaskRow.Frequency = ScheduledTaskInfo.Frequency;
                ScheduledTaskRow.Ocurrences = ScheduledTaskInfo.Ocurrences;
                ScheduledTaskRow.Date = ScheduledTaskInfo.Date;
                ScheduledTaskRow.Time = ScheduledTaskInfo.Time;
                ScheduledTaskRow.Retries = ScheduledTaskInfo.Retries;
                ScheduledTaskRow.RetryTime = ScheduledTaskInfo.RetryTime;
                ScheduledTaskRow.MonitorTime = ScheduledTaskInfo.MonitorTime;

                if (ScheduledTaskInfo.DaysOfWeek != null && ScheduledTaskInfo.DaysOfWeek.Length > 0)
                {
                    // Week days are encoded by ConvertSelectedDaysOfWeek and joined with no
                    // separator. A null or empty array clears the column instead.
                    ScheduledTaskRow.DaysOfWeek = string.Join(string.Empty, Global.Funciones.ConvertSelectedDaysOfWeek(ScheduledTaskInfo.DaysOfWeek));
                }
                else
                {
                    ScheduledTaskRow.DaysOfWeek = null;
                }

                if (ScheduledTaskInfo.DaysOfMonth != null && ScheduledTaskInfo.DaysOfMonth.Length > 0)
                {
                    // Month days are joined with commas, for example days 1, 15 and 31 become
                    // "1,15,31". A null or empty array clears the column.
                    ScheduledTaskRow.DaysOfMonth = string.Join(",", ScheduledTaskInfo.DaysOfMonth);
                }
                else
                {
                    ScheduledTaskRow.DaysOfMonth = null;
                }

                ScheduledTaskRow.MonthRule = (int)ScheduledTaskInfo.MonthRule;
                ScheduledTaskRow.Enabled = ScheduledTaskInfo.Enabled;

                ScheduledTaskRow.EndEdit();

                this.Configuration.ScheduledTask.Rows.Add(ScheduledTaskRow);
                // Uses the row's key, so conditional tasks are linked correctly even when the key
                // was generated above.
                this.InsertConditionalTaskList(ScheduledTaskRow.Key, ScheduledTaskInfo.ConditionalTasks);
                this.SaveConfiguration();
                return ScheduledTaskRow.Key;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("InsertScheduledTask: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Overwrites the scheduled task matching the entity's Key and returns that key, or returns
        /// null without saving when none matches.
        /// </summary>
        public string UpdateScheduledTask(Entidades.CLS_ScheduledTask_Info ScheduledTaskInfo)
        {
            try
            {
                Data.ScheduledTaskRow[] mRows = this.Configuration.ScheduledTask.Select(string.Format("{0}='{1}'", "Key", ScheduledTaskInfo.Key)) as Data.ScheduledTaskRow[];

                if (mRows != null && mRows.Length > 0)
                {
                    Data.ScheduledTaskRow ScheduledTaskRow = mRows[0];

                    ScheduledTaskRow.BeginEdit();

                    ScheduledTaskRow.TaskKey = ScheduledTaskInfo.TaskKey;
                    ScheduledTaskRow.Periodicity = (int)ScheduledTaskInfo.Periodicity;
                    ScheduledTaskRow.Frequency = ScheduledTaskInfo.Frequency;
                    ScheduledTaskRow.Ocurrences = ScheduledTaskInfo.Ocurrences;
                    ScheduledTaskRow.Date = ScheduledTaskInfo.Date;
                    ScheduledTaskRow.Time = ScheduledTaskInfo.Time;
                    ScheduledTaskRow.Retries = ScheduledTaskInfo.Retries;
                    ScheduledTaskRow.RetryTime = ScheduledTaskInfo.RetryTime;
                    ScheduledTaskRow.MonitorTime = ScheduledTaskInfo.MonitorTime;

                    if (ScheduledTaskInfo.DaysOfWeek != null && ScheduledTaskInfo.DaysOfWeek.Length > 0)
                    {
                        ScheduledTaskRow.DaysOfWeek = string.Join(string.Empty, Global.Funciones.ConvertSelectedDaysOfWeek(ScheduledTaskInfo.DaysOfWeek));
                    }
                    else
                    {
                        ScheduledTaskRow.DaysOfWeek = null;
                    }

                    if (ScheduledTaskInfo.DaysOfMonth != null && ScheduledTaskInfo.DaysOfMonth.Length > 0)
                    {
                        ScheduledTaskRow.DaysOfMonth = string.Join(",", ScheduledTaskInfo.DaysOfMonth);
                    }
                    else
                    {
                        ScheduledTaskRow.DaysOfMonth = null;
                    }

                    ScheduledTaskRow.MonthRule = (int)ScheduledTaskInfo.MonthRule;
                    ScheduledTaskRow.Enabled = ScheduledTaskInfo.Enabled;

                    ScheduledTaskRow.EndEdit();

                    // Conditional tasks are replaced wholesale: all existing rows for this
                    // scheduled task are removed and the incoming ones are re-added.
                    // InsertConditionalTaskList generates new keys, so every update gives
                    // conditional tasks new keys.
                    this.DeleteConditionalTasks(ScheduledTaskInfo.Key);
                    this.InsertConditionalTaskList(ScheduledTaskInfo.Key, ScheduledTaskInfo.ConditionalTasks);

                    this.SaveConfiguration();
                    return ScheduledTaskRow.Key;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("UpdateScheduledTask: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Removes the scheduled task and every conditional task attached to it, then saves.
        /// Returns false when the key is not found.
        /// </summary>
        public bool DeleteScheduledTask(string ScheduledTaskKey)
        {
            try
            {
                Data.ScheduledTaskRow[] mRows = this.Configuration.ScheduledTask.Select(string.Format("{0}='{1}'", "Key", ScheduledTaskKey)) as Data.ScheduledTaskRow[];

                if (mRows != null && mRows.Length > 0)
                {
                    this.Configuration.ScheduledTask.RemoveScheduledTaskRow(mRows[0]);
                    this.DeleteConditionalTasks(ScheduledTaskKey);
                    this.SaveConfiguration();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteScheduledTask: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Changes only the Enabled flag and saves. Returns false when the key is not found.
        /// </summary>
        public bool EnableScheduledTask(string ScheduledTaskKey, bool Enabled)
        {
            try
            {
                Data.ScheduledTaskRow[] mRows = this.Configuration.ScheduledTask.Select(string.Format("{0}='{1}'", "Key", ScheduledTaskKey)) as Data.ScheduledTaskRow[];

                if (mRows != null && mRows.Length > 0)
                {
                    Data.ScheduledTaskRow ScheduledTask = mRows[0];
                    ScheduledTask.BeginEdit();
                    ScheduledTask.Enabled = Enabled;
                    ScheduledTask.EndEdit();
                    this.SaveConfiguration();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the rethrown message carries no method-name prefix.
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Adds one ConditionalTasks row per item under the given scheduled task, without saving.
        /// Each row gets a new generated key, ignoring the item's Key. Nothing is added for a blank
        /// scheduled-task key or an empty list.
        /// </summary>
        public void InsertConditionalTaskList(String ScheduledTaskKey, List<Entidades.CLS_ConditionalTask_Info> ConditionalTaskList)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ScheduledTaskKey) && ConditionalTaskList != null && ConditionalTaskList.Count > 0)
                {
                    foreach (Entidades.CLS_ConditionalTask_Info ConditionalTaskInfo in ConditionalTaskList)
                    {
                        Data.ConditionalTasksRow ConditionalTaskRow = this.Configuration.ConditionalTasks.NewRow() as Data.ConditionalTasksRow;

                        ConditionalTaskRow.Key = Global.Funciones.GenerateId();
                        ConditionalTaskRow.ScheduledTaskKey = ScheduledTaskKey;
                        ConditionalTaskRow.ConditionalTaskKey = ConditionalTaskInfo.ConditionalTaskKey;

                        // A blank TaskListItemKey is stored as null, so the condition applies to
                        // the task as a whole rather than to one member of a list.
                        if (!string.IsNullOrWhiteSpace(ConditionalTaskInfo.TaskListItemKey))
                        {
                            ConditionalTaskRow.TaskListItemKey = ConditionalTaskInfo.TaskListItemKey;
                        }
                        else
                        {
                            ConditionalTaskRow.TaskListItemKey = null;
                        }
                        
                        // The task status enum is stored as its int value and cast back in
                        // GetEntityConditionalTasks.
                        ConditionalTaskRow.Condition = (int)ConditionalTaskInfo.Condition;

                        this.Configuration.ConditionalTasks.AddConditionalTasksRow(ConditionalTaskRow);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("InsertConditionalTaskList: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Maps a conditional task row to its entity, copying each column only when it is not
        /// DBNull.
        /// </summary>
        public Entidades.CLS_ConditionalTask_Info GetEntityConditionalTasks(Data.ConditionalTasksRow ConditionalTaskRow)
        {
            try
            {
                Entidades.CLS_ConditionalTask_Info ConditionalTask = new Entidades.CLS_ConditionalTask_Info();

                ConditionalTask.Key = ConditionalTaskRow.Key;

                if (!ConditionalTaskRow.IsScheduledTaskKeyNull())
                {
                    ConditionalTask.ScheduledTaskKey = ConditionalTaskRow.ScheduledTaskKey;
                }

                if (!ConditionalTaskRow.IsConditionalTaskKeyNull())
                {
                    ConditionalTask.ConditionalTaskKey = ConditionalTaskRow.ConditionalTaskKey;
                }

                if (!ConditionalTaskRow.IsTaskListItemKeyNull())
                {
                    ConditionalTask.TaskListItemKey = ConditionalTaskRow.TaskListItemKey;
                }

                if (!ConditionalTaskRow.IsConditionNull())
                {
                    ConditionalTask.Condition = (Enumeradores.eTaskStatus)ConditionalTaskRow.Condition;
                }

                return ConditionalTask;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityConditionalTasks: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns every conditional task stored for a scheduled task. The list is empty when none
        /// match.
        /// </summary>
        public List<Entidades.CLS_ConditionalTask_Info> GetEntityConditionalTaskList(string ScheduledTaskKey)
        {
            try
            {
                Data.ConditionalTasksRow[] mListRow = this.Configuration.ConditionalTasks.Select(string.Format("{0}='{1}'", "ScheduledTaskKey", ScheduledTaskKey)) as Data.ConditionalTasksRow[];
                List<Entidades.CLS_ConditionalTask_Info> ConditionalTaskList = new List<Entidades.CLS_ConditionalTask_Info>();

                if (mListRow != null)
                {
                    foreach (Data.ConditionalTasksRow mRow in mListRow)
                    {
                        ConditionalTaskList.Add(this.GetEntityConditionalTasks(mRow));
                    }
                }
                
                return ConditionalTaskList;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityConditionalTaskList: {0}", ex.Message));
            }
        }


        /// <summary>
        /// Removes every conditional task for a scheduled task, without saving. Returns true
        /// whenever no exception occurs, even if no rows matched.
        /// </summary>
        public bool DeleteConditionalTasks(String ScheduledTaskKey)
        {
            try
            {
                Data.ConditionalTasksRow[] mListRows = this.Configuration.ConditionalTasks.Select(string.Format("{0}='{1}'", "ScheduledTaskKey", ScheduledTaskKey)) as Data.ConditionalTasksRow[];

                if (mListRows != null)
                {
                    // Iterates the array from Select, so removing rows from the table inside the
                    // loop is allowed.
                    foreach (Data.ConditionalTasksRow mRow in mListRows)
                    {
                        this.Configuration.ConditionalTasks.RemoveConditionalTasksRow(mRow);
                    }
                }
                
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteConditionalTasks: {0}", ex.Message));
            }
        }
        #endregion

        #region Configuración general

        /// <summary>
        /// Maps the general settings row. The ports, host name and IsMonitorable are read without
        /// DBNull checks. WinUser and ClientAlias are optional.
        /// </summary>
        public Entidades.CLS_GeneralConfig_Info GetEntityGeneralConfig(Data.GeneralConfigRow GeneralConfigRow)
        {
            try
            {
                Entidades.CLS_GeneralConfig_Info GeneralConfigInfo = new Entidades.CLS_GeneralConfig_Info();

                GeneralConfigInfo.ServicePort = GeneralConfigRow.ServicePort;
                GeneralConfigInfo.ClientHostName = GeneralConfigRow.ClientHostName;
                GeneralConfigInfo.ClientPort = GeneralConfigRow.ClientPort;

                GeneralConfigInfo.IsMonitorable = GeneralConfigRow.IsMonitorable;

                if (!GeneralConfigRow.IsWinUserNull())
                {
                    GeneralConfigInfo.WinUser = GeneralConfigRow.WinUser;
                }

                if (!GeneralConfigRow.IsClientAliasNull())
                {
                    GeneralConfigInfo.ClientAlias = GeneralConfigRow.ClientAlias;
                }

                return GeneralConfigInfo;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityGeneralConfig: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Uses only the first GeneralConfig row and returns null when none exists, such as after a
        /// corrupt file was reset to empty.
        /// </summary>
        public Entidades.CLS_GeneralConfig_Info GetEntityGeneralConfig()
        {
            try
            {
                if (this.Configuration.GeneralConfig.Rows.Count <= 0)
                {
                    return null;
                }

                return GetEntityGeneralConfig(this.Configuration.GeneralConfig[0]);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityGeneralConfig: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Upserts the single general settings row at index 0, creating it when the table is empty,
        /// then saves. A null argument does nothing.
        /// </summary>
        public void SaveGeneralConfig(Entidades.CLS_GeneralConfig_Info GeneralConfigInfo)
        {
            try
            {
                if (GeneralConfigInfo == null)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(GeneralConfigInfo.ClientHostName))
                {
                    // Normalises a blank host name to an empty string on the caller's object
                    // itself, matching the default row written by LoadConfiguration.
                    GeneralConfigInfo.ClientHostName = string.Empty;
                }

                bool isNewRecord = this.Configuration.GeneralConfig.Rows.Count <= 0;

                Data.GeneralConfigRow GeneralConfigRow = isNewRecord ? this.Configuration.GeneralConfig.NewRow() as Data.GeneralConfigRow : this.Configuration.GeneralConfig[0];
                GeneralConfigRow.BeginEdit();

                GeneralConfigRow.ServicePort = GeneralConfigInfo.ServicePort;
                GeneralConfigRow.ClientHostName = GeneralConfigInfo.ClientHostName;
                GeneralConfigRow.ClientPort = GeneralConfigInfo.ClientPort;

                GeneralConfigRow.IsMonitorable = GeneralConfigInfo.IsMonitorable;
                GeneralConfigRow.WinUser = GeneralConfigInfo.WinUser;
                GeneralConfigRow.ClientAlias = GeneralConfigInfo.ClientAlias;

                GeneralConfigRow.EndEdit();

                if (isNewRecord)
                {
                    this.Configuration.GeneralConfig.Rows.Add(GeneralConfigRow);
                }

                this.SaveConfiguration();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SaveGeneralConfig: {0}", ex.Message));
            }
        }
        #endregion

        #region Otros
        /// <summary>
        /// Devuelve true si se tiene configurada al menos una tarea programada habilitada para la aplicación recibida.
        /// </summary>
        /// <param name="ApplicationId">Id de la aplicación empresarial.</param>
        /// <param name="ApplicationAlias">Alias de la aplicación empresarial.</param>
        public bool ApplicationIsMonitoring(string ApplicationId, string ApplicationAlias)
        {
            // AppId is stored encrypted, so the incoming id is encrypted and compared as
            // ciphertext. This only finds a match if Encrypt returns the same text each time for
            // the same input. When an alias is given, the task's Title must also equal it.
            try
            {
                Data.TaskRow[] TaskRows;

                if (string.IsNullOrWhiteSpace(ApplicationAlias))
                {
                    TaskRows = this.Configuration.Task.Select(string.Format("{0}='{1}'", "AppId", LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(ApplicationId))) as Data.TaskRow[];
                }
                else
                {
                    // Single quotes in the alias are doubled so the DataTable filter stays a valid
                    // string literal.
                    TaskRows = this.Configuration.Task.Select(string.Format("{0}='{1}' AND {2}='{3}'", "AppId", LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(ApplicationId), "Title", ApplicationAlias.Replace("'", "''"))) as Data.TaskRow[];
                }

                if (TaskRows != null && TaskRows.Length > 0)
                {
                    foreach (Data.TaskRow TaskRow in TaskRows)
                    {
                        // Returns true as soon as any matching task has at least one enabled
                        // scheduled task. Disabled schedules do not count.
                        Data.ScheduledTaskRow[] ScheduledTaskRows = this.Configuration.ScheduledTask.Select(string.Format("{0}='{1}'", "TaskKey", TaskRow.Key)) as Data.ScheduledTaskRow[];

                        if (ScheduledTaskRows != null && ScheduledTaskRows.Length > 0)
                        {
                            List<Data.ScheduledTaskRow> ScheduledTaskList = ScheduledTaskRows.Where(x => x.Enabled).ToList();

                            if (ScheduledTaskList != null && ScheduledTaskList.Count() > 0)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ApplicationIsMonitoring: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Rewrites configuration XML by removing child rows whose referenced keys are missing. It
        /// returns the original text if parsing or any pruning step throws, for example when a
        /// required child element is absent.
        /// </summary>
        public String TryToFix(string ConfigXml)
        {
            try
            {
                XDocument XmlDoc = XDocument.Parse(ConfigXml);
                // DataSet XML puts every element in the root's default namespace, so each element
                // lookup below combines that namespace with the element name.
                XNamespace XmlNamespace = XmlDoc.Root.GetDefaultNamespace();
                
                // Order matters. Scheduled tasks are pruned first and task-list members second, so
                // the conditional-task prune then also drops conditions pointing at either kind of
                // removed row.
                this.RemoveScheduledTasksWithoutParentTasks(XmlDoc.Root, XmlNamespace);
                this.RemoveTaskListItemsWithoutParentTasks(XmlDoc.Root, XmlNamespace);
                this.RemoveConditionalTasksWithoutParentTasks(XmlDoc.Root, XmlNamespace);

                return XmlDoc.ToString();
            }
            catch
            {
                return ConfigXml;
            }
        }

        /// <summary>
        /// Removes each ScheduledTask element whose TaskKey matches no Task element's Key. Only
        /// direct children of the given element are considered.
        /// </summary>
        public void RemoveScheduledTasksWithoutParentTasks(XElement doc, XNamespace xmlns)
        {
            // The elements are copied to a list first, so removing them inside the loop does not
            // disturb the enumeration.
            IEnumerable<XElement> ScheduledTaskList = doc.Elements(xmlns + "ScheduledTask").ToList();

            foreach (XElement ScheduledTask in ScheduledTaskList)
            {
                string TaskKey = ScheduledTask.Element(xmlns + "TaskKey").Value;

                List<XElement> Task = doc.Elements(xmlns + "Task").Where(x => x.Element(xmlns + "Key").Value == TaskKey).ToList();

                if (Task.Count <= 0)
                {
                    ScheduledTask.Remove();
                    continue;
                }
            }
        }

        /// <summary>
        /// Removes each TaskGroup element when either its member task (TaskKey) or its owning list
        /// task (TaskListKey) has no matching Task element.
        /// </summary>
        public void RemoveTaskListItemsWithoutParentTasks(XElement doc, XNamespace xmlns)
        {
            IEnumerable<XElement> TaskListItemList = doc.Elements(xmlns + "TaskGroup").ToList();

            foreach (XElement TaskListItem in TaskListItemList)
            {
                bool Remove = false; 
                string TaskKey = TaskListItem.Element(xmlns + "TaskKey").Value;
                List<XElement> Task = doc.Elements(xmlns + "Task").Where(x => x.Element(xmlns + "Key").Value == TaskKey).ToList();

                if (Task.Count <= 0)
                {
                    Remove = true;
                }

                if (!Remove)
                {
                    string TaskListKey = TaskListItem.Element(xmlns + "TaskListKey").Value;
                    List<XElement> TaskList = doc.Elements(xmlns + "Task").Where(x => x.Element(xmlns + "Key").Value == TaskListKey).ToList();

                    if (TaskList.Count <= 0)
                    {
                        Remove = true;
                    }
                }

                // This prune runs with the TaskGroup element as its scope. It examines only
                // ConditionalTasks elements directly inside that element, against Task and
                // ScheduledTask elements also found there.
                this.RemoveConditionalTasksWithoutParentTasks(TaskListItem, xmlns);

                if (Remove)
                {
                    TaskListItem.Remove();
                    continue;
                }
            }
        }

        /// <summary>
        /// Removes a ConditionalTasks element if any of its references is missing: its
        /// ConditionalTaskKey matches no Task, its ScheduledTaskKey matches no ScheduledTask, or a
        /// non-blank TaskListItemKey matches no TaskGroup.
        /// </summary>
        public void RemoveConditionalTasksWithoutParentTasks(XElement doc, XNamespace xmlns)
        {
            IEnumerable<XElement> ConditionalTaskList = doc.Elements(xmlns + "ConditionalTasks").ToList();

            foreach (XElement ConditionalTask in ConditionalTaskList)
            {
                string TaskKey = ConditionalTask.Element(xmlns + "ConditionalTaskKey").Value;
                List<XElement> Task = doc.Elements(xmlns + "Task").Where(x => x.Element(xmlns + "Key").Value == TaskKey).ToList();

                if (Task.Count <= 0)
                {
                    ConditionalTask.Remove();
                    continue;
                }
                else
                {
                    string ScheduledTaskKey = ConditionalTask.Element(xmlns + "ScheduledTaskKey").Value;
                    List<XElement> ScheduledTask = doc.Elements(xmlns + "ScheduledTask").Where(x => x.Element(xmlns + "Key").Value == ScheduledTaskKey).ToList();

                    if (ScheduledTask.Count <= 0)
                    {
                        ConditionalTask.Remove();
                        continue;
                    }
                    else
                    {
                        // The explicit string cast yields null when the element is absent, where
                        // `.Value` would throw, because TaskListItemKey is optional.
                        string TaskListItemKey = (string)ConditionalTask.Element(xmlns + "TaskListItemKey");

                        if (!string.IsNullOrWhiteSpace(TaskListItemKey))
                        {
                            List<XElement> TaskListItem = doc.Elements(xmlns + "TaskGroup").Where(x => x.Element(xmlns + "Key").Value == TaskListItemKey).ToList();

                            if (TaskListItem.Count <= 0)
                            {
                                ConditionalTask.Remove();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
