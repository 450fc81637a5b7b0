/*
 * Describes the HistorialEstatusInvestigacion69B book. For each RFC it records the previous
 * status, the new status and the date of the change.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Articulo69
{
    /// <summary>
    /// Libro HistorialEstatusInvestigacion69B: historial de estatus de investigación del artículo 69-b.
    /// </summary>
    public class CLS_HistorialEstatusInvestigacionArticulo69BAL
    {
        public const string BookName = "HistorialEstatusInvestigacion69B";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // ESTATUSANTERIOR and ESTATUSNUEVO have the same 100-character size as ESTATUS in the
            // EstatusInvestigacion69B book, so a status value from that book fits in either
            // column.
            return CLS_Libros.Libro(AssemblyName, "HistorialEstatusInvestigacion69B", "Historial de estatus de investigación del artículo 69-B", "TEXTO:RFC:13", "TEXTO:ESTATUSANTERIOR:100", "TEXTO:ESTATUSNUEVO:100", "FECHA:FECHACAMBIO:10");
        }
    }
}
