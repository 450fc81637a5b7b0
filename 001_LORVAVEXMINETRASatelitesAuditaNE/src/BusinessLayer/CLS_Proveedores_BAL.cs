/*
 * Builds the supplier-facing objects: a report of GMAESTRASAT totals for origin PROVEEDORES,
 * subsets over the eSupplier and eProductSupplier books, and buttons. Buttons on the subset list
 * and the integrator header open AuditaNET_VistaProveedores, and the detail-section report button
 * opens AuditaNET_FacturasDetallado. The two SUBSET buttons open Subset_ProductosProveedor.
 * Buttons name their target by key string, so the keys in getOrCreateDefaultView and
 * getOrCreateProductSupplierSubset must match the ones the buttons use. Each method rethrows
 * failures prefixed with its own name.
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
    /// Proveedores (eSupplier) con sus comprobantes del SAT: vista, subconjuntos y botones del integrador.
    /// </summary>
    public class CLS_Proveedores_BAL
    {


        /// <summary>Vista (reporte) de proveedores con sus totales.</summary>
        public int getOrCreateDefaultView()
        {
            try
            {
                // Grouping only by RFCEMISORSAT and taking MAX of the name gives one row per RFC,
                // even when the stored business name varies between documents. For example, two
                // invoices of 100 and 250 from one RFC give COMPROBANTES 2 and TOTAL 350.
                return CLS_Libros.Reporte("AuditaNET_VistaProveedores", "Proveedores de los comprobantes del SAT",
                    "SELECT RFCEMISORSAT RFC, MAX(RAZONSOCIALEMISORSAT) RAZONSOCIAL, COUNT(*) COMPROBANTES, SUM(TOTALSAT) TOTAL FROM GMAESTRASAT WHERE NUM_DOC > 0 AND ORIGENSAT = 'PROVEEDORES' GROUP BY RFCEMISORSAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("getOrCreateDefaultView: {0}", ex.Message));
            }
        }

        public CLS_SubsetInfo createDefaultSubset()
        {
            try
            {
                // Unlike the payroll subset, no report ID is involved: SubsetLibro receives the
                // subset key, its caption and the eSupplier book name.
                return CLS_Libros.SubsetLibro("Subset_ProveedoresSAT", "Proveedores", "eSupplier");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("createDefaultSubset: {0}", ex.Message));
            }
        }

        public int addButontoSubset(int subsetId)
        {
            try
            {
                // The last argument is the report key from getOrCreateDefaultView; changing either
                // string alone breaks the link.
                return CLS_Libros.Boton(subsetId, CLS_ButtonInfo.eProgramName.eSubSet, CLS_ButtonInfo.eSectionProgramName.eSectionList, "Comprobantes SAT", "Comprobantes del SAT del proveedore", CLS_ButtonInfo.eType.REPORT, "AuditaNET_VistaProveedores");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("addButontoSubset: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Same report as the subset button, but placed in the integrator's header section.
        /// </summary>
        public int addButon2Integrador(int integradorId)
        {
            try
            {
                return CLS_Libros.Boton(integradorId, CLS_ButtonInfo.eProgramName.eIntegrador, CLS_ButtonInfo.eSectionProgramName.eSectionHeader, "Comprobantes SAT", "Comprobantes del SAT del registro", CLS_ButtonInfo.eType.REPORT, "AuditaNET_VistaProveedores");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("addButon2Integrador: {0}", ex.Message));
            }
        }

        /// <summary>
        /// The detail section gets a different report, AuditaNET_FacturasDetallado, which none of
        /// the methods shown here register.
        /// </summary>
        public int addButon2IntegradorDetalle(int integradorId)
        {
            try
            {
                return CLS_Libros.Boton(integradorId, CLS_ButtonInfo.eProgramName.eIntegrador, CLS_ButtonInfo.eSectionProgramName.eSectionDetail, "Detalle SAT", "Conceptos de los comprobantes del SAT", CLS_ButtonInfo.eType.REPORT, "AuditaNET_FacturasDetallado");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("addButon2IntegradorDetalle: {0}", ex.Message));
            }
        }

        /// <summary>
        /// With type SUBSET, the last argument is a subset key rather than a report key, and it
        /// must match the key in getOrCreateProductSupplierSubset.
        /// </summary>
        public int addProductsSupplierButon2Integrador(int integradorId)
        {
            try
            {
                return CLS_Libros.Boton(integradorId, CLS_ButtonInfo.eProgramName.eIntegrador, CLS_ButtonInfo.eSectionProgramName.eSectionHeader, "Productos", "Productos del registro", CLS_ButtonInfo.eType.SUBSET, "Subset_ProductosProveedor");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("addProductsSupplierButon2Integrador: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Identical to the header version except for the detail section, so both sections show a
        /// "Productos" button that opens the same subset.
        /// </summary>
        public int addProductsSupplierButon2IntegradorDetalle(int integradorId)
        {
            try
            {
                return CLS_Libros.Boton(integradorId, CLS_ButtonInfo.eProgramName.eIntegrador, CLS_ButtonInfo.eSectionProgramName.eSectionDetail, "Productos", "Productos del registro", CLS_ButtonInfo.eType.SUBSET, "Subset_ProductosProveedor");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("addProductsSupplierButon2IntegradorDetalle: {0}", ex.Message));
            }
        }

        public CLS_SubsetInfo getOrCreateProductSupplierSubset()
        {
            try
            {
                // The key Subset_ProductosProveedor is the one both product buttons name; the book
                // is eProductSupplier.
                return CLS_Libros.SubsetLibro("Subset_ProductosProveedor", "Productos por proveedore", "eProductSupplier");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("getOrCreateProductSupplierSubset: {0}", ex.Message));
            }
        }
    }
}
