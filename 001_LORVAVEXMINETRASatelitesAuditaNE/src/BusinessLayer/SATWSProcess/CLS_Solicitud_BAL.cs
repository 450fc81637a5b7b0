using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess
{
    /// <summary>
    /// Libro SolicitudSAT: solicitudes de descarga masiva enviadas al SAT.
    /// </summary>
    public class CLS_Solicitud_BAL
    {
        public const string BookName = "SolicitudSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "SolicitudSAT", "Solicitudes de descarga masiva", "TEXTO:RFCSOLICITANTE:13", "TEXTO:RFCEMISOR:13", "TEXTO:RFCRECEPTOR:13", "FECHA:FECHASOLICITUD:10", "FECHA:FECHAINICIAL:10", "FECHA:FECHAFINAL:10", "TEXTO:IDSOLICITUD:40", "TEXTO:CODESTATUS:10", "TEXTO:MENSAJE:500", "NUMERO:ESTATUSAUDITANET:2", "TEXTO:DESCESTATUSAUDITANET:50");
        }

        public string ConnectionString { get; set; } = CLS_Libros.ConnectionString;
    }
}
