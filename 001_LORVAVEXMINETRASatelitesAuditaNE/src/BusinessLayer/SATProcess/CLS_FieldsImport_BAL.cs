/*
 * Declares the FieldsImport book, which lists book and column pairs with an import flag. It seeds
 * the book with a fixed set of pairs from gMaestraSAT, gComprobanteSATENC and gRecibosSAT.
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
    /// Libro FieldsImport: campos del CFDI que la importación de XML lleva a los libros.
    /// </summary>
    public class CLS_FieldsImport_BAL
    {
        public const string BookName = "FieldsImport";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "FieldsImport", "Campos a importar", "TEXTO:LIBRO:100", "TEXTO:CAMPO:100", "LOGICO:IMPORTAR:1");
        }

        /// <summary>Registros predeterminados (libro,campo) de los campos a importar que falten.</summary>
        public int ImportarCSV()
        {
            try
            {
                // Each entry has the form "book,column". Neither part may contain a comma, or the
                // split puts the values in the wrong columns.
                string[] campos = { "gMaestraSAT,UUIDSAT", "gMaestraSAT,RFCEMISORSAT", "gMaestraSAT,RFCRECEPTORSAT", "gMaestraSAT,FECHAFACTURACIONSAT", "gMaestraSAT,TOTALSAT",
                                    "gComprobanteSATENC,RECEPTORUSOCFDISAT", "gComprobanteSATENC,CLAVEPRODSERVSAT", "gRecibosSAT,FECHAPAGOSAT" };
                int added = 0;
                foreach (string linea in campos)
                {
                    string[] valores = linea.Split(',');
                    // Index 1 goes to CAMPO and index 0 to LIBRO. For example,
                    // "gRecibosSAT,FECHAPAGOSAT" stores CAMPO FECHAPAGOSAT, LIBRO gRecibosSAT and
                    // IMPORTAR true.
                    added += CLS_Libros.InsertaRegistros(BookName, new[] { "CAMPO", "LIBRO", "IMPORTAR" }, new object[] { valores[1], valores[0], true });
                }
                // The sum of the eight InsertaRegistros results, whatever count each one reports.
                return added;
            }
            catch (Exception ex)
            {
                // A failure stops the loop, and this method does not undo entries inserted before
                // it.
                throw new Exception(String.Format("ImportarCSV: {0}", ex.Message));
            }
        }
    }
}
