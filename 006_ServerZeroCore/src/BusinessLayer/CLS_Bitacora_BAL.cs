/*
 * Appends each entry as one JSON line to a daily text file under BitacoraPath, creating the folder
 * when it is missing. The file is chosen by the entry's ExecutionDate, not by the time of saving,
 * so a late save still lands in that day's file.
 */
using LORVAVEX.PROCNASA.BusinessLayer;
using ServerZeroCore.EntityObjects;
using ServerZeroCore.Global;
using System;
using System.IO;

namespace ServerZeroCore.BusinessLayer
{
    /// <summary>
    /// Bitácora de ejecución: una entrada JSON por línea en BITACORA/yyyy-MM-dd.txt, por fecha de
    /// ejecución.
    /// </summary>
    public static class CLS_Bitacora_BAL
    {
        public static string BitacoraPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BITACORA");

        public static void Save(CLS_Bitacora_Info BitacoraInfo)
        {
            try
            {
                if (!Directory.Exists(BitacoraPath))
                {
                    Directory.CreateDirectory(BitacoraPath);
                }
                string FileName = Path.Combine(BitacoraPath, $"{BitacoraInfo.ExecutionDate:yyyy-MM-dd}.txt");
                Funciones.FileAppendAllText(FileName, CLS_Json.SerializeObject(BitacoraInfo) + Environment.NewLine, 10000);
            }
            catch (Exception ex)
            {
                // Only the message of the original error is carried into the new exception.
                throw new Exception(string.Format("CLS_Bitacora_BAL.Save: {0}", ex.Message));
            }
        }
    }
}
