/*
 * Stores and reads per-application records in the CONFIG/NASAAPPS folder beside the executable.
 * Each application Id maps to an Id.json file holding a serialized Client_Info and an Id.txt file
 * holding its aliases, one per line. Every lookup by Id goes through GetAppFilePath, which
 * resolves the file name and refuses any Id whose path lands outside that folder.
 * LoadLorvavexApplications reads every JSON file, GetLorvavexApplication reads one, and
 * SaveApplication writes the JSON and then appends the alias only when the alias file lacks it.
 * The public methods rethrow failures as a new exception whose message starts with the method
 * name, keeping only the original message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ServerZeroCore;
using ServerZeroCore.Global;
using ServerZeroCore.EntityObjects;
using LORVAVEX.PROCNASA.BusinessLayer;
using static LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient;

namespace ServerZeroCore.BusinessLayer
{
    public class CLS_LorvavexApplication_BAL
    {
        /// <summary>
        /// Obtiene un diccionario con las aplicaciones de Lorvavex disponibles
        /// </summary>
        public static List<Client_Info> LoadLorvavexApplications()
        {
            try
            {
                // A missing folder yields an empty list, never null.
                List<Client_Info> LorvavexApps = new List<Client_Info>();

                string LorvavexPath = Path.Combine(new string[]
                {
                    AppDomain.CurrentDomain.BaseDirectory,
                    "CONFIG",
                    "NASAAPPS"
                });

                if (Directory.Exists(LorvavexPath))
                {
                    foreach (string f in Directory.GetFiles(LorvavexPath, "*.json"))
                    {
                        // A file that cannot be read or parsed is skipped silently, so one damaged
                        // file does not stop the others from loading.
                        try
                        {
                            Client_Info Item = CLS_Json.DeserializeObject(Funciones.FileReadAllText(f, 10000), typeof(Client_Info)) as Client_Info;
                            if (Item != null)
                            {
                                LorvavexApps.Add(Item);
                            }
                        }
                        catch { }
                    }
                }
                return LorvavexApps;
            }
            catch (Exception ex)
            {
                throw new Exception($"LoadLorvavexApplications: {ex.Message}");
            }
        }

        /// <summary>
        /// Obtiene la lista de ALIAS de una aplicación de Lorvavex
        /// </summary>
        public static string[] LoadLorvavexApplicationsAlias(string Id)
        {
            try
            {
                string FolderPath = Path.Combine(new string[]
                {
                    AppDomain.CurrentDomain.BaseDirectory,
                    "CONFIG",
                    "NASAAPPS"
                });
                string AppPath = GetAppFilePath(FolderPath, Id, ".txt");
                if (File.Exists(AppPath))
                {
                    // Splitting on Environment.NewLine with RemoveEmptyEntries drops blank lines,
                    // but entries keep their own spacing; SaveApplication trims them when it
                    // compares.
                    return Funciones.FileReadAllText(AppPath, 10000).Split(new string[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    // Null, not an empty array, signals that the application has no alias file;
                    // SaveApplication checks for both cases.
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"LoadLorvavexApplicationsAlias: {ex.Message}");
            }
        }

        /// <summary>
        /// Obtiene una aplicación de lorvavex
        /// </summary>
        public static Client_Info GetLorvavexApplication(string Id)
        {
            try
            {                
                // A blank Id returns null before any path is built.
                if (string.IsNullOrWhiteSpace(Id))
                {
                    return null;
                }

                string FolderPath = Path.Combine(new string[]
                {
                    AppDomain.CurrentDomain.BaseDirectory,
                    "CONFIG",
                    "NASAAPPS"
                });
                string AppPath = GetAppFilePath(FolderPath, Id, ".json");
                if (File.Exists(AppPath))
                {
                    // Content that cannot be read or does not deserialize to a Client_Info falls
                    // through to the null return, the same result as a missing file.
                    try
                    {
                        Client_Info Item = CLS_Json.DeserializeObject(Funciones.FileReadAllText(AppPath, 10000), typeof(Client_Info)) as Client_Info;
                        if (Item != null)
                        {
                            return Item;
                        }
                    }
                    catch { }

                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception($"GetLorvavexApplication: {ex.Message}");
            }
        }

        /// <summary>
        /// Guarda una informaion d eaplicación de Lorvavex, se agrega su alias a la lista
        /// </summary>
        /// <param name="ClientInfo">Información de la aplicación</param>
        /// <param name="IsNew">Indica si la aplicación no existía</param>
        public static void SaveApplication(Client_Info ClientInfo, out bool IsNew)
        {
            try
            {
                string FolderPath = Path.Combine(new string[]
                {
                    AppDomain.CurrentDomain.BaseDirectory,
                    "CONFIG",
                    "NASAAPPS"
                });
                if (!Directory.Exists(FolderPath))
                {
                    Directory.CreateDirectory(FolderPath);
                }

                //Guardar la nueva información
                string AppPath = GetAppFilePath(FolderPath, ClientInfo.Id, ".json");
                // This is taken before the write below, because after the write the file always
                // exists.
                IsNew = !File.Exists(AppPath); //Si el archivo no existe es nuevo
                // The JSON is rewritten on every save, even when the alias step below returns
                // early.
                Funciones.FileWriteAllText(AppPath, CLS_Json.SerializeObject(ClientInfo), 10000);

                //Guardar el alias
                if (!string.IsNullOrWhiteSpace(ClientInfo.Alias))
                {
                    string[] aliasList = LoadLorvavexApplicationsAlias(ClientInfo.Id);
                    if (aliasList != null
                        && aliasList.Length > 0)
                    {
                        // Keeps only the aliases equal to the new one after trimming both sides
                        // and ignoring case. For example, an existing "Caja1" matches a new "
                        // caja1 ", so nothing is appended and the method returns.
                        aliasList = aliasList.Where(x => x.Trim().Equals(ClientInfo.Alias.Trim(), StringComparison.OrdinalIgnoreCase)).ToArray();
                        if (aliasList != null
                            && aliasList.Length > 0)
                        {
                            return;
                        }
                    }
                    AppPath = GetAppFilePath(FolderPath, ClientInfo.Id, ".txt");
                    // The trailing newline keeps one alias per line, which matches the split in
                    // LoadLorvavexApplicationsAlias.
                    Funciones.FileAppendAllText(AppPath, $"{ClientInfo.Alias}{System.Environment.NewLine}", 10000);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"SaveApplication: {ex.Message}");
            }
        }

        /// <summary>
        /// Obtiene la ruta del archivo de una aplicación dentro de la carpeta indicada
        /// </summary>
        private static string GetAppFilePath(string FolderPath, string Id, string Extension)
        {
            // The separator is added after trimming so that the prefix check below matches only
            // paths inside the folder, not a sibling folder such as NASAAPPS2.
            string BasePath = Path.GetFullPath(FolderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string FullPath = Path.GetFullPath(Path.Combine(FolderPath, $"{Id}{Extension}"));
            // Example: an Id of "../x" resolves to x.json in the CONFIG folder, which does not
            // start with the base path, so the call throws instead of returning that path.
            if (!FullPath.StartsWith(BasePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("Identificador de aplicación no válido.");
            }
            return FullPath;
        }
    }
}
