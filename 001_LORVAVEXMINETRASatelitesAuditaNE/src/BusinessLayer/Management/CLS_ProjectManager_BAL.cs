using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;
using System.Linq;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Management
{
    /// <summary>
    /// Proyectos del cliente: si un proyecto tiene contratado el monitoreo de descargas (tabla dbPROJECTS de la configuración).
    /// </summary>
    public class CLS_ProjectManager_BAL
    {


        /// <summary>Verdadero sólo si el proyecto existe y está marcado como monitoreado.</summary>
        public bool isMonitored(int projectCode)
        {
            try
            {
                object value = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable("SELECT MONITOREADO FROM dbPROJECTS WHERE ID = @ID",
                    new System.Collections.Hashtable { { "@ID", projectCode } }, LORVAVEX.PROCNASA.GLOBAL.CONFIG.EstuderConnectionString, 300).Rows.Cast<System.Data.DataRow>().Select(r => r[0]).FirstOrDefault();
                return value != null && value != DBNull.Value && Convert.ToBoolean(value);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("isMonitored: {0}", ex.Message));
            }
        }
    }
}
