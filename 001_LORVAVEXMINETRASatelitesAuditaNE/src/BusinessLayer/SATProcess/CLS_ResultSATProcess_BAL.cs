/*
 * Declares the ResultSATProcess book, with one record per import run: folder, file count, imported
 * count, error count and date. It also registers a default subset over the book through
 * CLS_Libros.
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
    /// Libro ResultSATProcess: resultado de cada importación de XML del SAT.
    /// </summary>
    public class CLS_ResultSATProcess_BAL
    {
        public const string BookName = "ResultSATProcess";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // ARCHIVOS, IMPORTADOS and ERRORES are numeric and sized 10. The name literal must
            // equal BookName.
            return CLS_Libros.Libro(AssemblyName, "ResultSATProcess", "Resultado de la importación de XML", "TEXTO:CARPETA:500", "NUMERO:ARCHIVOS:10", "NUMERO:IMPORTADOS:10", "NUMERO:ERRORES:10", "FECHA:FECHA:10");
        }

        public CLS_SubsetInfo GetOrCreateDefaultSubset()
        {
            try
            {
                // The subset refers to the book through BookName, so renaming the book means
                // changing that constant.
                return CLS_Libros.SubsetLibro("Subset_ResultSATProcess", "Resultados de importación", BookName);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDefaultSubset: {0}", ex.Message));
            }
        }
    }
}
