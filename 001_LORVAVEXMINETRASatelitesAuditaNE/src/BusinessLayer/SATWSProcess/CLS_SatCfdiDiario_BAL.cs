/*
 * Describes the SatCfdiDiario book used for the daily reconciliation, where each row pairs a date
 * and a direction with the count of vouchers the SAT reports (CFDISAT) and the count downloaded
 * (CFDIDESCARGADOS); GetBookStructure returns what CLS_Libros.Libro builds from these descriptors.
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
    /// Libro SatCfdiDiario: comprobantes por día según el SAT, para el cuadre diario.
    /// </summary>
    public class CLS_SatCfdiDiario_BAL
    {
        public const string BookName = "SatCfdiDiario";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            return CLS_Libros.Libro(AssemblyName, "SatCfdiDiario", "Cuadre diario de comprobantes", "FECHA:FECHA:10", "TEXTO:DIRECCION:20", "NUMERO:CFDISAT:10", "NUMERO:CFDIDESCARGADOS:10");
        }
    }
}
