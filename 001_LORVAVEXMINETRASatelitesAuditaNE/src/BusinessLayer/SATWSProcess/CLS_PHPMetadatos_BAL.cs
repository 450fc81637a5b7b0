/*
 * Describes the PHPMetadatos book, a reduced set of voucher metadata (UUID, issuer and receiver
 * RFC, issue date, amount, status); the constructor picks the database and GetBookStructure
 * returns what CLS_Libros.Libro builds from the descriptors.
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
    /// Libro PHPMetadatos: metadatos obtenidos por el proceso de descarga por navegador.
    /// </summary>
    public class CLS_PHPMetadatos_BAL
    {
        public CLS_PHPMetadatos_BAL(string connectionString)
        {
            // Null or empty falls back to CLS_Libros.ConnectionString as read at construction
            // time.
            ConnectionString = string.IsNullOrEmpty(connectionString) ? CLS_Libros.ConnectionString : connectionString;
        }

        public string ConnectionString { get; set; }

        public const string BookName = "PHPMetadatos";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // Column names repeat those of gMetadatosSAT.
            return CLS_Libros.Libro(AssemblyName, "PHPMetadatos", "Metadatos de la descarga por navegador", "TEXTO:UUID:40", "TEXTO:RFCEMISOR:13", "TEXTO:RFCRECEPTOR:13", "FECHA:FECHAEMISION:10", "NUMERO:MONTO:18", "TEXTO:ESTATUS:5");
        }
    }
}
