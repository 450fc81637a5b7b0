/*
 * Sets up the client-side views of downloaded SAT vouchers. These are a report that groups
 * GMAESTRASAT rows by receiver RFC, subsets over the eClient and eProduct books, and buttons that
 * open a report or subset. The buttons sit in a subset list or in an integrador header or detail
 * section. Buttons refer to their target only by name, so each name passed to CLS_Libros.Boton
 * must match the report or subset it is meant to open.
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
    /// Clientes (eClient) con sus comprobantes del SAT: vista, subconjuntos y botones del integrador.
    /// </summary>
    public class CLS_Clientes_BAL
    {


        /// <summary>Vista (reporte) de clientes con sus totales.</summary>
        public int getOrCreateDefaultView()
        {
            try
            {
                // Only rows with NUM_DOC > 0 and ORIGENSAT = 'CLIENTES' are counted. Rows are
                // grouped by RFCRECEPTORSAT, and MAX picks a single name when one RFC appears
                // under several names. For example, three vouchers of 100, 50 and 25 for one RFC
                // give COMPROBANTES 3 and TOTAL 175.
                return CLS_Libros.Reporte("AuditaNET_VistaClientes", "Clientes de los comprobantes del SAT",
                    "SELECT RFCRECEPTORSAT RFC, MAX(RAZONSOCIALRECEPTORSAT) RAZONSOCIAL, COUNT(*) COMPROBANTES, SUM(TOTALSAT) TOTAL FROM GMAESTRASAT WHERE NUM_DOC > 0 AND ORIGENSAT = 'CLIENTES' GROUP BY RFCRECEPTORSAT");
            }
            catch (Exception ex)
            {
                // Every method in this class rethrows with its own name in front of the message,
                // so the setup step that failed shows in the text.
                throw new Exception(String.Format("getOrCreateDefaultView: {0}", ex.Message));
            }
        }

        public CLS_SubsetInfo createDefaultSubset()
        {
            try
            {
                // Creates or returns the Subset_ClientesSAT subset over the eClient book.
                return CLS_Libros.SubsetLibro("Subset_ClientesSAT", "Clientes", "eClient");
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
                // Adds a REPORT button to the list section of the given subset. The last argument
                // names the report that getOrCreateDefaultView creates.
                return CLS_Libros.Boton(subsetId, CLS_ButtonInfo.eProgramName.eSubSet, CLS_ButtonInfo.eSectionProgramName.eSectionList, "Comprobantes SAT", "Comprobantes del SAT del cliente", CLS_ButtonInfo.eType.REPORT, "AuditaNET_VistaClientes");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("addButontoSubset: {0}", ex.Message));
            }
        }

        public int addButon2Integrador(int integradorId)
        {
            try
            {
                // Opens the same report, but the button is placed in the header section of an
                // integrador.
                return CLS_Libros.Boton(integradorId, CLS_ButtonInfo.eProgramName.eIntegrador, CLS_ButtonInfo.eSectionProgramName.eSectionHeader, "Comprobantes SAT", "Comprobantes del SAT del registro", CLS_ButtonInfo.eType.REPORT, "AuditaNET_VistaClientes");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("addButon2Integrador: {0}", ex.Message));
            }
        }

        public int addButon2IntegradorDetalle(int integradorId)
        {
            try
            {
                // This detail-section button opens AuditaNET_FacturasDetallado, a report that this
                // class does not create.
                return CLS_Libros.Boton(integradorId, CLS_ButtonInfo.eProgramName.eIntegrador, CLS_ButtonInfo.eSectionProgramName.eSectionDetail, "Detalle SAT", "Conceptos de los comprobantes del SAT", CLS_ButtonInfo.eType.REPORT, "AuditaNET_FacturasDetallado");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("addButon2IntegradorDetalle: {0}", ex.Message));
            }
        }

        public int addProductsClientButon2Integrador(int integradorId)
        {
            try
            {
                // This SUBSET-type button opens Subset_ProductosCliente, so the name must match
                // the one used in getOrCreateProductClientSubset.
                return CLS_Libros.Boton(integradorId, CLS_ButtonInfo.eProgramName.eIntegrador, CLS_ButtonInfo.eSectionProgramName.eSectionHeader, "Productos", "Productos del registro", CLS_ButtonInfo.eType.SUBSET, "Subset_ProductosCliente");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("addProductsClientButon2Integrador: {0}", ex.Message));
            }
        }

        public int addProductsClientButon2IntegradorDetalle(int integradorId)
        {
            try
            {
                // Identical to addProductsClientButon2Integrador except that it targets the detail
                // section, so one integrador can carry the button in both places.
                return CLS_Libros.Boton(integradorId, CLS_ButtonInfo.eProgramName.eIntegrador, CLS_ButtonInfo.eSectionProgramName.eSectionDetail, "Productos", "Productos del registro", CLS_ButtonInfo.eType.SUBSET, "Subset_ProductosCliente");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("addProductsClientButon2IntegradorDetalle: {0}", ex.Message));
            }
        }

        public CLS_SubsetInfo getOrCreateProductClientSubset()
        {
            try
            {
                // Creates or returns the subset over the eProduct book. Its name is the target of
                // both Productos buttons.
                return CLS_Libros.SubsetLibro("Subset_ProductosCliente", "Productos por cliente", "eProduct");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("getOrCreateProductClientSubset: {0}", ex.Message));
            }
        }
    }
}
