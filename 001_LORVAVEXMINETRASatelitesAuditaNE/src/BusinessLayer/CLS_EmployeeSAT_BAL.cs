/*
 * Builds the payroll-by-worker pieces: a grouped receipts report wrapped in a query subset, a
 * worker integrator configuration, and buttons that open the AuditaNET_NominasImportadasSAT
 * report. The subset ID returned through GetOrCreateDefaultSubsetNominaXTrabajador is what the two
 * subset button methods expect as their argument. The header button expects an integrator ID
 * instead. Each method hands its pieces to CLS_Libros or CLS_IntegradorConfigBAL and rethrows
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
    /// Trabajadores con nómina descargada del SAT: subconjunto de nómina por trabajador, integrador de trabajadores y sus botones.
    /// </summary>
    public class CLS_EmployeeSAT_BAL
    {


        /// <summary>
        /// Registers the report first and passes the returned report ID to CLS_Libros.Subset, so
        /// the subset is bound to that report; the QUERY source type and the true flag go through
        /// unchanged.
        /// </summary>
        public CLS_SubsetInfo GetOrCreateDefaultSubsetNominaXTrabajador()
        {
            try
            {
                // The inner join keeps only receipts whose IDGMAESTRASAT matches a live
                // GMAESTRASAT NUM_DOC. Grouping by receiver RFC and name gives one row per worker.
                // For example, receipts with perceptions of 1000 and 1200 show RECIBOS 2 and
                // PERCEPCIONES 2200.
                int reportId = CLS_Libros.Reporte("AuditaNET_NominaXTrabajador", "Recibos de nómina por trabajador",
                    "SELECT GM.RFCRECEPTORSAT, GM.RAZONSOCIALRECEPTORSAT, COUNT(*) RECIBOS, SUM(R.TOTALPERCEPCIONESSAT) PERCEPCIONES, SUM(R.TOTALDEDUCCIONESSAT) DEDUCCIONES FROM GMAESTRASAT GM INNER JOIN GRECIBOSSAT R ON R.IDGMAESTRASAT = GM.NUM_DOC AND R.NUM_DOC > 0 WHERE GM.NUM_DOC > 0 GROUP BY GM.RFCRECEPTORSAT, GM.RAZONSOCIALRECEPTORSAT");
                return CLS_Libros.Subset("Subset_NominaXTrabajador", "Nómina por trabajador", reportId, CLS_SubsetInfo.eSubSetSourceType.QUERY, true);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDefaultSubsetNominaXTrabajador: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Adds a "Ver Recibos" button to the list section of the given subset and returns the int
        /// that CLS_Libros.Boton yields.
        /// </summary>
        public int addButontoSubset(int subsetId)
        {
            try
            {
                return CLS_Libros.Boton(subsetId, CLS_ButtonInfo.eProgramName.eSubSet, CLS_ButtonInfo.eSectionProgramName.eSectionList, "Ver Recibos", "Muestra los recibos del trabajador", CLS_ButtonInfo.eType.REPORT, "AuditaNET_NominasImportadasSAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("addButontoSubset: {0}", ex.Message));
            }
        }

        /// <summary>Integrador "eIntegradorEmployee" sobre el libro de trabajadores.</summary>
        public CLS_IntegradorConfigInfo GetOrCreateDefaultIntegrador()
        {
            try
            {
                // Passes key eIntegradorEmployee, caption and book eEmployee to
                // CLS_IntegradorConfigBAL.GetOrCreate and returns its result unchanged.
                return new CLS_IntegradorConfigBAL().GetOrCreate("eIntegradorEmployee", "Trabajadores", "eEmployee");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDefaultIntegrador: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Uses the same report and list section as addButontoSubset; only the caption and
        /// description differ.
        /// </summary>
        public int AddButtonNominaToSubset(int subsetId)
        {
            try
            {
                return CLS_Libros.Boton(subsetId, CLS_ButtonInfo.eProgramName.eSubSet, CLS_ButtonInfo.eSectionProgramName.eSectionList, "Nómina del Trabajador", "Nómina descargada del SAT del trabajador", CLS_ButtonInfo.eType.REPORT, "AuditaNET_NominasImportadasSAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("AddButtonNominaToSubset: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Puts the button in an integrator's header section, so integradorId must identify an
        /// integrator rather than a subset.
        /// </summary>
        public int AddButtonEmployeeToIntegrador(int integradorId)
        {
            try
            {
                return CLS_Libros.Boton(integradorId, CLS_ButtonInfo.eProgramName.eIntegrador, CLS_ButtonInfo.eSectionProgramName.eSectionHeader, "Nómina SAT", "Nómina descargada del SAT del trabajador", CLS_ButtonInfo.eType.REPORT, "AuditaNET_NominasImportadasSAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("AddButtonEmployeeToIntegrador: {0}", ex.Message));
            }
        }
    }
}
