using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Declaracion;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Declaracion
{
    /// <summary>
    /// Cálculo del IVA: tablas que guarda el cálculo maestro (CLS_IVA_DAL).
    /// </summary>
    public class CLS_IVA_BAL
    {


        /// <summary>Borra la tabla del cálculo guardado cuando es de una versión sin la columna TIPO_IVA; el siguiente cálculo la vuelve a crear.</summary>
        public void DropStoredTables()
        {
            try
            {
                CLS_IVA_DAL dal = new CLS_IVA_DAL();
                dal.DropTableIfNotExistColumn("IVA_CALCULO_CFDI", "TIPO_IVA");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("DropStoredTables: {0}", ex.Message));
            }
        }
    }
}
