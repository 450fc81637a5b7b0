/*
 * Runs the service's background supervision. Start loads the license configuration, launches a
 * long-running loop, watches the license file for changes and subscribes to task requests from the
 * socket server. On each pass, about once a second, the loop builds a fresh configuration object
 * and queues each check whose previous run has finished: the socket server port, the outgoing
 * client connection, the tray, the license, scheduled tasks and statistics. Each check has a flag
 * that is set before its task is queued and cleared in that check's finally block, so only one run
 * of each check is in flight at a time. Scheduled tasks are examined only while the license check
 * leaves LicenseIsValid true, and tasks run through CLS_PerformTask_BAL on their own long-running
 * tasks that share one ExecutionBal.
 */
using LicenseCore;
using System;
using System.Linq;
using System.Threading.Tasks;
using ServerZeroCore.Global;
using ServerZeroCore.EntityObjects;
using System.Threading;
using System.IO;
using ServerZeroCore.BusinessLayer;
using ServerZeroCore.DataLayer;
using LORVAVEX.PROCNASA.BusinessLayer;
using static LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient;

namespace ServerZeroCore.BusinessLayer
{
    /// <summary>
    /// The InstallInfo property must be set before the license check can pass; while it is null,
    /// LicenseIsValid stays false and no scheduled task is examined.
    /// </summary>
    public class CLS_Monitor_BAL
    {
        /// <summary>
        /// Contiene la respuesta a tareas de envios al gui
        /// </summary>
        private CancellationTokenSource MonitoringTokenSource;

        /// <summary>
        /// Contiene la informacion de la instalacion
        /// </summary>
        public CLS_Install_Info InstallInfo { get; set; }

        /// <summary>
        /// One flag per check started by Monitoring. Each flag is true from the moment its task is
        /// queued until that check's finally block clears it, so later passes skip a check that is
        /// still running.
        /// </summary>
        private bool bCheckingClient;
        private bool bCheckingServer;
        private bool bCheckingTray;
        private bool bCheckingLicense;
        private bool bCheckingTasks;
        private bool bCheckingStatistics;

        /// <summary>
        /// Indica si la licencia es valida
        /// </summary>
        private bool LicenseIsValid;

        /// <summary>
        /// Contiene la ultima ejecucion de la verificacion para evitar hacerlo en cada loop
        /// </summary>
        private DateTime LastLicenseVerification;

        /// <summary>
        /// Administra la informacion de ejecucion de las tareas
        /// </summary>
        private CLS_Execution_BAL ExecutionBal = new CLS_Execution_BAL();

        /// <summary>
        /// Contiene el ultimo mensaje de error presentado en la tray para no registrarlo en log repetitivamente
        /// </summary>
        string LastTrayErrorMessage;

        /// <summary>
        /// Si se cargaron los datos de LastLicenseVerification
        /// </summary>
        bool LastLinceseVerificationLoaded = false;

        /// <summary>
        /// Indica las ultimas estadisticas mensuales enviadas
        /// </summary>
        DateTime LastVerifyDate;

        /// <summary>
        /// Indica el ultimo envio de estadisticas de errores
        /// </summary>
        DateTime LastStatSendErrors;

        /// <summary>
        /// Minutes between error-statistics sends. It starts at 10, and CheckStatistics draws a new
        /// value from 10 to 19 after each send.
        /// </summary>
        int StatSendErrorsInterval = 10;

        public void Start()
        {
            //Cargar la licencia
            LoadLicense();

            //Canelar el proceso anterior (por si acaso)
            if (MonitoringTokenSource != null)
            {
                // A source left by an earlier Start is released before it is replaced below.
                MonitoringTokenSource.Dispose();
            }

            //Lanzar el proceso en un ciclo ininterrumpido
            MonitoringTokenSource = new CancellationTokenSource();
            // Monitoring does not return until cancellation, so it gets its own long-running
            // thread. The token only stops the start if it is already cancelled.
            Task.Factory.StartNew(() =>
                {
                    Monitoring();
                },
                MonitoringTokenSource.Token,
                TaskCreationOptions.LongRunning,
                TaskScheduler.Default);

            //Detectar cambios en la llave para refrescar su informacion
            FileSystemWatcher LicenseWatcher = 
                new FileSystemWatcher { 
                    Path = AppDomain.CurrentDomain.BaseDirectory,
                    Filter = "ServerZero.sys",
                    NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.CreationTime
                };
            // Only the Changed event is handled. A rewrite of the license file reloads the
            // configuration and forces a fresh online check through LicenseWatcher_Changed.
            LicenseWatcher.Changed += LicenseWatcher_Changed;
            LicenseWatcher.EnableRaisingEvents = true;


            // Requests from the socket server to run a task by key arrive through
            // SocketServer_OnPerformTask. They do not depend on the loop or on LicenseIsValid.
            GeneralProperties.SocketServer.OnPerformTask += SocketServer_OnPerformTask;
        }
        /// <summary>
        /// Detiene el proceso de revision de tareas
        /// </summary>
        public void Stop()
        {
            if (MonitoringTokenSource != null)
            {
                //Cancelar el ciclo
                MonitoringTokenSource.Cancel();
                // Cancelling ends the Monitoring loop at its next condition check. Checks and
                // tasks that have already started are not waited for.
                MonitoringTokenSource.Dispose();
                MonitoringTokenSource = null;
                Global.Funciones.Log("Monitorear tareas detenido", System.Diagnostics.EventLogEntryType.Information, 0);
            }
        }

        private void Monitoring()
        {
            // Each pass tests the token and then, in finally, sleeps for the rest of a second, so
            // an iteration takes at least about a second even when it fails.
            while (!MonitoringTokenSource.IsCancellationRequested)
            {
                DateTime startTime = DateTime.Now;
                try
                {
                    // A new configuration object is built on every pass and given to every check
                    // started in that pass, so each check works from the configuration of the pass
                    // that started it.
                    CLS_Configuration_BAL ConfigurationBal = new CLS_Configuration_BAL();
                    if (!bCheckingServer)
                    {
                        bCheckingServer = true;
                        Task.Factory.StartNew(() =>
                        {
                            CheckServer(ConfigurationBal);
                        },
                        MonitoringTokenSource.Token);
                    }

                    if (!bCheckingClient)
                    {
                        bCheckingClient = true;
                        Task.Factory.StartNew(() =>
                        {
                            CheckClient(ConfigurationBal);
                        },
                        MonitoringTokenSource.Token);
                    }

                    if (!bCheckingTray)
                    {
                        bCheckingTray = true;
                        Task.Factory.StartNew(() =>
                        {
                            CheckTray(ConfigurationBal);
                        },
                        MonitoringTokenSource.Token);
                    }

                    if (!bCheckingLicense)
                    {
                        bCheckingLicense = true;
                        Task.Factory.StartNew(() =>
                        {
                            CheckingLicense();
                        },
                        MonitoringTokenSource.Token);
                    }

                    // Scheduled tasks are examined only while the most recent license check has
                    // left LicenseIsValid true.
                    if (LicenseIsValid && !bCheckingTasks)
                    {
                        bCheckingTasks = true;
                        Task.Factory.StartNew(() =>
                        {
                            CheckTasks(ConfigurationBal);
                        },
                        MonitoringTokenSource.Token);
                    }

                    if (!bCheckingStatistics)
                    {
                        bCheckingStatistics = true;
                        Task.Factory.StartNew(() =>
                        {
                            CheckStatistics();
                        },
                        MonitoringTokenSource.Token);
                    }
                }
                catch (Exception ex)
                {
                    Funciones.Log($"Monitoring: {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 0);
                }
                finally
                {
                    TryToWaitASecond(startTime);
                }
            }
        }

        /// <summary>
        /// Revisa si el servidor esta en linea
        /// </summary>
        private void CheckServer(CLS_Configuration_BAL ConfigurationBal)
        {
            try
            {
                //Obtener el puerto de escucha
                int Port = 3578;
                // Port 3578 is kept when the configuration is missing, fails to load, or gives a
                // port outside 0 to 65535.
                try
                {
                    if (ConfigurationBal != null
                        && ConfigurationBal.Configuration != null)
                    {
                        // The socket server receives this pass's configuration object before the
                        // port is read.
                        GeneralProperties.SocketServer.ConfigurationBal = ConfigurationBal;
                        CLS_GeneralConfig_Info GeneralConfig = ConfigurationBal.GetEntityGeneralConfig();
                        if (GeneralConfig != null
                            && GeneralConfig.ServicePort >= 0
                            && GeneralConfig.ServicePort <= 65535)
                        {
                            Port = GeneralConfig.ServicePort;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Funciones.Log($"CheckServer.LoadingServerPort: {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 0);
                }

                //Establecer y reiniciar si es necesario el puerto
                if (GeneralProperties.SocketServer.Port != Port)
                {
                    //Establecer el puerto y reiniciar el servicio
                    GeneralProperties.SocketServer.Port = Port;
                    // The new port is assigned before the stop and start. The restart happens only
                    // when the port changes, for example from 3578 to a configured 4000.
                    GeneralProperties.SocketServer.Stop();
                    GeneralProperties.SocketServer.Start();
                }
            }
            catch (Exception ex)
            {
                Funciones.Log($"CheckServer: {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 0);
            }
            finally
            {
                bCheckingServer = false;
            }
        }

        /// <summary>
        /// Revisa si el cliente esta en linea
        /// </summary>
        private void CheckClient(CLS_Configuration_BAL ConfigurationBal)
        {
            try
            {
                // Without a loaded configuration, the client connection is left as it is.
                if (ConfigurationBal == null
                    || ConfigurationBal.Configuration == null)
                {
                    return;
                }
                CLS_GeneralConfig_Info GeneralConfig = ConfigurationBal.GetEntityGeneralConfig();
                if (GeneralConfig != null
                    && GeneralConfig.IsMonitorable)
                {                    
                    // Null or blank names become empty strings on both the configuration side and
                    // the client side, so the Trim and ToUpper comparisons below never meet a
                    // null.
                    if (string.IsNullOrWhiteSpace(GeneralConfig.ClientHostName))
                    {
                        GeneralConfig.ClientHostName = string.Empty;
                    }
                    if (string.IsNullOrWhiteSpace(GeneralConfig.ClientAlias))
                    {
                        GeneralConfig.ClientAlias = string.Empty;
                    }
                    
                    if (string.IsNullOrWhiteSpace(GeneralProperties.SocketClient.HostName))
                    {
                        GeneralProperties.SocketClient.HostName = string.Empty;
                    }
                    if (string.IsNullOrWhiteSpace(GeneralProperties.SocketClient.Alias))
                    {
                        GeneralProperties.SocketClient.Alias = string.Empty;
                    }
                    // Host names are compared ignoring case, aliases with case after trimming, and
                    // ports exactly. Any difference disconnects the client, copies the trimmed
                    // configured values and reconnects.
                    if (GeneralProperties.SocketClient.HostName.Trim().ToUpper() != GeneralConfig.ClientHostName.Trim().ToUpper()
                        || GeneralProperties.SocketClient.Port != GeneralConfig.ClientPort
                        || GeneralProperties.SocketClient.Alias.Trim() != GeneralConfig.ClientAlias.Trim())
                    {
                        GeneralProperties.SocketClient.Disconnect();
                        GeneralProperties.SocketClient.HostName = GeneralConfig.ClientHostName.Trim();
                        GeneralProperties.SocketClient.Port = GeneralConfig.ClientPort;
                        GeneralProperties.SocketClient.Alias = GeneralConfig.ClientAlias.Trim();
                        GeneralProperties.SocketClient.Connect();
                    }
                }
                else
                {
                    if (GeneralProperties.SocketClient.IsConnected)
                    {
                        GeneralProperties.SocketClient.Disconnect();
                    }
                    // Setting the port to -1 makes the next pass with monitoring enabled see a
                    // mismatch and reconnect, unless the configured port is also -1.
                    GeneralProperties.SocketClient.Port = -1;
                }
            }
            catch (Exception ex)
            {
                Funciones.Log($"CheckClient: {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 0);
            }
            finally
            {
                bCheckingClient = false;
            }
        }

        /// <summary>
        /// Revisa si la tray esta en linea
        /// </summary>
        private void CheckTray(CLS_Configuration_BAL ConfigurationBal)
        {
            try
            {
                CLS_Tray_BAL.VerifyTray(ConfigurationBal);
                // The sleep keeps bCheckingTray set, so after a successful check the tray is
                // verified again no sooner than about a second later.
                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                // The same error message is logged only once in a row. A different message is
                // logged and becomes the one to suppress.
                if (LastTrayErrorMessage == null
                    || !LastTrayErrorMessage.Equals(ex.Message))
                {
                    LastTrayErrorMessage = ex.Message;
                    Global.Funciones.Log($"VerifyTray: {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 0);
                }

                // After a failure the flag stays set for a minute, so a failing tray is retried
                // about once a minute instead of on every pass.
                Thread.Sleep(60000);
            }
            finally
            {
                bCheckingTray = false;
            }
        }

        /// <summary>
        /// Revisa las tareas
        /// </summary>
        private void CheckTasks(CLS_Configuration_BAL ConfigurationBal)
        {
            // Old execution records are pruned against the current scheduled-task rows before any
            // row is examined.
            try
            {
                //Remover las tareas antiguas
                ExecutionBal.RemoveOld(ConfigurationBal.Configuration.ScheduledTask);

                // Rows are checked in order. An exception in one row is logged with that row's
                // key, and the loop moves on to the next row.
                foreach (DS_Configuration.ScheduledTaskRow ScheduledRow in ConfigurationBal.Configuration.ScheduledTask)
                {
                    try
                    {
                        //Verificar que el servidor esté inicializado
                        if (GeneralProperties.SocketServer == null
                            || GeneralProperties.SocketServer.Server == null
                            || !GeneralProperties.SocketServer.Server.Listening)
                        {
                            // While the socket server is not listening, every row is skipped and
                            // no scheduled task starts in this pass.
                            continue;
                        }

                        //Si no está habilitada la tarea dejar de procesarla
                        if (!ScheduledRow.Enabled)
                        {
                            continue;
                        }

                        //Cargar la información de la tarea programada
                        CLS_ScheduledTask_Info ScheduledTaskInfo = ConfigurationBal.GetEntityScheduledTask(ScheduledRow);

                        //Determinar si es hora de ejecutar la tarea
                        CLS_Execution_Info ExecutionInfo = ExecutionBal.IsTimeToExecuteTask(ScheduledTaskInfo);
                        // IsTimeToExecuteTask decides whether a task is due; a null result is
                        // treated as not due.
                        if (ExecutionInfo == null
                             || !ExecutionInfo.IsTimeToExecute)
                        {
                            continue;
                        }

                        //Actualizar la información de ejecucion y guardarla
                        ExecutionInfo.LastExecution = DateTime.Now;
                        // The execution record is marked as running, stamped with the current time
                        // and saved before the task is started.
                        ExecutionInfo.Executing = true;
                        ExecutionBal.SaveFile(ExecutionInfo);

                        //Obtener y ejecutar la tarea

                        CLS_PerformTask_BAL PerformTaskBAL = new CLS_PerformTask_BAL()
                        {
                            ConfigurationBal = ConfigurationBal,
                            ExecutionBal = ExecutionBal
                        };

                        CLS_Task_Info TaskInfo = ConfigurationBal.GetEntityTask(ScheduledRow.TaskKey);
                        Console.WriteLine($"EJECUTANDO TAREA ({TaskInfo.TaskDescription})============================================================================================");
                        // The task is started without waiting for it. This check therefore
                        // finishes and clears bCheckingTasks once every due row has been
                        // dispatched, while the tasks may still be running.
                        Task.Factory.StartNew(() =>
                        {
                            // PROGRAMADO is the mode passed for runs started from the schedule;
                            // SocketServer_OnPerformTask passes POR_USUARIO instead.
                            return PerformTaskBAL.PerformTask(TaskInfo, ScheduledTaskInfo, ExecutionInfo, Enumeradores.eModoEjecucion.PROGRAMADO, null);
                        },
                        MonitoringTokenSource.Token,
                        TaskCreationOptions.LongRunning,
                        TaskScheduler.Default);
                    }
                    catch (Exception ex)
                    {
                        Global.Funciones.Log($"CheckTask({ScheduledRow.Key}): {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Funciones.Log($"CheckTasks: {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 0);
            }
            finally
            {
                bCheckingTasks = false;
            }
        }

        /// <summary>
        /// Revisa si las estadisticas están actualizadas
        /// </summary>
        private void CheckStatistics()
        {
            try
            {
                //Enviar estadísticas mensuales.
                CLS_Estadisticas_BAL StatisticsBal = new CLS_Estadisticas_BAL();
                // The last send time is read from storage only on the first call and then kept in
                // memory.
                if (!LastLinceseVerificationLoaded)
                {
                    LastLinceseVerificationLoaded = true;
                    LastVerifyDate = StatisticsBal.GetLastProductVerification();
                }
                DateTime dtNow = DateTime.Now;
                // Statistics are sent at most once per clock hour. For example, a last send at
                // 10:59 and a current time of 11:00 qualify because the hour rose from 10 to 11,
                // while a last send at 11:00 and a current time of 11:59 do not.
                if (dtNow.Date > LastVerifyDate.Date
                    || (dtNow.Date == LastVerifyDate.Date && dtNow.Hour > LastVerifyDate.Hour))
                {
                    LastVerifyDate = dtNow;
                    StatisticsBal.SendStatistics(dtNow);
                }

                //Enviar estadísticas de errores
                if ((dtNow - LastStatSendErrors).TotalMinutes >= StatSendErrorsInterval)
                {
                    // LastStatSendErrors starts at DateTime.MinValue, so the first call always
                    // sends. After that, a send happens once the randomly chosen interval has
                    // passed.
                    LastStatSendErrors = dtNow;
                    Random r = new Random(dtNow.Millisecond);
                    // Random.Next excludes its upper bound, so the next interval is 10 to 19
                    // minutes. Seeding from the current millisecond varies the value between
                    // calls.
                    StatSendErrorsInterval = r.Next(10, 20);
                    StatisticsBal.StatSendErrors();
                }

            }
            catch (Exception ex)
            {
                Global.Funciones.Log($"CheckStatistics: {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 0);
            }
            finally
            {
                bCheckingStatistics = false;
            }
        }

        /// <summary>
        /// Revisa si cambio la licencia del producto
        /// </summary>
        private void CheckingLicense()
        {
            #region Licencia
            try
            {
                // Without install information the license is invalid, and nothing is sent to the
                // GUI.
                if (InstallInfo == null)
                {
                    LicenseIsValid = false;
                }
                else if (Math.Abs((System.DateTime.Now - InstallInfo.LastVerificationDate).TotalSeconds) >= 10
                    || LastLicenseVerification == DateTime.MinValue)
                {
                    // This branch runs when the stored LastVerificationDate is at least 10 seconds
                    // away from now in either direction, or when no online check has run yet.
                    // LicenseValidation sets that date to now on every call, so a full validation
                    // happens about every 10 seconds.
                    string LicenseMessage = string.Empty;
                    try
                    {
                        //Verificar presencia del archivo de licencia
                        if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerZero.sys")))
                        {
                            LicenseIsValid = false;
                            // Returning here also skips the GUI notification below, so a missing
                            // license file only sets LicenseIsValid to false.
                            return;
                        }

                        //Verificar licenciamiento
                        LicenseValidation();

                        LicenseIsValid = true;
                    }
                    catch (Exception Ex)
                    {
                        LicenseIsValid = false;
                        // The exception message becomes the description sent to the GUI; a valid
                        // license is reported with an empty description.
                        LicenseMessage = Ex.Message;
                    }

                    //Enviar como evento a la GUI la información de la licencia
                    try
                    {
                        if (GeneralProperties.SocketServer != null)
                        {
                            Response licenseStatus = new Response();
                            // The GUI receives the LICENSE_STATUS id together with the message and
                            // the serialized install information, including its Registered flag.
                            licenseStatus.Id = "LICENSE_STATUS";
                            licenseStatus.Description = LicenseMessage;
                            licenseStatus.Data = CLS_Json.SerializeObject(InstallInfo);

                            GeneralProperties.SocketServer.SendResponseToGUI(licenseStatus);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed notification is only written to the console, and LicenseIsValid
                        // keeps the value computed above.
                        Console.WriteLine($"CheckingLicense.SendLicenseStatus: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Funciones.Log($"CheckingLicense: {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 0);
            }
            finally
            {
                bCheckingLicense = false;
            }
            #endregion
        }

        private void LicenseValidation()
        {
            try
            {
                if (InstallInfo == null)
                {
                    throw new Exception("No se pudo verificar el licenciamiento.");
                }

                #region "Cargar información de Minetra"
                // The license configuration is reloaded here only when it is absent or has no
                // license value; otherwise the copy loaded by LoadLicense is used.
                if (GLOBAL.CONFIG == null
                    || string.IsNullOrWhiteSpace(GLOBAL.CONFIG.License))
                {
                    GLOBAL.CONFIG = new LicenseCore.EntityObjects.CLS_LicenseConfig_Info("ServerZero");
                    GLOBAL.CONFIG.Load();
                    GLOBAL.CONFIG.ProgramCode = "ServerZero";
                }
                if (string.IsNullOrWhiteSpace(GLOBAL.CONFIG.License))
                {
                    throw new Exception("No se pudo verificar el licenciamiento. No se encontró la licencia de Minetra.");
                }

                // When no machine address is stored, the serial key is cleared and the current
                // physical address is recorded, so the online check below takes the trial branch.
                if (string.IsNullOrWhiteSpace(GLOBAL.CONFIG.PcMac))
                {
                    GLOBAL.CONFIG.ProgramSerialKey = string.Empty;
                    GLOBAL.CONFIG.PcMac = GLOBAL.PhysicalAddress;
                }
                #endregion

                //Verificar la licencia
                if (Math.Abs((DateTime.Now - LastLicenseVerification).TotalHours) >= 12)
                {
                    // The online check runs at most every 12 hours. LastLicenseVerification starts
                    // at MinValue, so the first call runs it, and LicenseWatcher_Changed resets it
                    // to MinValue to force it again.
                    LastLicenseVerification = DateTime.Now;
                    // This flag separates license rejections, which must propagate, from any other
                    // exception, which falls back to the offline rule in the catch block.
                    bool isLicenseError = false;
                    try
                    {
                        //Vigencia de MINETRA
                        string message = new LicenseCore.BusinessLayer.CLS_LicenseServiceProxy().VerifyLicenseExpiration(GLOBAL.CONFIG.License);
                        // A non-empty message from the expiration check is thrown without setting
                        // isLicenseError, so the catch block applies the offline rule to it.
                        if (!string.IsNullOrWhiteSpace(message))
                        {
                            throw new Exception($"Licencia de Minetra: {message}");
                        }

                        //Trial
                        if (string.IsNullOrWhiteSpace(GLOBAL.CONFIG.ProgramSerialKey))
                        {
                            // Without a serial key the installation is unregistered, and the
                            // DemoIsAvailable check below decides whether it may run.
                            InstallInfo.Registered = false;
                        }
                        else
                        {
                            //Licencia

                            LicenseCore.BusinessLayer.CLS_LicenciasProxy biz = new LicenseCore.BusinessLayer.CLS_LicenciasProxy();
                            LicenseCore.MinetraLicencias.CLS_ProgramSerialKey_Info GetProgramSerialKeyMulti = biz.GetProgramSerialKey(GLOBAL.CONFIG.License, GLOBAL.CONFIG.ProgramCode, GLOBAL.CONFIG.ProgramSerialKey);
                            LicenseCore.MinetraLicencias.CLS_ProgramSerialKey_Info GetProgramSerialKeySingle = biz.GetProgramSerialKeyByPcMac(GLOBAL.CONFIG.License, GLOBAL.CONFIG.ProgramCode, GLOBAL.CONFIG.PcMac);
                            // Registration requires both lookups to return a record: one found by
                            // serial key and one found by the stored machine address. Only the
                            // serial-key record's IsActive is checked.
                            if (GetProgramSerialKeyMulti != null && GetProgramSerialKeySingle != null)
                            {
                                //Licencia válida
                                InstallInfo.Registered = true;

                                if (!GetProgramSerialKeyMulti.IsActive)
                                {
                                    isLicenseError = true;
                                    throw new Exception("Su licencia de ServerZero a expirado.");
                                }
                            }
                            else
                            {
                                //Sin licencia
                                InstallInfo.Registered = false;
                                isLicenseError = true;
                                throw new Exception("ServerZero no está registrado.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("LicenseValidation: " + ex.Message);

                        //Verificar si el pc es válido para ejecutar este programa aún estando offline.
                        if (isLicenseError)
                        {
                            // Rethrowing keeps an expired or unregistered result from being
                            // overridden by the offline rule.
                            throw ex;
                        }
                        else if (!string.IsNullOrWhiteSpace(GLOBAL.CONFIG.ProgramSerialKey)
                            && GLOBAL.CONFIG.PcMac == GLOBAL.PhysicalAddress)
                        {
                            // Offline rule: when a serial key is stored and the recorded machine
                            // address equals the current one, the installation counts as
                            // registered.
                            InstallInfo.Registered = true;
                        }
                        else
                        {
                            InstallInfo.Registered = false;
                        }
                    }
                }

                //Verificar la consistencia de las fechas
                if (InstallInfo.LastVerificationDate > System.DateTime.Now || InstallInfo.LastVerificationDate < InstallInfo.InstallationDate)
                {
                    // Fails when the stored verification date is later than now or earlier than
                    // the installation date, as happens when the system clock is moved back.
                    throw new Exception("No se pudo verificar el licenciamiento. Se encontraron inconsistencias al verificar fechas.");
                }

                //Si la instalación no está registrada ni disponible la demo... terminar la verificación
                if (!InstallInfo.Registered && !InstallInfo.DemoIsAvailable)
                {
                    // An unregistered installation passes only while its demo is still available.
                    throw new Exception($"Demo expirada.");
                }
            }
            catch (Exception ex)
            {
                // Rewrapping keeps only the message, which CheckingLicense sends to the GUI as the
                // description.
                throw new Exception(ex.Message);
            }
            finally
            {
                // This runs on success and on failure, so every call stamps and saves the
                // verification date; CheckingLicense's 10-second spacing depends on it.
                InstallInfo.LastVerificationDate = System.DateTime.Now;
                CLS_WinRegistry_BAL.SaveDemoInfo(this.InstallInfo);
            }
        }

        /// <summary>
        /// Retira en base a la hora de inicio del proceso la duración de la ejecucion del bucle, así revisar el tiempo transcurrido
        /// </summary>
        /// <param name="startTime">Hora de inicio del proceso</param>
        private int TryToWaitASecond(DateTime startTime)
        {
            //Retirar pausa de un segundo para que en cada loop se espere un segundo.
            int timeToWait = ((int)Math.Max(1, 1000 - Math.Round((DateTime.Now - startTime).TotalMilliseconds)));
            // For example, a pass that took 300 ms sleeps 700 ms, and one that took 1500 ms sleeps
            // the 1 ms minimum, so the loop always pauses.
            Thread.Sleep(timeToWait);
            return timeToWait;
        }

        private void LoadLicense(int TimeSleep, bool VerifyFile)
        {
            // Up to three attempts are made. Each failure except the last sleeps TimeSleep
            // milliseconds, and only the final failure is logged.
            int intento = 3;
            while (intento > 0)
            {
                try
                {
                    // With VerifyFile true and no license file, nothing is loaded and the loop
                    // ends with GLOBAL.CONFIG unchanged. The watcher passes false because the file
                    // has just changed.
                    if (!VerifyFile
                        || File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerZero.sys")))
                    {
                        GLOBAL.CONFIG = new LicenseCore.EntityObjects.CLS_LicenseConfig_Info("ServerZero");
                        GLOBAL.CONFIG.Load();
                        GLOBAL.CONFIG.ProgramCode = "ServerZero";
                    }
                    break;
                }
                catch (Exception ex)
                {
                    intento--;
                    if (intento <= 0)
                    {
                        Global.Funciones.Log($"LoadLicense: {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 0);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(TimeSleep);
                    }
                }
            }
        }
        private void LoadLicense()
        {
            LoadLicense(5000, true);
        }

        private void LicenseWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Retries here wait 3 seconds between attempts, against 5 seconds at startup.
                LoadLicense(3000, false);

                //Forzar la verificación inmediata de la licencia
                LastLicenseVerification = DateTime.MinValue;
            }
            catch (Exception ex)
            {
                Global.Funciones.Log($"LicenseWatcher_Changed: {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 0);
            }
        }

        private void SocketServer_OnPerformTask(object sender, string e)
        {
            try
            {
                //Obtener la tarea programada solicitada
                CLS_Configuration_BAL ConfigurationBal = new CLS_Configuration_BAL();
                // e is the scheduled-task key. Single quotes are doubled so the key stays one
                // string literal inside the DataTable filter expression.
                DS_Configuration.ScheduledTaskRow[] ScheduledRows = ConfigurationBal.Configuration.ScheduledTask.Select($"[Key] = '{e?.Replace("'", "''")}'") as DS_Configuration.ScheduledTaskRow[];
                if (ScheduledRows != null && ScheduledRows.Length > 0)
                {
                    // Only the first matching row is used.
                    DS_Configuration.ScheduledTaskRow ScheduledRow = ScheduledRows[0];
                    CLS_ScheduledTask_Info ScheduledTaskInfo = ConfigurationBal.GetEntityScheduledTask(ScheduledRow);
                    // Unlike CheckTasks, this run goes ahead whatever IsTimeToExecute reports, and
                    // it does not check Enabled or the server state.
                    CLS_Execution_Info ExecutionInfo = ExecutionBal.IsTimeToExecuteTask(ScheduledTaskInfo);

                    //Actualizar la información de ejecucion y guardarla
                    ExecutionInfo.LastExecution = DateTime.Now;
                    ExecutionInfo.Executing = true;
                    ExecutionBal.SaveFile(ExecutionInfo);

                    //Obtener y ejecutar la tarea
                    CLS_PerformTask_BAL PerformTaskBAL = new CLS_PerformTask_BAL()
                    {
                        ConfigurationBal = ConfigurationBal,
                        ExecutionBal = ExecutionBal
                    };
                    CLS_Task_Info TaskInfo = ConfigurationBal.GetEntityTask(ScheduledRow.TaskKey);
                    Console.WriteLine($"EJECUTANDO TAREA ({TaskInfo.TaskDescription})============================================================================================");
                    Task.Factory.StartNew(() =>
                    {
                        // The mode passed here is POR_USUARIO, where CheckTasks passes PROGRAMADO.
                        return PerformTaskBAL.PerformTask(TaskInfo, ScheduledTaskInfo, ExecutionInfo, Enumeradores.eModoEjecucion.POR_USUARIO, null);
                    },
                    MonitoringTokenSource.Token,
                    TaskCreationOptions.LongRunning,
                    TaskScheduler.Default);
                }
                else
                {
                    // An unknown key is logged, together with the requested key, by the catch
                    // below.
                    throw new Exception("Tarea no encontrada.");
                }
            }
            catch (Exception ex)
            {
                Global.Funciones.Log($"OnPerformTask({e}): {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 0);
            }
        }
    }
}
