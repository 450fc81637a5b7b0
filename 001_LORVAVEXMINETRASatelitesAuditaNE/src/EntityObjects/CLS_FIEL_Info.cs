using System;
using System.IO;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    /// <summary>
    /// e.firma (FIEL) del contribuyente con la que se firman las peticiones a los servicios del SAT.
    /// </summary>
    public class CLS_FIEL_Info
    {
        public string RFC { get; set; }
        public byte[] Certificado { get; set; }
        public byte[] Llave { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// La e.firma como PKCS#12 (certificado y llave privada), protegida con la misma contraseña de la llave.
        /// </summary>
        public class PFX
        {
            public byte[] Data { get; set; }
            public string Password { get; set; }
            public string PfxFilePath { get; set; }

            /// <summary>Guarda el PFX del proyecto en la carpeta temporal (FIEL_&lt;proyecto&gt;.pfx).</summary>
            public void SaveToDisk(string projectId)
            {
                PfxFilePath = Path.Combine(Path.GetTempPath(), $"FIEL_{projectId}.pfx");
                SaveToDisk();
            }

            /// <summary>Guarda el PFX en PfxFilePath (en la carpeta temporal cuando no tiene ruta).</summary>
            public void SaveToDisk()
            {
                try
                {
                    if (string.IsNullOrEmpty(PfxFilePath)) PfxFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pfx");
                    File.WriteAllBytes(PfxFilePath, Data);
                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format("SaveToDisk: {0}", ex.Message));
                }
            }
        }
    }
}
