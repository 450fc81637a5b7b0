/*
 * Manages the dbMetadatos staging table for bulk SAT metadata loads and the procedure that moves
 * it into gMetadatosSAT. CreateTable must have run before rows are loaded into staging; the
 * procedure then copies each row whose UUID the book lacks and empties staging. The constructor
 * fixes the connection used by CreateTable.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.SATWSProcess
{
    /// <summary>
    /// Tabla de paso (dbMetadatos) de la carga masiva de metadatos del SAT y el procedimiento que la pasa al libro.
    /// </summary>
    public class CLS_dbMetadatos_DAL
    {
        public CLS_dbMetadatos_DAL(string connectionString)
        {
            ConnectionString = string.IsNullOrEmpty(connectionString) ? CLS_Libros.ConnectionString : connectionString;
        }

        public string ConnectionString { get; set; }



        /// <summary>Crea la tabla de paso si no existe.</summary>
        public void CreateTable()
        {
            try
            {
                // The OBJECT_ID check makes the call harmless when the table already exists; its
                // column widths match the gMetadatosSAT descriptors.
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery("IF OBJECT_ID(N'dbMetadatos', N'U') IS NULL CREATE TABLE dbMetadatos (UUID NVARCHAR(40) NOT NULL, RFCEMISOR NVARCHAR(13) NULL, NOMBREEMISOR NVARCHAR(300) NULL, RFCRECEPTOR NVARCHAR(13) NULL, NOMBRERECEPTOR NVARCHAR(300) NULL, RFCPAC NVARCHAR(13) NULL, FECHAEMISION DATETIME NULL, FECHACERTIFICACIONSAT DATETIME NULL, MONTO DECIMAL(28, 6) NULL, EFECTOCOMPROBANTE NVARCHAR(5) NULL, ESTATUS NVARCHAR(5) NULL, FECHACANCELACION DATETIME NULL)", ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateTable: {0}", ex.Message));
            }
        }

        /// <summary>Procedimiento que pasa al libro gMetadatosSAT los metadatos nuevos de la tabla de paso y la vacía.</summary>
        public void VerifyStoredProcedureBULKINSERTTOTABLES()
        {
            try
            {
                // The book's table name is resolved when this method runs and written literally
                // into the procedure body.
                string table = CLS_Libros.Tabla("gMetadatosSAT");
                // The body goes to CLS_Libros.Procedimiento under the name
                // usp_AUDITANET_BULKINSERTMETADATOS with an empty second argument. New NUM_DOC
                // values continue after the book's current maximum in UUID order: with a maximum
                // of 100 and three new UUIDs they get 101, 102 and 103. UUIDs already in the book
                // with NUM_DOC > 0 are skipped, and TRUNCATE then empties staging, skipped rows
                // included.
                CLS_Libros.Procedimiento("usp_AUDITANET_BULKINSERTMETADATOS", "",
                    $"INSERT INTO [{table}] (NUM_DOC, FHA_ALTA, UUID, RFCEMISOR, NOMBREEMISOR, RFCRECEPTOR, NOMBRERECEPTOR, RFCPAC, FECHAEMISION, FECHACERTIFICACIONSAT, MONTO, EFECTOCOMPROBANTE, ESTATUS, FECHACANCELACION) " +
                    $"SELECT (SELECT ISNULL(MAX(NUM_DOC), 0) FROM [{table}]) + ROW_NUMBER() OVER (ORDER BY M.UUID), GETDATE(), M.UUID, M.RFCEMISOR, M.NOMBREEMISOR, M.RFCRECEPTOR, M.NOMBRERECEPTOR, M.RFCPAC, M.FECHAEMISION, M.FECHACERTIFICACIONSAT, M.MONTO, M.EFECTOCOMPROBANTE, M.ESTATUS, M.FECHACANCELACION " +
                    $"FROM dbMetadatos M WHERE NOT EXISTS (SELECT 1 FROM [{table}] T WHERE T.UUID = M.UUID AND T.NUM_DOC > 0); TRUNCATE TABLE dbMetadatos");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VerifyStoredProcedureBULKINSERTTOTABLES: {0}", ex.Message));
            }
        }
    }
}
