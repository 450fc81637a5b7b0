/*
 * Describes the DescargaSAT book, which records the downloaded packages of each request;
 * GetBookStructure passes CLS_Libros.Libro the assembly name, book name, caption and seven column
 * descriptors, each written as type, column name and a number separated by colons.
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
    /// Libro DescargaSAT: paquetes descargados de las solicitudes.
    /// </summary>
    public class CLS_Descarga_BAL
    {
        public const string BookName = "DescargaSAT";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // The literal book name here must stay equal to BookName.
            return CLS_Libros.Libro(AssemblyName, "DescargaSAT", "Paquetes descargados", "TEXTO:RFCSOLICITANTE:13", "TEXTO:IDSOLICITUD:40", "TEXTO:IDPAQUETE:60", "TEXTO:CODESTATUS:10", "TEXTO:MENSAJE:500", "TEXTO:NOMBREZIP:100", "TEXTO:RUTAZIP:500");
        }
    }
}
