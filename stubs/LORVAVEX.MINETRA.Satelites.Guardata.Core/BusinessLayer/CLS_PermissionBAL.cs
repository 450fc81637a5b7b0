// Stand-in for the sister product's LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_PermissionBAL: grants the module's menu items to the administrators' group.
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    public class CLS_PermissionBAL
    {
        /// <summary>Grants every AuditaNET menu item to the group ADMINISTRADORES (dbGROUPMENU) when it lacks it.</summary>
        public void VerifyAuditaNetPermissions()
            => SqlHelper.ExecuteNonQuery("INSERT INTO dbGROUPMENU (GROUP_NAME, Id_Item, PERMISO) SELECT 'ADMINISTRADORES', M.ID, 1 FROM dbNIVMEN00 M " +
                                         "WHERE M.PROGRAMCODE00 = 'AuditaNET' AND NOT EXISTS (SELECT 1 FROM dbGROUPMENU G WHERE G.GROUP_NAME = 'ADMINISTRADORES' AND G.Id_Item = M.ID)",
                                         LORVAVEX.PROCNASA.GLOBAL.CONFIG?.EstuderConnectionString);
    }
}
