using System;
using System.Data;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// e.firma registrada en el libro FielTemporal y su conversión a PFX para los servicios del SAT.
    /// </summary>
    public class CLS_FIEL_BAL
    {
        public CLS_FIEL_BAL(string connectionString)
        {
            ConnectionString = string.IsNullOrEmpty(connectionString) ? CLS_Libros.ConnectionString : connectionString;
        }

        public string ConnectionString { get; set; }

        /// <summary>PFX de la última e.firma registrada; null cuando no hay e.firma o su llave no abre con la contraseña.</summary>
        public CLS_FIEL_Info.PFX GetPfx()
        {
            try
            {
                DataTable dt = SqlHelper.ExecuteDatatable($"SELECT TOP 1 RFC, CERTIFICADO, LLAVE, PASSWORD FROM [{new LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(CLS_FielTemporal_BAL.BookName)}] WHERE NUM_DOC > 0 ORDER BY NUM_DOC DESC", ConnectionString);
                if (dt.Rows.Count == 0) return null;
                DataRow row = dt.Rows[0];
                string password = row["PASSWORD"].ToString();
                byte[] pfx = CLS_SATWSProcess.CerKey2Pfx((byte[])row["CERTIFICADO"], (byte[])row["LLAVE"], password);
                return pfx == null ? null : new CLS_FIEL_Info.PFX { Data = pfx, Password = password };
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetPfx: {0}", ex.Message));
            }
        }
    }
}
