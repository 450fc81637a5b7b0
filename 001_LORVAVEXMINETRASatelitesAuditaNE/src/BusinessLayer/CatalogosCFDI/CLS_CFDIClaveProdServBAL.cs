/*
 * Catalog of SAT product or service keys: declares the book, seeds a handful of keys, and indexes
 * the key column for lookups.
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
    /// Libro CatClaveProdServ: catálogo de claves de producto o servicio del SAT.
    /// </summary>
    public class CLS_CFDIClaveProdServBAL
    {
        public const string BookName = "CatClaveProdServ";

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // CLAVE allows 10 characters, which holds the eight-digit keys seeded below.
            return CLS_Libros.Libro(AssemblyName, "CatClaveProdServ", "Catálogo de claves de producto o servicio", "TEXTO:CLAVE:10", "TEXTO:DESCRIPCION:500");
        }

        /// <summary>Claves del catálogo que faltan.</summary>
        public int InsertDefaultRecords()
        {
            try
            {
                // Each row gives the key, then its description, in the order of the names array.
                // "15101505" is also one of the keys seeded in ClavesDiesel, so the diesel key is
                // described in both books.
                return CLS_Libros.InsertaRegistros(BookName, new[] { "CLAVE", "DESCRIPCION" }, new object[] { "01010101", "No existe en el catálogo" },
                    new object[] { "84111506", "Servicios de facturación" }, new object[] { "80101500", "Servicios de consultoría de negocios y administración corporativa" },
                    new object[] { "15101506", "Gasolina" }, new object[] { "15101505", "Combustible diesel" });
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("InsertDefaultRecords: {0}", ex.Message));
            }
        }

        public void CreateClaveProductoServicioIndex()
        {
            try
            {
                // Single-column index on CLAVE, the column that lookups by key filter on.
                CLS_Libros.CreaIndice(BookName, "IX_CATCLAVEPRODSERV_CLAVE", "CLAVE");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateClaveProductoServicioIndex: {0}", ex.Message));
            }
        }
    }
}
