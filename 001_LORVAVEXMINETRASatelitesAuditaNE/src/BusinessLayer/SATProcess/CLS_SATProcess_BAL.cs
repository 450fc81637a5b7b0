/*
 * Creates the SQL tables for SAT XML import batches and their per-file log on the shared
 * CLS_Libros connection. Both statements are sent in a single batch.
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
    /// Tablas del proceso de importación de XML del SAT (lotes y su bitácora).
    /// </summary>
    public class CLS_SATProcess_BAL
    {


        /// <summary>Crea las tablas que falten.</summary>
        public void CreateTablesSATProcess()
        {
            try
            {
                // Each CREATE runs only when OBJECT_ID finds no user table of that name. Repeated
                // calls therefore keep existing tables and their rows, and never change their
                // columns. SATPROCESS_BITACORA.IDLOTE holds a batch ID, but no foreign key is
                // declared.
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery("IF OBJECT_ID(N'SATPROCESS_LOTES', N'U') IS NULL CREATE TABLE SATPROCESS_LOTES (ID INT IDENTITY(1,1) PRIMARY KEY, CARPETA NVARCHAR(500) NOT NULL, FECHA DATETIME NOT NULL, ARCHIVOS INT NOT NULL, IMPORTADOS INT NOT NULL, USUARIO NVARCHAR(50) NULL); " +
                    "IF OBJECT_ID(N'SATPROCESS_BITACORA', N'U') IS NULL CREATE TABLE SATPROCESS_BITACORA (ID INT IDENTITY(1,1) PRIMARY KEY, IDLOTE INT NOT NULL, ARCHIVO NVARCHAR(500) NULL, MENSAJE NVARCHAR(MAX) NULL)", CLS_Libros.ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateTablesSATProcess: {0}", ex.Message));
            }
        }
    }
}
