/*
 * Creates the module's default dashboards and dashboard groups. Every public method goes through
 * one of two helpers. Dashboard returns the id of an existing dashboard found by name, or saves a
 * new one whose XML names a single data source. Grupo inserts group-to-dashboard pairs into
 * dbDASHBOARDGROUPS unless they are already there. Both helpers check before writing, so each
 * method can be run again. The group insert does not check that a dashboard exists, so the callers
 * decide in which order the group and its dashboards are created.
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
    /// Tableros (dashboards) predeterminados del módulo sobre sus reportes, y sus grupos.
    /// </summary>
    public class CLS_DashboardDefaultBAL
    {
        /// <summary>
        /// Get-or-create by name: any id above 0 from GetId is taken as an existing dashboard and
        /// returned without touching its XML. Changing the report or description passed here
        /// therefore has no effect on dashboards that are already saved.
        /// </summary>
        private static int Dashboard(string name, string reportName, string description)
        {
            CLS_DashboardBAL bal = new CLS_DashboardBAL();
            int id = bal.GetId(name);
            if (id > 0) return id;
            // The data member is the report name prefixed with usp_RPT_, so report X gives
            // DataMember usp_RPT_X. Name, description and report are inserted into the XML without
            // escaping, so they must not contain a double quote, < or &.
            string xml = $"<Dashboard Name=\"{name}\" Description=\"{description}\"><DataSources><ObjectDataSource Name=\"{reportName}\" DataMember=\"usp_RPT_{reportName}\" /></DataSources></Dashboard>";
            // Returns the id that Save gives the new dashboard.
            return bal.Save(new CLS_DashboardInfo { Name = name, XMLContent = xml });
        }

        /// <summary>Grupo de tableros (dbDASHBOARDGROUPS) con los tableros indicados.</summary>
        private static void Grupo(string group, params string[] dashboards)
        {
            // One parameterized statement runs for each dashboard name. The IF NOT EXISTS guard
            // turns a repeated group and dashboard pair into a no-op, so calling the same group
            // twice still leaves one row per dashboard.
            foreach (string dashboard in dashboards)
                LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable("IF NOT EXISTS (SELECT 1 FROM dbDASHBOARDGROUPS WHERE GRUPO = @G AND DASHBOARD = @D) INSERT INTO dbDASHBOARDGROUPS (GRUPO, DASHBOARD) VALUES (@G, @D)",
                    new System.Collections.Hashtable { { "@G", group }, { "@D", dashboard } }, CLS_Libros.ConnectionString, 300);
        }

        public int GetOrCreateDashCFDIParcialidades(string origen)
        {
            try
            {
                // Any origen other than exactly "Clientes" selects the Egreso dashboard. The
                // comparison is case-sensitive, so "CLIENTES" also yields Egreso, whereas
                // GetOrCreateDashboardComprasVentas expects "CLIENTES" in capitals.
                return Dashboard(origen == "Clientes" ? "Dashboard_AN_CFDI_Parcialidades_Ingreso" : "Dashboard_AN_CFDI_Parcialidades_Egreso", CLS_Reports_BAL.ReportDashboardCFDIParcialidades, "Resumen de parcialidades - " + origen);
            }
            catch (Exception ex)
            {
                // Every public method rethrows with its own name in front of the original message.
                throw new Exception(String.Format("GetOrCreateDashCFDIParcialidades: {0}", ex.Message));
            }
        }

        /// <summary>Modo "1" general, "2" incidencias con el régimen fiscal.</summary>
        public int GetOrCreateDashUsoCFDI(string modo)
        {
            try
            {
                // Any value other than "1", including null, falls through to the incidences
                // dashboard and its régimen fiscal description.
                return Dashboard(modo == "1" ? "Dashboard_AN_Uso_CFDI_General" : "Dashboard_AN_Uso_CFDI_Incidencias", CLS_Reports_BAL.ReportDashboardUsoCFDI, modo == "1" ? "Uso CFDI" : "Uso CFDI y régimen fiscal");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDashUsoCFDI: {0}", ex.Message));
            }
        }

        public int GetOrCreateIngresosxClaveProductoServicio()
        {
            try
            {
                // Uses a fixed name, so repeated calls return the same id.
                return Dashboard("Dashboard_AN_ClaveProductoServicio", CLS_Reports_BAL.ReportDashboardClaveProdServ, "Claves de producto/servicio SAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateIngresosxClaveProductoServicio: {0}", ex.Message));
            }
        }

        public void CreateGroupDashboardsVisorSAT()
        {
            try
            {
                // The dashboard names must match the ones created in
                // CreateGroupProcessesDashboardsVisorSAT. The group rows are written whether or
                // not those dashboards exist yet.
                Grupo("Visor SAT", "Dashboard_Visor_Ingreso_SAT_AuditaNet", "Dashboard_Visor_General_SAT_Versus_Totalizado");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateGroupDashboardsVisorSAT: {0}", ex.Message));
            }
        }

        public void CreateGroupProcessesDashboardsVisorSAT()
        {
            try
            {
                // Both dashboards use the same report, ReportDashboardMetaSAT, and differ only in
                // name and description. The ids returned by Dashboard are not used.
                Dashboard("Dashboard_Visor_Ingreso_SAT_AuditaNet", CLS_Reports_BAL.ReportDashboardMetaSAT, "Dashboard similar al Portal del SAT");
                Dashboard("Dashboard_Visor_General_SAT_Versus_Totalizado", CLS_Reports_BAL.ReportDashboardMetaSAT, "Dashboard comparativo AuditaNet vs Portal del SAT");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateGroupProcessesDashboardsVisorSAT: {0}", ex.Message));
            }
        }

        public int GetOrCreateDashboardPagosERPvsAuditaNET()
        {
            try
            {
                // The name starts with eDash_, unlike the Dashboard_ prefix of the others, so
                // lookups elsewhere must use this exact text.
                return Dashboard("eDash_PagosERPvsAuditaNET", CLS_Reports_BAL.ReportDashboardERPvsAuditaNET, "Pagos ERP contra AuditaNET");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDashboardPagosERPvsAuditaNET: {0}", ex.Message));
            }
        }

        public void CreateGroupDashboardsVisoresSAT()
        {
            try
            {
                // Lists the two dashboards that CreateGroupProcessesDashboardsVisoresSAT creates,
                // under the group name "Visores SAT". This is a different group from "Visor SAT".
                Grupo("Visores SAT", "Dashboard_Visores_SAT_Monitor_Global", "Dashboard_Visores_SAT_Versus_Ingreso_Egreso");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateGroupDashboardsVisoresSAT: {0}", ex.Message));
            }
        }

        public void CreateGroupProcessesDashboardsVisoresSAT()
        {
            try
            {
                // These report names are literals rather than CLS_Reports_BAL constants, so the
                // data members become usp_RPT_VISORES_SAT_MONITOR and usp_RPT_VISORES_SAT_VERSUS.
                Dashboard("Dashboard_Visores_SAT_Monitor_Global", "VISORES_SAT_MONITOR", "Monitor de visores del SAT");
                Dashboard("Dashboard_Visores_SAT_Versus_Ingreso_Egreso", "VISORES_SAT_VERSUS", "Ingreso y egreso del régimen simplificado");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CreateGroupProcessesDashboardsVisoresSAT: {0}", ex.Message));
            }
        }

        public int GetOrCreateDashboardComprasVentas(string origen)
        {
            try
            {
                // Only "CLIENTES" in capitals gives the sales dashboard. For example, "Clientes"
                // produces Dashboard_ClaveProdServ_Compras_General with the description "Compras
                // ClaveProdServ".
                return Dashboard(origen == "CLIENTES" ? "Dashboard_ClaveProdServ_Ventas_General" : "Dashboard_ClaveProdServ_Compras_General", CLS_Reports_BAL.ReportDashboardVentasCompras, (origen == "CLIENTES" ? "Ventas" : "Compras") + " ClaveProdServ");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDashboardComprasVentas: {0}", ex.Message));
            }
        }

        public int GetOrCreateDashboardComprasVentas8020(string origen)
        {
            try
            {
                // Follows the same origen rule as GetOrCreateDashboardComprasVentas, but with its
                // own report constant and names ending in _80_20.
                return Dashboard(origen == "CLIENTES" ? "Dashboard_ClaveProdServ_Ventas_80_20" : "Dashboard_ClaveProdServ_Compras_80_20", CLS_Reports_BAL.ReportDashboardVentasComprasRFC8020, (origen == "CLIENTES" ? "Ventas" : "Compras") + " 80/20");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDashboardComprasVentas8020: {0}", ex.Message));
            }
        }

        public int GetOrCreateDashboardIVASummaryPerMonth()
        {
            try
            {
                // The four IVA dashboards differ only in name, report constant and description.
                // The plain and grouped versions are created independently of each other.
                return Dashboard("Dashboard_IVASummaryPerMonth", CLS_Reports_BAL.ReportNameIVASummaryPerMonth, "IVA por mes");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDashboardIVASummaryPerMonth: {0}", ex.Message));
            }
        }

        public int GetOrCreateDashboardIVASummaryPerMonthGroup()
        {
            try
            {
                // This is the grouped version of the monthly IVA dashboard, with a separate report
                // constant.
                return Dashboard("Dashboard_IVASummaryPerMonthGrouped", CLS_Reports_BAL.ReportNameIVASummaryPerMonthGrouped, "IVA por mes agrupado");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDashboardIVASummaryPerMonthGroup: {0}", ex.Message));
            }
        }

        public int GetOrCreateDashboardIVADetailPerTaxes()
        {
            try
            {
                // Built over the report that splits IVA by rate.
                return Dashboard("Dashboard_IVADetailPerTaxes", CLS_Reports_BAL.ReportNameIVADetailPerTaxes, "IVA por tasa");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDashboardIVADetailPerTaxes: {0}", ex.Message));
            }
        }

        public int GetOrCreateDashboardIVADetailPerTaxesGroup()
        {
            try
            {
                // This is the grouped version of the per-rate dashboard; its name ends in Grouped
                // rather than Group.
                return Dashboard("Dashboard_IVADetailPerTaxesGrouped", CLS_Reports_BAL.ReportNameIVADetailPerTaxesGrouped, "IVA por tasa agrupado");
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetOrCreateDashboardIVADetailPerTaxesGroup: {0}", ex.Message));
            }
        }
    }
}
