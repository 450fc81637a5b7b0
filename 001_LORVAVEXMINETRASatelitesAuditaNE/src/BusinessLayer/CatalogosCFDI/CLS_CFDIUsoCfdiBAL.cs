/*
 * Catalog of CFDI uses: declares the book with flags for individuals and companies, and fills it
 * from a fixed list of rows written in the code.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CatalogosCFDI
{
    /// <summary>
    /// Libro CatUsoCFDI: catálogo de usos del CFDI del SAT.
    /// </summary>
    public class CLS_CFDIUsoCfdiBAL
    {
        public const string BookName = "CatUsoCFDI";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // The flag columns allow 2 characters, enough for the values "Sí" and "No" that the
            // seed rows use. CLAVE allows 5, which holds four-character keys such as "CP01".
            return CLS_Libros.Libro(AssemblyName, "CatUsoCFDI", "Catálogo de usos del CFDI", "TEXTO:CLAVE:5", "TEXTO:DESCRIPCION:300", "TEXTO:PERSONAFISICA:2", "TEXTO:PERSONAMORAL:2");
        }

        /// <summary>Usos del CFDI del catálogo del SAT que faltan.</summary>
        public int ImportFromExcel()
        {
            try
            {
                // All eight rows are literals in this call, and no file is read. Each row lists
                // key, description, individual flag and company flag, in the order of the names
                // array.
                return CLS_Libros.InsertaRegistros(BookName, new[] { "CLAVE", "DESCRIPCION", "PERSONAFISICA", "PERSONAMORAL" },
                    new object[] { "G01", "Adquisición de mercancías", "Sí", "Sí" }, new object[] { "G02", "Devoluciones, descuentos o bonificaciones", "Sí", "Sí" },
                    new object[] { "G03", "Gastos en general", "Sí", "Sí" }, new object[] { "I01", "Construcciones", "Sí", "Sí" }, new object[] { "D01", "Honorarios médicos, dentales y gastos hospitalarios", "Sí", "No" },
                    new object[] { "S01", "Sin efectos fiscales", "Sí", "Sí" }, new object[] { "CP01", "Pagos", "Sí", "Sí" }, new object[] { "CN01", "Nómina", "Sí", "No" });
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("ImportFromExcel: {0}", ex.Message));
            }
        }
    }
}
