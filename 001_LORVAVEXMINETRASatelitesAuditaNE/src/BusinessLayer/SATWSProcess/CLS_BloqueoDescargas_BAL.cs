/*
 * Describes the BloqueoDescargas book: GetBookStructure hands CLS_Libros.Libro the assembly name,
 * book name, caption and one descriptor per column, and the constructor fixes which database the
 * instance talks to.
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
    /// Libro BloqueoDescargas: periodos en que no se deben enviar solicitudes de descarga.
    /// </summary>
    public class CLS_BloqueoDescargas_BAL
    {
        public CLS_BloqueoDescargas_BAL(string connectionString)
        {
            // A null or empty argument falls back to CLS_Libros.ConnectionString, read once here;
            // later changes to that value do not reach this instance.
            ConnectionString = string.IsNullOrEmpty(connectionString) ? CLS_Libros.ConnectionString : connectionString;
        }

        public string ConnectionString { get; set; }

        public const string BookName = "BloqueoDescargas";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "BloqueoDescargas", "Bloqueo de descargas", "TEXTO:RFC:13", "FECHA:FECHAINICIAL:10", "FECHA:FECHAFINAL:10", "TEXTO:MOTIVO:300");
        }
    }
}
