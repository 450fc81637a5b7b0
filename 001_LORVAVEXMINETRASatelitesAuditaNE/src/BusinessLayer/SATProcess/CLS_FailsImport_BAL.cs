/*
 * Declares the FailsImport book of files that failed to import, with their UUID, error text and
 * date. The caller chooses the connection string that each instance keeps.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess
{
    /// <summary>
    /// Libro FailsImport: XML que no se pudieron importar y su motivo.
    /// </summary>
    public class CLS_FailsImport_BAL
    {
        public CLS_FailsImport_BAL(string connectionString)
        {
            // A null or empty argument falls back to CLS_Libros.ConnectionString, so new
            // CLS_FailsImport_BAL("") uses the shared connection.
            ConnectionString = string.IsNullOrEmpty(connectionString) ? CLS_Libros.ConnectionString : connectionString;
        }

        public string ConnectionString { get; set; }

        /// <summary>
        /// Must equal the literal passed to Libro below.
        /// </summary>
        public const string BookName = "FailsImport";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "FailsImport", "Errores de importación", "TEXTO:ARCHIVO:500", "TEXTO:UUID:40", "TEXTO:ERROR:0", "FECHA:FECHA:10");
        }
    }
}
