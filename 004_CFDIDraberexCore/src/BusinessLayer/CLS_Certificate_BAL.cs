/*
 * Builds a certificate for a connection string and project id by handing both to CLS_PFX, which
 * writes the PFX under that project.
 */
using ConnectorSATCore.EntityObjects.Interfaces;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using static LORVAVEX.PROCNASA.GLOBAL;

namespace CFDI.Draberex.Core.BusinessLayer
{
    public class CLS_Certificate_BAL
    {
        public ICertificate GetByConnection(string connectionString, int idProject)
        {
            // The id becomes text, so even 0 gives "0" and never hits CLS_PFX's blank-id fallback.
            CLS_PFX pfx = new CLS_PFX(connectionString, idProject.ToString());
            return pfx.GetCertificate();
        }
    }
}
