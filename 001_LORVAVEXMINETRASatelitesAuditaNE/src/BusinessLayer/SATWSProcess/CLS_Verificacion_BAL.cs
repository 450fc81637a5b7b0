using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess
{
    /// <summary>
    /// Libro VerificacionSAT: verificaciones de las solicitudes de descarga masiva y sus paquetes.
    /// </summary>
    public class CLS_Verificacion_BAL
    {
        public const string BookName = "VerificacionSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "VerificacionSAT", "Verificaciones de solicitudes", "TEXTO:RFCSOLICITANTE:13", "TEXTO:IDSOLICITUD:40", "TEXTO:ESTADOSOLICITUD:5", "TEXTO:CODIGOESTADOSOLICITUD:10", "TEXTO:CODESTATUS:10", "TEXTO:MENSAJE:500", "NUMERO:NUMEROCFDIS:10", "TEXTO:IDSPAQUETE:0", "NUMERO:ESTATUSAUDITANET:2");
        }

        /// <summary>Agrega el estatus de AuditaNET y lo llena con el estado de la solicitud del SAT.</summary>
        public void AlterFieldsBySQL()
        {
            try
            {
                CLS_Libros.AgregaCampos(BookName, "ESTATUSAUDITANET INT");
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery($"UPDATE [{CLS_Libros.Tabla(BookName)}] SET ESTATUSAUDITANET = CAST(ESTADOSOLICITUD AS INT) WHERE NUM_DOC > 0 AND ESTATUSAUDITANET IS NULL AND ISNUMERIC(ESTADOSOLICITUD) = 1", CLS_Libros.ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("AlterFieldsBySQL: {0}", ex.Message));
            }
        }
    }
}
