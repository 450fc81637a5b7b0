/*
 * Produces a PFX from FIEL data read through CLS_FIEL_BAL, writes it to disk under a project id,
 * and wraps its file path and password in a Certificate. The constructor fixes the connection
 * string and project id once, and every later call reuses them. GetCertificate goes through
 * CreatePFX, which retries the disk write, while GetOrCreatePFX writes only once. Failures are
 * rethrown as a plain Exception whose message gains a "GetOrCreatePFX: " prefix.
 */
using ConnectorSATCore.EntityObjects;
using ConnectorSATCore.EntityObjects.Interfaces;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using static LORVAVEX.PROCNASA.GLOBAL;
using System.Threading;
using System;
using System.Security;
using System.Security.Cryptography;
using static LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CLS_FIEL_Info;

namespace CFDI.Draberex.Core.BusinessLayer
{
    public class CLS_PFX
    {
        private string ConnectionString { get; set; }
        private string _idProyecto { get; set; }

        /// <summary>
        /// Null, empty or whitespace arguments fall back to CONFIG.SystemConnectionString and
        /// CONFIG.ProjectCode, so a default-constructed instance uses the system settings.
        /// </summary>
        public CLS_PFX(string ConnectionString = "", string idProyecto = "")
        {
            if (!string.IsNullOrWhiteSpace(ConnectionString))
            {
                this.ConnectionString = ConnectionString;
            } else
            {
                this.ConnectionString = CONFIG.SystemConnectionString;
            }
            if (!string.IsNullOrWhiteSpace(idProyecto))
            {
                _idProyecto = idProyecto;
            } else
            {
                _idProyecto = CONFIG.ProjectCode;
            }            
        }

        public ICertificate GetCertificate()
        {
            try
            {                
                var pfx = CreatePFX();
                return new Certificate(pfx.PfxFilePath, pfx.Password);
            }
            catch (Exception ex)
            {
                // CreatePFX has already prefixed its message, so a failure surfacing here reads
                // "GetOrCreatePFX: GetOrCreatePFX: ...".
                throw new Exception(String.Format("GetOrCreatePFX: {0}", ex.Message));                
            }
        }

        public PFX CreatePFX()
        {
            try
            {
                // The empty constructor argument is superseded by assigning this instance's
                // connection string to the property.
                var fielBAL = new CLS_FIEL_BAL("") { ConnectionString = ConnectionString };
                PFX pfx = fielBAL.GetPfx();
                // A null PFX is reported as unusable FIEL files or a wrong password, and nothing
                // is written to disk.
                if (pfx == null)
                {
                    throw new Exception("No fue posible generar el PFX. Favor de revisar sus archivos de fiel, y que la contraseña sea correcta.");
                }
                // Retries saving every 5 seconds, up to 12 tries (one minute); the last failure
                // is reported through the catch below.
                int intentos = 0;
                while(true)
                {
                    try
                    {
                        pfx.SaveToDisk(_idProyecto);
                        break;
                    }
                    catch (Exception)
                    {
                        // The counter is raised before the test, so the twelfth failure rethrows
                        // at once without sleeping, after eleven 5-second waits.
                        if (++intentos >= 12)
                            throw;
                        Thread.Sleep(5000);
                    }
                }
                
                return pfx;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreatePFX: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Same steps as GetCertificate but with a single save attempt, so any write error fails
        /// immediately.
        /// </summary>
        public ICertificate GetOrCreatePFX()
        {
            try
            {
                var fielBAL = new CLS_FIEL_BAL("") { ConnectionString = ConnectionString };
                PFX pfx = fielBAL.GetPfx();
                if (pfx == null)
                {
                    throw new Exception("No fue posible generar el PFX. Favor de revisar sus archivos de fiel, y que la contraseña sea correcta.");
                }
                pfx.SaveToDisk(_idProyecto);                
                return new Certificate(pfx.PfxFilePath, pfx.Password);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreatePFX: {0}", ex.Message));
            }
        }
    }
}
