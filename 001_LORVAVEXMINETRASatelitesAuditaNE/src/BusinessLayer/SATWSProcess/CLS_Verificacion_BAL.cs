/*
 * Describes the VerificacionSAT book of request verifications and reads its latest matching row.
 * AlterFieldsBySQL calls AgregaCampos for ESTATUSAUDITANET and backfills it from ESTADOSOLICITUD,
 * and GetEntityObjectByFilter reads the newest row that matches a SQL condition into a
 * CLS_VerificacionInfo with one CLS_PaqueteInfo per package id. Both work through
 * CLS_Libros.ConnectionString, not an instance setting.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;
using System.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;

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
                // AgregaCampos runs first because this UPDATE names ESTATUSAUDITANET. Only rows
                // with a NULL status and a numeric ESTADOSOLICITUD change, so a rerun keeps values
                // already set; e.g. ESTADOSOLICITUD "3" becomes 3, while "A" is left NULL.
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery($"UPDATE [{CLS_Libros.Tabla(BookName)}] SET ESTATUSAUDITANET = CAST(ESTADOSOLICITUD AS INT) WHERE NUM_DOC > 0 AND ESTATUSAUDITANET IS NULL AND ISNUMERIC(ESTADOSOLICITUD) = 1", CLS_Libros.ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("AlterFieldsBySQL: {0}", ex.Message));
            }
        }

        /// <summary>La última verificación que cumple el filtro (SQL) con sus paquetes; null cuando no hay.</summary>
        public CLS_VerificacionInfo GetEntityObjectByFilter(string filter)
        {
            try
            {
                // The filter is pasted verbatim after AND, so it must be a complete SQL condition
                // on the book's columns; ordering by NUM_DOC descending makes TOP 1 the most
                // recently numbered row.
                System.Data.DataTable dt = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable($"SELECT TOP 1 * FROM [{CLS_Libros.Tabla(BookName)}] WHERE NUM_DOC > 0 AND {filter} ORDER BY NUM_DOC DESC", CLS_Libros.ConnectionString);
                if (dt.Rows.Count == 0) return null;
                System.Data.DataRow r = dt.Rows[0];
                // A NULL IDSPAQUETE reads as an empty string, since DBNull.ToString() returns "".
                string ids = r["IDSPAQUETE"].ToString();
                // Package ids are separated by '|' with empty pieces dropped: "A|B||C" yields
                // three packages A, B and C, and an empty value yields none.
                return new CLS_VerificacionInfo
                {
                    RFCSolicitante = r["RFCSOLICITANTE"].ToString(), IdSolicitud = r["IDSOLICITUD"].ToString(), EstadoSolicitud = r["ESTADOSOLICITUD"].ToString(),
                    CodigoEstadoSolicitud = r["CODIGOESTADOSOLICITUD"].ToString(), CodEstatus = r["CODESTATUS"].ToString(), Mensaje = r["MENSAJE"].ToString(),
                    NumeroCFDIs = r["NUMEROCFDIS"] == DBNull.Value ? 0 : Convert.ToInt32(r["NUMEROCFDIS"]), IdsPaquete = ids,
                    Paquetes = ids.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(id => new CLS_PaqueteInfo { IdPaquete = id }).ToList(),
                    EstatusAuditaNET = r["ESTATUSAUDITANET"] == DBNull.Value ? 0 : Convert.ToInt32(r["ESTATUSAUDITANET"])
                };
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetEntityObjectByFilter: {0}", ex.Message));
            }
        }
    }
}
