/*
 * Declares the book that holds the food-voucher complement: an id column, operation type, employer
 * registration and total, each given as a TYPE:NAME:LENGTH string to CLS_Libros.Libro.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// Libro ValesDeDespensaSAT: complemento de vales de despensa.
    /// </summary>
    public class CLS_ValesDeDespensa_BAL
    {
        public const string BookName = "ValesDeDespensaSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // The first column, IDGMAESTRASAT, has the same spec as in the other complement books,
            // which tie their rows to a GMAESTRASAT record.
            return CLS_Libros.Libro(AssemblyName, "ValesDeDespensaSAT", "Complemento de vales de despensa", "NUMERO:IDGMAESTRASAT:18", "TEXTO:TIPOOPERACION:20", "TEXTO:REGISTROPATRONAL:20", "NUMERO:TOTAL:18");
        }
    }
}
