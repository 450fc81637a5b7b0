/*
 * Describes the ConfigERP book (key, ERP name, connection string, active flag) and seeds it with a
 * default row through CLS_Libros. The row that FillDefaultDatabase inserts uses columns that
 * GetBookStructure declares.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP
{
    /// <summary>
    /// Libro ConfigERP: conexión y opciones de la interfase con el ERP (un solo registro).
    /// </summary>
    public class CLS_ConfigERP_BAL
    {
        public const string BookName = "ConfigERP";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "ConfigERP", "Configuración de la interfase con el ERP", "TEXTO:CLAVE:20", "TEXTO:ERP:50", "TEXTO:CADENACONEXION:1000", "LOGICO:ACTIVO:1");
        }

        public int FillDefaultDatabase()
        {
            try
            {
                // Column names and values pair by position: CLAVE gets "GENERAL" and ACTIVO gets
                // false, so the seeded ERP link starts inactive.
                return CLS_Libros.InsertaRegistros(BookName, new[] { "CLAVE", "ACTIVO" }, new object[] { "GENERAL", false });
            }
            catch (Exception ex)
            {
                // Only the inner exception's message is carried over, prefixed with this method's
                // name.
                throw new Exception(String.Format("FillDefaultDatabase: {0}", ex.Message));
            }
        }
    }
}
