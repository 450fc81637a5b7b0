/*
 * Describes the gMetadatosSAT book of SAT voucher metadata; the constructor picks the database and
 * GetBookStructure passes CLS_Libros.Libro the column descriptors, written as type, column name
 * and a number.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess
{
    /// <summary>
    /// Libro gMetadatosSAT: metadatos de los comprobantes descargados del SAT.
    /// </summary>
    public class CLS_MetadatosSAT_BAL
    {
        public CLS_MetadatosSAT_BAL(string connectionString)
        {
            ConnectionString = string.IsNullOrEmpty(connectionString) ? CLS_Libros.ConnectionString : connectionString;
        }

        public string ConnectionString { get; set; }

        public const string BookName = "gMetadatosSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // Columns and their order match the dbMetadatos staging table and the INSERT in
            // usp_AUDITANET_BULKINSERTMETADATOS, and the text numbers equal the NVARCHAR widths
            // that staging table declares, e.g. RFCEMISOR 13 and NOMBREEMISOR 300.
            return CLS_Libros.Libro(AssemblyName, "gMetadatosSAT", "Metadatos de comprobantes del SAT", "TEXTO:UUID:40", "TEXTO:RFCEMISOR:13", "TEXTO:NOMBREEMISOR:300", "TEXTO:RFCRECEPTOR:13", "TEXTO:NOMBRERECEPTOR:300", "TEXTO:RFCPAC:13", "FECHA:FECHAEMISION:10", "FECHA:FECHACERTIFICACIONSAT:10", "NUMERO:MONTO:18", "TEXTO:EFECTOCOMPROBANTE:5", "TEXTO:ESTATUS:5", "FECHA:FECHACANCELACION:10");
        }
    }
}
