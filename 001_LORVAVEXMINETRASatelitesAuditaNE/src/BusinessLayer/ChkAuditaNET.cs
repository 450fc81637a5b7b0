/*
 * Installs and upgrades everything the AuditaNET satellite needs inside the host platform: book
 * structures, seed data, helps, environment variables, reports, subsets, integrators, stored
 * procedures, SQL functions, dashboards, indexes, menus, ribbon buttons, registry entries and
 * permissions. GetDefaultBookStruct hands the base class the list of book structures.
 * ExecuteAssemblyBookStructure opens shared connections with transactions, lets the base build the
 * tables, then runs a long ordered chain of private steps. It commits at the end, or rolls back
 * when a step throws. Order matters because later steps, mainly the menu, look up by name the
 * reports, dashboards, subsets and integrators that earlier steps create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Articulo69;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Articulo69.Digitalizador;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CalculoDiesel;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.ComercioExterior;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.Divisas;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.ImpLocal;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Declaracion;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Management;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Restricciones;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Funciones;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ContabilidadElectronica;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CatalogoSAT;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Complementos;
using System.Data;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;
using System.Windows.Forms;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CatalogosCFDI;

using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Diot;
using DevExpress.XtraSplashScreen;
using static LORVAVEX.PROCNASA.GLOBAL;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>
    /// Overrides the hooks of CLS_AssemblyStructure for this satellite: display name, description,
    /// icon, URL, book list and structure execution. An instance holds no state besides the
    /// caller-derived DLL name, so every method builds fresh business-layer objects for each call.
    /// Calling the hooks is left to the base class and its callers.
    /// </summary>
    public class ChkAuditaNET : CLS_AssemblyStructure
    {
        #region Variables constantes
        /// <summary>
        /// The new modifier hides a member of the same name in CLS_AssemblyStructure. This value is
        /// the program code tagged onto every book structure, menu entry, ribbon page, permission
        /// check and duplicate-menu fix in the class. Rows already written under this value would
        /// stop matching lookups that filter by program code if it changed. RepairMenu uses its own
        /// literal instead of this constant.
        /// </summary>
        public new const string m_AssemblyName = "AuditaNET";

        private const string m_AssemblyDescription = "";

        /// <summary>
        /// Executable name stored in the EXE-type menu options and in the fixed item that
        /// CreateOrUpdateInitialTaskList guarantees in the initial task list.
        /// </summary>
        private const string m_DefaultAuditaNetExe = "AuditaNET.exe";

        private const string m_DefaultIntegradorCode = "eIntegradorTrabajadores";

        /// <summary>
        /// Fixed DLL name used only by verifyDownloadCenterMenu. Every other DLL menu option uses
        /// m_DefaultWinFormsDLL, whose value depends on the caller.
        /// </summary>
        private const string DefaultWinFormsDll = "SATProcessWinForm.dll";

        /// <summary>
        /// Evaluated once per instance, during construction. GetCallingAssembly returns the
        /// assembly whose code created this object, so the DLL file name written into menu options
        /// follows whichever program instantiates ChkAuditaNET. Example: when code in an assembly
        /// named SATProcessWinForm creates the instance, the value becomes SATProcessWinForm.dll,
        /// the same as the fixed constant above.
        /// </summary>
        private string m_DefaultWinFormsDLL = Assembly.GetCallingAssembly().GetName().Name + ".dll";
        #endregion

        #region Constructor
        /// <summary>
        /// Does nothing at construction time apart from the field initializers; all work happens in
        /// the overridden methods.
        /// </summary>
        public ChkAuditaNET()
        {
        }
        #endregion

        #region Métodos Publicos
        /// <summary>
        /// Obtiene el nombre del assemblado que estará visible en el menú, los botones, etc.
        /// </summary>
        /// <returns></returns>
        public override string GetAssemblyName()
        {
           // Comes from the resource table, not from m_AssemblyName. FixIEBrowserEmulator builds
           // its registry value name from this same text plus ".exe".
           return Properties.Resources.ProgramName;
        }

        /// <summary>
        /// Obtiene la descripción del Assemblado visible por el usuario.
        /// </summary>
        /// <returns></returns>
        public override string GetAssemblyDescription()
        {
            // Like the name and icon, this is resolved through the generated Resources class with
            // its current culture setting, so the text can differ per UI culture.
            return Properties.Resources.ProgramDescription;
        }

        /// <summary>
        /// Obtiene el Icono visible por el usuario.
        /// </summary>
        /// <returns></returns>
        public override System.Drawing.Image GetAssemblyIcon()
        {
            return Properties.Resources.auditanetICON;
        }

        /// <summary>
        /// Obtiene la URL a la cuál se redirigirá al dar click sobre el Icono del programa.
        /// </summary>
        /// <returns></returns>
        public override string GetAssemblyUrl()
        {
            // A fixed literal, unlike the resource-based name, description and icon, so changing
            // it means changing code rather than a resource.
            return "www.audit-portal.example";
        }

        /// <summary>
        /// Implementación del método GetDefaultBookStruct del Interface ICHK_AssemblyRequirements
        /// </summary>
        /// <returns>Retorna los Libros que requiere el Satélite</returns>
        public override List<CLS_BookStructure> GetDefaultBookStruct()
        {
            // Collects one CLS_BookStructure per book, each tagged with m_AssemblyName, in the
            // order they are appended below. Some BAL objects contribute several structures, and a
            // few calls in this method also alter the database or run checks. Requesting the book
            // list therefore has side effects.
            List<CLS_BookStructure> Libros = new List<CLS_BookStructure>();
            
            // Many books come in pairs. The unqualified class resolves through this file's using
            // directives, and the fully qualified partner lives in Guardata's business layer. For
            // example, CLS_gComproanteSAT_BAL here is followed by Guardata's CLS_gComprobanteBAL,
            // so each pair adds two entries to the list.
            CLS_gComproanteSAT_BAL obj = new CLS_gComproanteSAT_BAL();
            Libros.Add(obj.GetBookStructure(m_AssemblyName));

            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gComprobanteBAL objgComprobanteBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_gComprobanteBAL();
            Libros.Add(objgComprobanteBAL.GetBookStructure(m_AssemblyName));

            // The Bitacora and gMaestra books follow the same two-class pairing. After the base
            // has created the tables, ExecuteAssemblyBookStructure calls the Alter methods on both
            // classes of each pair.
            CLS_Bitacora_BAL objBitacora = new CLS_Bitacora_BAL();
            Libros.Add(objBitacora.GetBookStructure(m_AssemblyName));

            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_BitacoraBAL objBitacoraBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_BitacoraBAL();
            Libros.Add(objBitacoraBAL.GetBookStructure(m_AssemblyName));

            CLS_gMaestraSAT_BAL objgMaestraSAT = new CLS_gMaestraSAT_BAL();
            Libros.Add(objgMaestraSAT.GetBookStructure(m_AssemblyName));

            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gMaestraBAL objgMaestraBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_gMaestraBAL();
            Libros.Add(objgMaestraBAL.GetBookStructure(m_AssemblyName));

            //Company..
            Libros.Add(new CLS_CompaniaBAL().GetCompanyInfoBookStructure(m_AssemblyName));

            // The SAT receipt class is used again later in the install: it supplies default print
            // formats and receipt reports in verifyDefaultReport, stored procedures in
            // verifyDefaultStoredProcedures, and two indexes in CreaIndicesATablas.
            CLS_ReciboSAT_BAL objReciboSAT = new CLS_ReciboSAT_BAL();
            Libros.Add(objReciboSAT.GetBookStructure(m_AssemblyName));

            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_ReciboBAL objReciboBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_ReciboBAL();
            Libros.Add(objReciboBAL.GetBookStructure(m_AssemblyName));

            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gTipoComprobante objTipoComprobante = new Satelites.Guardata.Core.BusinessLayer.CLS_gTipoComprobante();
            // The voucher-type and origin books, and both grouping books below, receive default
            // rows from fillDefaultDataSource through FillDefaulDataBase, after their tables
            // exist.
            Libros.Add(objTipoComprobante.GetBookStructure(m_AssemblyName));

            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gOrigen objgOrigen = new Satelites.Guardata.Core.BusinessLayer.CLS_gOrigen();
            Libros.Add(objgOrigen.GetBookStructure(m_AssemblyName));

            CLS_GeneralConfig_BAL objBALConfiguration = new CLS_GeneralConfig_BAL();
            // General configuration book. fillDefaultDataSource seeds it, and every install later
            // forces UpdateFieldVisualizarResumen(true) on it.
            Libros.Add(objBALConfiguration.GetBookStructure(m_AssemblyName));

            CLS_AgrupacionesSAT_BAL objAgrupacionesSAT = new CLS_AgrupacionesSAT_BAL();
            Libros.Add(objAgrupacionesSAT.GetBookStructure(m_AssemblyName));
            
            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_AgrupacionesBAL objgAgrupacionesBAL = new LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_AgrupacionesBAL();
            Libros.Add(objgAgrupacionesBAL.GetBookStructure(m_AssemblyName));

            //Agrupaciones de comprobantes SAT
            CLS_GruposComprobantesSAT_BAL objGrupoComprobante = new CLS_GruposComprobantesSAT_BAL();
            Libros.Add(objGrupoComprobante.GetBookStructure(m_AssemblyName));

           LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_GruposComprobantesBAL objGruposComprobantesBAL = new LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_GruposComprobantesBAL();
            Libros.Add(objGruposComprobantesBAL.GetBookStructure(m_AssemblyName));


            //Grupo de Nombres de Conceptos SAT
            CLS_GruposNombresSAT_BAL objGrupoNombre = new CLS_GruposNombresSAT_BAL();
            Libros.Add(objGrupoNombre.GetBookStructure(m_AssemblyName));

            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_GruposNombresBAL objGrupoNombresBAL = new LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_GruposNombresBAL();
            Libros.Add(objGrupoNombresBAL.GetBookStructure(m_AssemblyName));

            LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.DefaultBooks.Client objClient = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.DefaultBooks.Client();
            // The client book comes from the core eBOOK default books. verifyDefaultIntegrador
            // later attaches buttons to its integrator through the Guardata eClient subclass.
            Libros.Add(objClient.GetClientsBookStructure(m_AssemblyName));

            //Book Productos
            LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.DefaultBooks.CLS_ProductBAL objeProduct = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.DefaultBooks.CLS_ProductBAL();
            // The product book. CreaIndicesATablas later adds a NUM_DOC and key index to it
            // through the same core class.
            Libros.Add(objeProduct.GetBookStructure(m_AssemblyName));

            CLS_SupplierBAL objSupplier = new CLS_SupplierBAL();
            Libros.Add(objSupplier.GetBookStructure(m_AssemblyName));

            CLS_ProductSupplier objProductSuupplier = new CLS_ProductSupplier();
            // The product/supplier relation book. Its default subset is created in
            // verifyDefaultSubsets through the eProductSupplier component.
            Libros.Add(objProductSuupplier.GetBookStructure(m_AssemblyName));

            //Empleados
            CLS_EmployeeBAL objEmployee = new CLS_EmployeeBAL();
            // Employees are registered through GetEmployeeBookStructure, a different method name
            // from the GetBookStructure used for most other books.
            Libros.Add(objEmployee.GetEmployeeBookStructure(m_AssemblyName));

            //Book Productos Trabajadores
            CLS_ProductTrabajadorBAL objeProductTrabajador = new CLS_ProductTrabajadorBAL();
            Libros.Add(objeProductTrabajador.GetBookStructure(m_AssemblyName));

            //Book Registro de Comprobantes Descargados
            CLS_RegistroComprobantesDescargados_BAL objRCD_BAL = new CLS_RegistroComprobantesDescargados_BAL();
            Libros.Add(objRCD_BAL.GetBookStructure(m_AssemblyName));

            CLS_ImpuestosTrasladosBAL objTras = new CLS_ImpuestosTrasladosBAL();
            Libros.Add(objTras.GetBookStructure(m_AssemblyName));

            CLS_ImpuestosRetencionesBAL objRete = new CLS_ImpuestosRetencionesBAL();
            Libros.Add(objRete.GetBookStructure(m_AssemblyName));

            /*---------------------------BOOK PARA LA SUCURSAL---------------------*/
            CLS_SucursalBAL objSucursal = new CLS_SucursalBAL();
            // The branch book and the series book below use dedicated method names. The two
            // user-restriction books that follow come from separate classes, one for user/series
            // and one for user/branch.
            Libros.Add(objSucursal.GetSucursalesBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOK PARA LA SERIE---------------------*/
            CLS_SerieBAL objSerie = new CLS_SerieBAL();
            Libros.Add(objSerie.GetSeriesBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*BOOKS PARA EL APARTADO DE RESTRICCION DE SUCURSALES Y SERIES A USUARIOS*/
            CLS_UserSerieBAL objUsrSer = new CLS_UserSerieBAL();
            Libros.Add(objUsrSer.GetBookStructure(m_AssemblyName));

            CLS_UserSucursalBAL objUsrSuc = new CLS_UserSucursalBAL();
            Libros.Add(objUsrSuc.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            //BOOK de la Fiel
            CLS_FielTemporal_BAL objFielTemporal = new CLS_FielTemporal_BAL();
            Libros.Add(objFielTemporal.GetBookStructure(m_AssemblyName));
            

            /*---------------------------BOOKS PARA LOS COMPLEMENTOS DE PAGOS RECEPCION---------------------*/
            CLS_ComplementosPagosSATBAL objComPagosSatBAL = new CLS_ComplementosPagosSATBAL();
            /*---BOOK 1---*/
            Libros.Add(objComPagosSatBAL.GetBookStructure(m_AssemblyName));
            /*---BOOK 2---*/
            Libros.Add(objComPagosSatBAL.GetBookStructure2(m_AssemblyName));
            /*---BOOK 3---*/
            Libros.Add(objComPagosSatBAL.GetBookStructure3(m_AssemblyName));
            /*---BOOK 4---*/
            Libros.Add(objComPagosSatBAL.GetBookStructure4(m_AssemblyName));
            /*---BOOK 5---*/
            Libros.Add(objComPagosSatBAL.GetBookStructure5(m_AssemblyName));
            /*---BOOK 6---*/
            Libros.Add(objComPagosSatBAL.GetBookStructure6(m_AssemblyName));
            /*---BOOK 7---*/
            Libros.Add(objComPagosSatBAL.GetBookStructure7(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------CLASS PARA IMPORTACION DE XML--------------------------*/
            CLS_ResultSATProcess_BAL objResultSATProcess = new CLS_ResultSATProcess_BAL();
            // The SAT process result book. verifyDefaultSubsets later gets or creates its default
            // subset.
            Libros.Add(objResultSATProcess.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_QRCodeBAL objQRCode = new Satelites.Guardata.Core.BusinessLayer.CLS_QRCodeBAL();
            // The QR-code book. The QR column itself is added in a separate step,
            // CLS_QRCodeBAL.AlterTableFieldQRCode, right after the base has created the tables.
            Libros.Add(objQRCode.GetBookStructure(m_AssemblyName));

            /*---------------------------BOOK PARA LOS COMPLEMENTOS DE COMERCIO EXTERIOR---------------------*/
            CLS_ComercioExteriorSAT_BAL objComercioExteriorSAT = new CLS_ComercioExteriorSAT_BAL();
            /*---BOOK 1---*/
            Libros.Add(objComercioExteriorSAT.GetBookStructure(m_AssemblyName));
            /*---BOOK 2---*/
            Libros.Add(objComercioExteriorSAT.GetBookStructure2(m_AssemblyName));
            /*---Book 3---*/
            Libros.Add(objComercioExteriorSAT.GetBookStructure3(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOK PARA LOS COMPLEMENTOS DEL ARTICULO 69-B---------------------*/
            CLS_Articulo69BAL objArticulo69BBAL = new CLS_Articulo69BAL();
            // Two Article 69-B classes are registered: CLS_Articulo69BAL here and
            // CLS_Articulo69B_BAL below. Near the end of ExecuteAssemblyBookStructure, both verify
            // their mail templates and get or create their status templates.
            Libros.Add(objArticulo69BBAL.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/
            
            /*---------------------------BOOK PARA LOS COMPLEMENTOS DEL ARTICULO 69-B NUEVO---------------------*/
            CLS_Articulo69B_BAL objArticulo69B_BAL = new CLS_Articulo69B_BAL();
            // This database update runs before the structure is read. It happens every time the
            // book list is requested, not only when the structure is executed.
            objArticulo69B_BAL.ActualizacionNuevosEstatus();
            Libros.Add(objArticulo69B_BAL.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOK PARA CATALOGO DE ESTATUS DE INVESTIGACION-------------------*/
            CLS_EstatusInvestigacionBAL objEstatus69B_BAL = new CLS_EstatusInvestigacionBAL();
            Libros.Add(objEstatus69B_BAL.GetBookStructure(m_AssemblyName));

            /*---------------------------BOOK PARA GUARDAR HISTORIAL DE VERIFICACION 69B-------------------*/
            CLS_HistorialVerificacionArticulo69BAL objHistorial1_BAL = new CLS_HistorialVerificacionArticulo69BAL();
            Libros.Add(objHistorial1_BAL.GetBookStructure(m_AssemblyName));

            /*---------------------------BOOK PARA GUARDAR HISTORIAL DE ESTATUS INVESTIGACION 69B-------------------*/
            CLS_HistorialEstatusInvestigacionArticulo69BAL objHistorial2_BAL = new CLS_HistorialEstatusInvestigacionArticulo69BAL();
            Libros.Add(objHistorial2_BAL.GetBookStructure(m_AssemblyName));
            /*--------------------------------------------------------------------------*/

            //BOOK de Solicitud SAT
            CLS_Solicitud_BAL objSolicitudSAT = new CLS_Solicitud_BAL();
            // The request, verification and download books are listed one after the other. The
            // verification class also runs AlterFieldsBySQL late in ExecuteAssemblyBookStructure.
            Libros.Add(objSolicitudSAT.GetBookStructure(m_AssemblyName));
            /*------------------------------------------*/

            //BOOK de Verificaion SAT
            CLS_Verificacion_BAL objVerificacionSAT = new CLS_Verificacion_BAL();
            Libros.Add(objVerificacionSAT.GetBookStructure(m_AssemblyName));
            /*------------------------------------------*/

            //BOOK de la Descarga SAT
            CLS_Descarga_BAL objDescargaSAT = new CLS_Descarga_BAL();
            Libros.Add(objDescargaSAT.GetBookStructure(m_AssemblyName));
            /*------------------------------------------*/

            //BOOK CFDI Diario
            CLS_SatCfdiDiario_BAL objSatCfdiDiarioSAT = new CLS_SatCfdiDiario_BAL();
            Libros.Add(objSatCfdiDiarioSAT.GetBookStructure(m_AssemblyName));
            /*------------------------------------------*/

            /*---------------------------BOOKS PARA LAS CONFIGURACIONES DEL ERP---------------------*/
            CLS_ConfigERP_BAL objConfigEPR = new CLS_ConfigERP_BAL();
            // The ERP configuration book, seeded by FillDefaultDatabase in fillDefaultDataSource.
            // The books for ERP payments, suppliers, reconciliation, exclusions and factoring
            // follow.
            Libros.Add(objConfigEPR.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOKS PARA LOS PAGOS DEL ERP---------------------*/
            CLS_PagosERP_BAL objPagosERP = new CLS_PagosERP_BAL();
            Libros.Add(objPagosERP.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOKS PARA LOS PROVEEDORES DEL ERP---------------------*/
            CLS_SupplierERP_BAL objSupplierERP = new CLS_SupplierERP_BAL();
            Libros.Add(objSupplierERP.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*------------------------------BOOKS DIGITALIZADOR ---------------------------------*/
            CLS_Digitalizador_BAL objDigitalizador = new CLS_Digitalizador_BAL();
            Libros.Add(objDigitalizador.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gMaestraObservaciones_BAL gMaestraObservacionesBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_gMaestraObservaciones_BAL();
            Libros.Add(gMaestraObservacionesBAL.GetBookStructure(m_AssemblyName));

             /*---------------------------BOOK PARA ELEGIR LOS CAMPOS A REALIZAR LA IMPORTACION---------------------*/
            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_Conf_Import_SPBAL objGConfigSP = new Satelites.Guardata.Core.BusinessLayer.CLS_Conf_Import_SPBAL();
            Libros.Add(objGConfigSP.GetBookStructure(m_AssemblyName));
            /*------------------------------------------------------------------------------------*/

            /*---------------------------BOOK PARA LA RETENCION DE IMPUESTOS POR PRODUCTO/SERVICIO---------------------*/
            CLS_ImpuestoProductoBAL objImpProducto = new CLS_ImpuestoProductoBAL();
            Libros.Add(objImpProducto.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOK PARA LA CONCILIACION AUTOMATICA DEL ERP---------------------*/
            CLS_PagoConciliado_BAL objCA_BAL = new CLS_PagoConciliado_BAL();
            Libros.Add(objCA_BAL.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOK PARA LAS EXCLUSIONES DEL ERP---------------------*/
            CLS_ExclusionesREP_BAL objExclusiones = new CLS_ExclusionesREP_BAL();
            // The exclusions book. ExecuteAssemblyBookStructure later calls AlterColumns on a
            // fresh instance of this class.
            Libros.Add(objExclusiones.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOK PARA LOS PROVEEDORES FACTORAJE DEL ERP---------------------*/
            CLS_ProveedoresFactorajeERP_BAL objProvFact = new CLS_ProveedoresFactorajeERP_BAL();
            // The factoring-supplier book. Its default subset is created in verifyDefaultSubsets.
            Libros.Add(objProvFact.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOK Balanza de Comprobación---------------------*/
            CLS_BalanzaComprobacion_BAL objBC = new CLS_BalanzaComprobacion_BAL();
            // The trial-balance book and the account-catalog book below each get a report in
            // verifyDefaultReport.
            Libros.Add(objBC.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------------*/

            /*---------------------------BOOK Catálogo de Cuentas---------------------*/
            CLS_CatalogoCuenta_BAL objCC = new CLS_CatalogoCuenta_BAL();
            Libros.Add(objCC.GetBookStructure(m_AssemblyName));
            /*------------------------------------------------------------------------*/

            /*---------------------------BOOK PARA LA CONCILIACION MANUAL DEL ERP---------------------*/
            CLS_ConciliacionManualREP_BAL objCM_BAL = new CLS_ConciliacionManualREP_BAL();
            Libros.Add(objCM_BAL.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOK PARA registro de información respecto de diesel---------------------*/
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CalculoDiesel.CLS_ClavesDiesel_BAL objClavesDiesel = new CLS_ClavesDiesel_BAL();
            // The diesel books follow: keys, annual quota, quota and payment forms. Keys and
            // payment forms are seeded in fillDefaultDataSource, and all four get default subsets
            // in both verifyDefaultSubsets and verifyDefaultIntegrador.
            Libros.Add(objClavesDiesel.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOK PARA Cuota Anual Diesel---------------------*/
            CLS_CuotaAnualDiesel_BAL objCuotaAnualDiesel = new CLS_CuotaAnualDiesel_BAL();
            Libros.Add(objCuotaAnualDiesel.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOK PARA Cuota Diesel---------------------*/
            CLS_CuotaDiesel_BAL objCuotaDiesel = new CLS_CuotaDiesel_BAL();
            Libros.Add(objCuotaDiesel.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*---------------------------BOOK PARA Formas de Pago Diesel---------------------*/
            CLS_FormaDePagoDiesel_BAL objFormaDePago = new CLS_FormaDePagoDiesel_BAL();
            Libros.Add(objFormaDePago.GetBookStructure(m_AssemblyName));
            /*---------------------------------------------------------------------*/

            /*-------------------------BOOK Addenda DemasMedidas Num Orden----------------  */
            CLS_AddendaNumOrden_BAL objAddendaNumOrden = new CLS_AddendaNumOrden_BAL();
            Libros.Add(objAddendaNumOrden.GetBookStructure(m_AssemblyName));

            /*-------------------------BOOK REGISTRO INFORMACIÓN VALES DE DESPENSA----------------  */
            CLS_ValesDeDespensa_BAL objValesDeDespensa = new CLS_ValesDeDespensa_BAL();
            Libros.Add(objValesDeDespensa.GetBookStructure(m_AssemblyName));

            /*-------------------------BOOK PARA DETALLE DE ESTADOS DE CUENTA COMBUSTIBLE----------------  */
            CLS_EstadoDeCuentaCombustibleBAL objEstadosCombustibles = new CLS_EstadoDeCuentaCombustibleBAL();
            // Three fuel statement books follow: statement detail, statement concepts and
            // transferred taxes.
            Libros.Add(objEstadosCombustibles.GetBookStructure(m_AssemblyName));

            /*-------------------------BOOK PARA CONCEPTO ESTADO DE CUENTA DE COMBUSTIBLE----------------  */
            CLS_ConceptoEdoDeCtaCombustibleBAL objConceptosCombustibles = new CLS_ConceptoEdoDeCtaCombustibleBAL();
            Libros.Add(objConceptosCombustibles.GetBookStructure(m_AssemblyName));

            /*-------------------------BOOK PARA IMPUESTOS TRASLADO DE ESTADOS DE CTA COMBUSTIBLE----------------  */
            CLS_ImptoTrasladoEdoDeCtaCombustibleBAL objImpTrasCombustibles = new CLS_ImptoTrasladoEdoDeCtaCombustibleBAL();
            Libros.Add(objImpTrasCombustibles.GetBookStructure(m_AssemblyName));

            /*-------------------------BOOK A CUENTA DE TERCERO----------------  */
            CLS_ACuentaTerceros_BAL objACuentaTerceros = new CLS_ACuentaTerceros_BAL();
            Libros.Add(objACuentaTerceros.GetBookStructure(m_AssemblyName));

            /*------------------------- BOOK PARA CATALOGO SAT QUE CONTIENE LOS CAMPOS DE IMPORTACION   ----------------  */
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.CLS_FieldsImport_BAL objFieldsImport = new Satelites.AuditaNET.Core.BusinessLayer.SATProcess.CLS_FieldsImport_BAL();
            // The import-field catalog. fillDefaultDataSource fills it through ImportarCSV before
            // the rest of the setup runs.
            Libros.Add(objFieldsImport.GetBookStructure(m_AssemblyName));

            /*------------------------- BOOK PARA CATALOGO SAT TIPO DE RELACION ----------------  */
            CLS_TipoRelacionCFDI_BAL objTipoRelacion = new CLS_TipoRelacionCFDI_BAL();
            Libros.Add(objTipoRelacion.GetBookStructure(m_AssemblyName));

            /*------------------------- BOOK PARA CATALOGO SAT UUID POR TIPO DE RELACION ----------------  */
            CLS_UUIDRelacionadoCFDI_BAL objUUIDRelacionado = new CLS_UUIDRelacionadoCFDI_BAL();
            Libros.Add(objUUIDRelacionado.GetBookStructure(m_AssemblyName));
            /*-------------------------BOOK PARA REGISTRAR LOS FALLOS AL INICIAR LA INPORTACION DE XMLS----------------  */
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.CLS_FailsImport_BAL objFailImport = new Satelites.AuditaNET.Core.BusinessLayer.SATProcess.CLS_FailsImport_BAL("");
            // The import-failure class is created with an empty string, as are the
            // blocked-download class and both metadata classes further down. Only GetBookStructure
            // is called on these instances.
            Libros.Add(objFailImport.GetBookStructure(m_AssemblyName));
            /******************************************************************************/

            /*-------------------------BOOK PARA LOS IMPUESTOS LOCALES---------------------*/
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.ImpLocal.CLS_ImpuestosLocalesBAL objImpuestosLocales = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.ImpLocal.CLS_ImpuestosLocalesBAL();
            // Three local-tax books follow from the same ImpLocal namespace: local taxes, local
            // withholdings and local transfers.
            Libros.Add(objImpuestosLocales.GetBookStructure(m_AssemblyName));
            /*-------------------------BOOK PARA LAS RETENCIONES LOCALES---------------------*/

            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.ImpLocal.CLS_RetencionesLocalesBAL objRetenLocalesLocales = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.ImpLocal.CLS_RetencionesLocalesBAL();
            Libros.Add(objRetenLocalesLocales.GetBookStructure(m_AssemblyName));

            /*-------------------------BOOK PARA LOS TRASLADOS LOCALES---------------------*/
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.ImpLocal.CLS_TrasladosLocalesBAL objTrasladosLocales = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Complementos.ImpLocal.CLS_TrasladosLocalesBAL();
            Libros.Add(objTrasladosLocales.GetBookStructure(m_AssemblyName));

            /*------------------------- BOOK PARA LA TABLA QUE CONTIENE LOS DATOS A NO DESCARGAR ----------------  */
            CLS_BloqueoDescargas_BAL objbloqueoDescargaSAT = new CLS_BloqueoDescargas_BAL("");
            Libros.Add(objbloqueoDescargaSAT.GetBookStructure(m_AssemblyName));
            //*******************************************************************************//

            /*------------------------- BOOK PARA CATALOGO SAT CLAVE PRODUCTO/SERVICIO ----------------  */
            CLS_CFDIClaveProdServBAL objClaveProdServ = new CLS_CFDIClaveProdServBAL();
            // The product/service key catalog. fillDefaultDataSource inserts its default records,
            // and CreaIndicesATablas creates its index.
            Libros.Add(objClaveProdServ.GetBookStructure(m_AssemblyName));
            /*------------------------- BOOK PARA CATALOGO SAT USO CFDI ----------------  */
            CLS_CFDIUsoCfdiBAL objUsoCfdi = new CLS_CFDIUsoCfdiBAL();
            // The CFDI use catalog. ExecuteAssemblyBookStructure later loads its contents through
            // ImportFromExcel.
            Libros.Add(objUsoCfdi.GetBookStructure(m_AssemblyName));
            /*--------------------------------------------------   */
            /*------------------------- BOOK PARA LA TABLA QUE CONTIENE LOS COMPROBANTES SOLITICADOS DE LOS VIEWERS DEL SAT ----------------  */
            CLS_VisorPortalSATBAL objViewerPortalSAT = new CLS_VisorPortalSATBAL();
            Libros.Add(objViewerPortalSAT.GetBookStructure(m_AssemblyName));
            //*******************************************************************************//

            CLS_MetadatosSAT_BAL objMetadatosSAT = new CLS_MetadatosSAT_BAL("");
            Libros.Add(objMetadatosSAT.GetBookStructure(m_AssemblyName));

            CLS_PHPMetadatos_BAL objPHPMetamatosSAT = new CLS_PHPMetadatos_BAL("");
            Libros.Add(objPHPMetamatosSAT.GetBookStructure(m_AssemblyName));


            /*------------------------- BOOK PARA LA TABLA QUE CONTIENE LOS COMPROBANTES SINCRONIZADOS CON LAS ESTADISTICAS DEL SAT ----------------  */
            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_VisoresSATBAL objVisaoresSAT = new Satelites.Guardata.Core.BusinessLayer.CLS_VisoresSATBAL();
            Libros.Add(objVisaoresSAT.GetBookStructure(m_AssemblyName));
            //*******************************************************************************//

            /*------------------------- BOOK PARA LA TABLA QUE CONTIENE LOS DETALLES DE COMPROBANTES SINCRONIZADOS CON LAS ESTADISTICAS DEL SAT ----------------  */
            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_VisoresSATDataBAL objVisaoresSAT_Data = new Satelites.Guardata.Core.BusinessLayer.CLS_VisoresSATDataBAL();
            Libros.Add(objVisaoresSAT_Data.GetBookStructure(m_AssemblyName));
            //*******************************************************************************//

            /*------------------------- BOOK PARA LA TABLA Risks API & Control Layer Risks  ----------------  */
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CLS_Risks_BAL objRisks = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CLS_Risks_BAL();
            // Nothing is added to the list here. The risks class only checks its own required
            // books, and its default risk catalog is inserted at the very end of
            // ExecuteAssemblyBookStructure.
            objRisks.VerifyRequiredBooks();
            //*******************************************************************************//

            /* BOOKS NUEVOS DEL SAT */
            CLS_CodigoPostalBAL objCP = new CLS_CodigoPostalBAL();
            // The SAT geography catalogs follow: postal code, state, locality and municipality,
            // each as its own book.
            Libros.Add(objCP.GetBookStructure(m_AssemblyName));

            CLS_EstadoBAL objEstado = new CLS_EstadoBAL();
            Libros.Add(objEstado.GetBookStructure(m_AssemblyName));

            CLS_LocalidadBAL objLocalidad = new CLS_LocalidadBAL();
            Libros.Add(objLocalidad.GetBookStructure(m_AssemblyName));

            CLS_MunicipioBAL objMunicipio = new CLS_MunicipioBAL();
            Libros.Add(objMunicipio.GetBookStructure(m_AssemblyName));
            //-------------------------------------------------------------
            //Book de Equivalencias Impuestos Locales
            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Diot.CLS_EquivalenciasImpLocal_BAL objEquivalenciasImpBAL = new Satelites.Guardata.Core.BusinessLayer.Diot.CLS_EquivalenciasImpLocal_BAL();
            Libros.Add(objEquivalenciasImpBAL.GetBookStructure(m_AssemblyName));

            /*---------------------------BOOK PARA LOS COMPLEMENTOS DE DIVISAS---------------------*/
            CLS_Divisas_BAL objDivisasBAL = new CLS_Divisas_BAL();
            Libros.Add(objDivisasBAL.GetBookStructure(m_AssemblyName));
            // Runs after the Divisas structure has been obtained, so the rename happens every time
            // the book list is built.
            objDivisasBAL.RenameExistTable();

            // Returns the structures in append order. A new book is registered by appending its
            // GetBookStructure result to this list.
            return Libros;
        }
        #endregion

        #region GetDefaultDataStructure
        /// <summary>
        /// Ejecuta la estructura de base de datos asignada al Ensamblado
        /// </summary>
        /// <returns></returns>
        public override int ExecuteAssemblyBookStructure()
        {
            //identifica los datos de la configuración para conectarse a la base de datos.
            PROCNASA.Clases.CLS_CHKConnections objConns = new PROCNASA.Clases.CLS_CHKConnections();
            // Rslt stays 0 unless the property check below passes and the base call sets it.
            int Rslt = 0;
            // Everything from opening the connections to the commit is inside one try. Any step
            // that throws lands in the catch, which rolls back and rethrows.
            try
            {
                //activa el uso de transacciones para todas las operaciones en la base de datos.
                objConns.StartConnectionsAndTransactions();
                // Reflects over the public instance properties of the connections object. When
                // every one is null, the whole install is skipped and the method falls through to
                // return 0 without committing. All returns true on an empty set, so the install is
                // also skipped if the type has no public properties.
                if (!objConns.GetType().GetProperties().All(p => p.GetValue(objConns) == null))
                {
                    //ejecuta una clase auxiliar para manejar las transacciones entre diferentes ensamblados.
                    SqlHelper.CHKConnections = objConns;

                    // este método trae el Splash Screen en específico.
                    SplashScreenManager.ShowForm(new Form(), typeof(WaitForm1), true, true, false);
                    // Later steps check IsSplashFormVisible before changing this text, because
                    // CreaIndicesATablas closes the wait form in its finally block.
                    SplashScreenManager.Default.SetWaitFormDescription("Verificando estructuras...");

                    // The same fixes object is used near the end of the method to fix folder
                    // permissions for this assembly.
                    CLS_Fixes_DAL objFix = new CLS_Fixes_DAL();

                    // Runs before the base structure call, so the configuration table has its
                    // BackupFrecuency column before the rest of the setup runs.
                    RequiredColumns();

                    //Carga la lógica requerida para crear las tablas en la base de datos.
                    Rslt = base.ExecuteAssemblyBookStructure(); 

                    //ejecuta la alter table para agregar el campo del código QR
                    CLS_QRCodeBAL.AlterTableFieldQRCode();

                    //Carga la lógica requerida para agregar información a las tablas.
                    fillDefaultDataSource();

                    //Carga la lógica requerida para crear las ayudas en las tablas correspondientes.
                    Ayudas();

                    //Carga la lógica requerida para verificar las variables de entorno de minetra.
                    VerifyDefaultMinetraEnv();
                    
                    //Carga la lógica requerida para verificar los reportes predeterminados.
                    verifyDefaultReport();

                    //Carga la lógica requerida para verificar los subsets predeterminados.
                    verifyDefaultSubsets();

                    //Carga la lógica requerida para verificar los integradores predeterminados.
                    verifyDefaultIntegrador();

                    //Carga la lógica requerida para verificar los procedimientos almacenados predeterminados.
                    verifyDefaultStoredProcedures();

                    //Carga la lógica requerida para verificar las funciones predeterminadas.
                    verifyDefaultFunctions();
                    // Runs after verifyDefaultReport, which creates the report cubes for the
                    // dashboards, and before verifyAuditaNETMenu, which reads dashboard ids by
                    // name.
                    verifyDashboards();

                    // Uses the header table names resolved at this moment, so it must follow the
                    // base call that creates the books.
                    creaProcedimiento_gMaestraVSeSupplier();

                    // Creates the generic SQL functions used by the reports. It runs after
                    // verifyDefaultFunctions and before the second pass of
                    // verifyDefaultStoredProcedures.
                    DataBaseFixes();

                    //Carga la lógica requerida para crear/actualizar las tablas requeridas para el módulo procesos SAT.
                    CLS_SATProcess_BAL objSATProcess = new CLS_SATProcess_BAL();
                    // The SAT process tables are created by their BAL directly, outside the book
                    // list returned by GetDefaultBookStruct.
                    objSATProcess.CreateTablesSATProcess();

                    /********************/
                    CLS_dbMetadatos_DAL objMetadatosSAT = new CLS_dbMetadatos_DAL("");
                    // The metadata table is created with an empty-string constructor argument. Its
                    // bulk-insert procedure is checked in both passes of
                    // verifyDefaultStoredProcedures, and the first of those passes runs before
                    // this line.
                    objMetadatosSAT.CreateTable();

                    //Carga la lógica requerida para "alterar" los campos de la tabla gMaestraSAT pero sólo si no existen. 
                    CLS_gMaestraSAT_BAL objgMaestraSAT = new CLS_gMaestraSAT_BAL();
                    // Each Alter call in this block runs after the base has created the tables, so
                    // the target tables exist when their missing columns are added.
                    objgMaestraSAT.AltergMaestra();

                    //Carga la lógica requerida para "alterar" los campos de la tabla gMaestra pero sólo si no existen. 
                    LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gMaestraBAL objgMaestraBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_gMaestraBAL();
                    objgMaestraBAL.AltergMaestra();

                    //Carga la lógica requerida para "alterar" los campos de la tabla Bitacora pero sólo si no existen.
                    CLS_Bitacora_BAL objBitacora = new CLS_Bitacora_BAL();
                    objBitacora.AltergBitacora();

                    //Carga la lógica requerida para "alterar" los campos de la tabla gBitacora pero sólo si no existen.
                    LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_BitacoraBAL objBitacoraBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_BitacoraBAL();
                    objBitacoraBAL.AltergBitacora();

                    //Carga la lógica requerida para "alterar" los campos de la tabla "gComprobanteENC" pero sólo si no existen.
                    if (!SplashScreenManager.Default.IsSplashFormVisible)
                    {
                        // Reopens the wait form if an earlier step closed it. The second check
                        // then sets the description only on a visible form.
                        SplashScreenManager.Default.ShowWaitForm();
                    }
                    if (SplashScreenManager.Default.IsSplashFormVisible)
                    {
                        SplashScreenManager.Default.SetWaitFormDescription("Alterando gComprobanteENC...");
                    }
                    CLS_gComproanteSAT_BAL objgComprobanteENC = new CLS_gComproanteSAT_BAL();
                    objgComprobanteENC.AltergComprobanteENC();

                    //Carga la lógica requerida para crear los procedimientos almacanados predeterminados.
                    verifyDefaultStoredProcedures();

                    //Carga la lógica para verificar y crear los indices en las tablas de la base de datos si existieran
                    CreaIndicesATablas();

                    //verifica el menú de AuditaNET.
                    if (SplashScreenManager.Default.IsSplashFormVisible)
                    {
                        SplashScreenManager.Default.SetWaitFormDescription("Verificando el menú...");
                    }
                    // Runs after the reports, dashboards, integrators, subsets and task list it
                    // depends on exist, because menu options store ids looked up by name from
                    // those objects.
                    verifyAuditaNETMenu();
                    
                    // Must follow verifyAuditaNETMenu. It attaches options under the 'Descarga'
                    // item that method creates, and returns silently when that item is missing.
                    verifyDownloadCenterMenu();
                    
                    // Ribbon
                    verifyAuditaNETRibbon();

                    //Carga la lógica para instalar la imagen de fondo.
                    InstallBackgroundImage();

                    //Carga la lógica requerida para verificar los privilegios de AuditaNET.
                    LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_PermissionBAL objPer = new LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_PermissionBAL();
                    // Permissions are verified after all menu and ribbon entries of this run
                    // exist.
                    objPer.VerifyAuditaNetPermissions();

                    // Writes a per-user registry value. This step has no catch, so an exception
                    // here reaches the catch below and rolls the transaction back.
                    FixIEBrowserEmulator();
                    // Unlike the previous step, failures inside this method are caught and turned
                    // into false. The install ignores the return value and continues.
                    AddJSONReadRegistryKey();                    

                    //Carga la lógica que actualiza campos referente a Estatus con estatus SAT.
                    CLS_Verificacion_BAL objDatosverificacion = new CLS_Verificacion_BAL();
                    // Updates the status-related fields through SQL after all table alterations
                    // above have run.
                    objDatosverificacion.AlterFieldsBySQL();

                    //cierra la pantalla de espera si está visible.
                    if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                    {
                        // Closes the wait form. The remaining steps run without progress text.
                        SplashScreenManager.CloseForm();
                    }

                    // Needs the menu to exist: it looks up the 'Procesos Iniciales' option created
                    // in verifyAuditaNETMenu and stores that option's menu id in the client
                    // configuration.
                    SetMenuOptionInClientConfig();

                    CLS_GeneralConfig_BAL objConfigGeneral = new CLS_GeneralConfig_BAL();
                    // Sets the summary-display flag to true on every install, overwriting whatever
                    // the user chose before.
                    objConfigGeneral.UpdateFieldVisualizarResumen(true);

                    CLS_Articulo69BAL objClass = new CLS_Articulo69BAL();
                    // Both Article 69-B classes verify their mail templates before the per-status
                    // templates are fetched or created below.
                    objClass.VerifyMailTemplate();
                    CLS_Articulo69B_BAL obj69B_BAL = new CLS_Articulo69B_BAL();
                    obj69B_BAL.VerifyMailTemplate();

                    //Carga la platilla de correo electrónico para cada uno de los estatus (inicial y final) del artículo 69B.
                    objClass.GetOrCreateTemplateArticulo69();
                    obj69B_BAL.GetOrCreateTemplateArticulo69B();

                    //Carga la lógica para renombrar las columnas correspondientes a la vista de pagos en ERP para REP 1.4
                    CLS_ExclusionesREP_BAL objExclusion = new CLS_ExclusionesREP_BAL();
                    // The REP payment-complement column checks follow as five separate calls. Each
                    // one uses a new CLS_ComplementosPagosSATBAL instance.
                    objExclusion.AlterColumns();
                    new CLS_ComplementosPagosSATBAL().AlterTipoFactorANDTasaOCuota();
                    new CLS_ComplementosPagosSATBAL().CheckFieldsPagosPagosSAT();
                    new CLS_ComplementosPagosSATBAL().CheckFieldsDoctoRelacionadoSAT();
                    new CLS_ComplementosPagosSATBAL().CheckFieldsPagosRetencionSAT();
                    new CLS_ComplementosPagosSATBAL().CheckFieldsPagosTrasladoSAT();
                    //Carga la plantilla de uso CFDI
                    new CLS_CFDIUsoCfdiBAL().ImportFromExcel();
                    // VerifyFields also runs AlterFieldsPagos on the payment-complement class,
                    // after the CheckFields calls above.
                    VerifyFields();
                    // Cleans up duplicated menu items only after every menu write of this run,
                    // including the download-center entries and the ribbon.
                    FixItemsMenuDuplicados();

                    objFix.FixFoldersPermissions(m_AssemblyName);

                    /**Risks Official Catalog */
                    CLS_Risks_BAL objRiskBAL = new CLS_Risks_BAL();
                    // The default risk catalog is inserted last, just before the commit.
                    objRiskBAL.VerifyDefaultRisks();
                    /*********************************/
                    // confirma las transacciones realizadas.
                    objConns.CloseWithCommit();

                    // The commit happens before this return. The value returned is the base call's
                    // result.
                    return Rslt;
                } 
            }
            catch (Exception ex)
            {
                // Rollback depends on the shared SqlHelper.CHKConnections, which this method
                // assigns only after the property check passes. If it is still null when an
                // exception occurs, the exception is rethrown without calling CloseWithRollBack.
                if (SqlHelper.CHKConnections != null)
                {
                    objConns.CloseWithRollBack();
                }
                // Callers receive a new Exception whose message is prefixed with this method's
                // name. The original exception is not attached as InnerException.
                throw new Exception(string.Format("ExecuteAssemblyBookStructure: {0}", ex.Message));
            }

            // Reached only when the property check found every connection property null. In that
            // case nothing was committed or rolled back.
            return Rslt;
        }

        /// <summary>
        /// Public set of SQL-level fixes: it repairs process buttons, creates seven generic SQL
        /// functions that reports call, and cleans viewer data with a fixed cutoff date.
        /// </summary>
        public void DataBaseFixes()
        {
            CLS_Fixes_DAL objFix = new CLS_Fixes_DAL();
            // Process buttons are fixed before the functions are created. The numbered comments
            // that follow give the order of function creation.
            objFix.fixProcessButtons();

            /* FUNCIONES REQUERIDAS PARA EL FUNCIONAMIENTO CORRECTO DE LOS REPORTES */
            objFix.CreateSQLFunctionStringSplit();              // 1. Crea la función genérica SQL para dividir strings por comas
            objFix.CreateSQLFunctionEOMonth();                  // 2. Crea la función genérica SQL para calcular el último día del mes
            objFix.CreateSQLFunctionDateFromParts();            // 3. Crea la función genérica SQL para crear una fecha a partir de un día, mes y año
            objFix.CreateSQLFunctionRoundSAT();                 // 4. Crea la función genérica SQL para redondear una cantidad similar a Visual Basic
            objFix.CreateSQLFunctionLimitPrecision();           // 5. Crea la función genérica SQL para limitar la cantidad de decimales de acuerdo a string
            objFix.CreateSQLFunctionCountDaysSAT();             // 6. Crea la función genérica SQL para contar dias habiles para la descarga masiva
            objFix.CreateSQLFunctionFormatNumber();             // 7. Crea la función genérica SQL para formatear

            CLS_VisoresSATBAL objVisores = new CLS_VisoresSATBAL();
            // Runs on every install with the same hard-coded date. What it removes is decided by
            // that constant together with the viewer class.
            objVisores.DestroyBeforeLastUpdate(new DateTime(2024, 01, 31));
        }

        public void FixItemsMenuDuplicados()
        {
           CLS_Fixes_DAL objFix = new CLS_Fixes_DAL();
            // Duplicate menu items are resolved for this program code. A fixed version string is
            // passed as the second argument.
            objFix.FixItemsMenuDuplicados(ChkAuditaNET.m_AssemblyName, "4.0.3.2");
        }

        /// <summary>
        /// Creates helps early in the install. verifyDefaultReport later looks up the help
        /// 'AYUDA-gOrigenFiltradoSinNomina' by name and attaches it to a report question.
        /// </summary>
        public void Ayudas()
        {
            CLS_Funciones fun = new CLS_Funciones();
            fun.AyudaOrigenFiltradoSinNomina();

            //Inicio actualiza HELPS
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CLS_Reports_BAL objReport = new CLS_Reports_BAL();
            // Group helpers are created through the reports BAL after the origin-filter help
            // above.
            objReport.CreateGroupHelpers();
            //Fin de actualización de HELPS
        }

        //Verifica que una columna exista en la tabla de variables de entorno, en caso contrario la agrega.
        private void RequiredColumns()
        {
            // Runs the statement on CONFIG.EstuderConnectionString through SqlHelper, not on the
            // book connection string used by some other steps.
            try
            {
                // The IF NOT EXISTS check on sys.columns skips the ALTER once the column exists,
                // so repeated installs change nothing. Because the column is NOT NULL with
                // DEFAULT(1), SQL Server fills existing rows with 1 when the column is added.
                string query = "IF NOT EXISTS(SELECT 1 FROM sys.columns " +
                               "WHERE Name = N'BackupFrecuency' AND Object_ID = Object_ID(N'dbCONFIG99')) " +
                               "BEGIN " +
                               "ALTER TABLE[dbCONFIG99] ADD[BackupFrecuency] INT NOT NULL DEFAULT(1) " +
                               "END";
                SqlHelper.ExecuteNonQuery(query, CONFIG.EstuderConnectionString);
            }
            catch (Exception ex)
            {
                // ExecuteAssemblyBookStructure wraps this message again, so a failure reads
                // "ExecuteAssemblyBookStructure: RequiredColumns: " followed by the original text.
                throw new Exception(string.Format("RequiredColumns: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Carga la lógica para verificar que existan los subsets con su funcion asignada.
        /// </summary>
        private void verifyDefaultSubsets()
        {
            //Carga la lógica para verificar que  existe un código de bitácora.
            CLS_Bitacora_BAL objBitacoraSAT = new CLS_Bitacora_BAL();
            // The SAT bitacora class receives 0 and the Guardata bitacora class below receives 1.
            // Each value is forwarded unchanged to its own GetOrCreateBitacoraSubset.
            objBitacoraSAT.GetOrCreateBitacoraSubset(0);

            //Carga la lógica para verificar que  existe un código de bitácora.
            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_BitacoraBAL objBitacora = new Satelites.Guardata.Core.BusinessLayer.CLS_BitacoraBAL();
            objBitacora.GetOrCreateBitacoraSubset(1);

            //Carga la lógica para verificar que existe un subset para el Book de Proveedores Products.
            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_AdditionalComponentsBAL.eProductSupplier objPs = new Satelites.Guardata.Core.BusinessLayer.CLS_AdditionalComponentsBAL.eProductSupplier();
            // eProductSupplier, eProduct, eProductTrabajador and eTrabajador are nested types of
            // CLS_AdditionalComponentsBAL. Each gets or creates the default subset of its own
            // book.
            objPs.GetOrCreateDefaultSubset();

            //Carga la lógica para verificar que existe un subset para el Book de Productos.
            Satelites.Guardata.Core.BusinessLayer.CLS_AdditionalComponentsBAL.eProduct objProduct = new Satelites.Guardata.Core.BusinessLayer.CLS_AdditionalComponentsBAL.eProduct();
            objProduct.GetOrCreateDefaultSubset();

            //Carga la lógica para verificar que existe un subset para el book de Productos Trabajadores.
            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_AdditionalComponentsBAL.eProductTrabajador objProdWorker = new Satelites.Guardata.Core.BusinessLayer.CLS_AdditionalComponentsBAL.eProductTrabajador();
            objProdWorker.GetOrCreateDefaultSubset();

            //Carga la lógica para verificar que existe un subset para el Book de Trabajadores
            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_AdditionalComponentsBAL.eTrabajador objWorker = new Satelites.Guardata.Core.BusinessLayer.CLS_AdditionalComponentsBAL.eTrabajador();
            objWorker.GetOrCreateDefaultSubset();

            CLS_EmployeeBAL objE = new CLS_EmployeeBAL();
            objE.GetOrCreateDefaultSubset();


            // One payments object builds two subsets from the same generic routine. The only
            // difference is the text argument, 'Proveedores' or 'Clientes'.
            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.Complementos.CLS_RecepcionPagosBAL objRPPagos = new Satelites.Guardata.Core.BusinessLayer.Complementos.CLS_RecepcionPagosBAL();
           
            //Se crea un subset, el cual contendrá los datos que se visualizarán en la pantalla de Pagos Proveedores, por lo que se envia un parámetro como "Proveedores".
            LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_SubsetInfo SubsetPROVEEDORES = objRPPagos.GetOrCreateSubsetGenericPagosProveedoresClientes(1, "Proveedores");

            //Se crea un subset, el cual contendrá los datos que se visualizarán en la pantalla de Pagos Clientes, por lo que se envia un parámetro como "Clientes".
            LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_SubsetInfo SubsetCLIENTES = objRPPagos.GetOrCreateSubsetGenericPagosProveedoresClientes(1,"Clientes");

            // Reads the Id of each returned subset. A null result from the get-or-create call
            // would throw a NullReferenceException here and abort the install.
            objRPPagos.AddBotonesVisualesToSubsetPagosProveedoresClientes(SubsetPROVEEDORES.Id,1);
            objRPPagos.AddBotonesVisualesToSubsetPagosProveedoresClientes(SubsetCLIENTES.Id,1);

            //Carga la lógica para verificar que existe un subset para el Book de emleados para la nómina por trabajador.
            CLS_EmployeeSAT_BAL objESAT = new CLS_EmployeeSAT_BAL();
            // Gets or creates the per-worker payroll subset and passes its Id straight to
            // addButontoSubset.
            objESAT.addButontoSubset(objESAT.GetOrCreateDefaultSubsetNominaXTrabajador().Id);

            //Carga la lógica para verificar que existe un subset para el Book de Resultado SAT Process
            CLS_ResultSATProcess_BAL objResultSATProcess_BAL = new CLS_ResultSATProcess_BAL();
            objResultSATProcess_BAL.GetOrCreateDefaultSubset();

            //Carga la lógica para verificar que existe un subset para el Book de eProveedoresFactoraje.
            CLS_ProveedoresFactorajeERP_BAL objProvFactoraje_BAL = new CLS_ProveedoresFactorajeERP_BAL();
            objProvFactoraje_BAL.GetOrCreateDefaultSubset();

            //Carga la lógica para verificar que existe un subset para el Book de Claves de diesel.
            CLS_ClavesDiesel_BAL objClavesDiesel = new CLS_ClavesDiesel_BAL();
            objClavesDiesel.GetOrCreateDefaultSubset();

            //Carga la lógica para verificar que existe un subset para el Book de Cuota Anual Diesel.
            CLS_CuotaAnualDiesel_BAL objCuotaAnual = new CLS_CuotaAnualDiesel_BAL();
            objCuotaAnual.GetOrCreateDefaultSubset();

            //Carga la lógica para verificar que existe un subset para el Book de Cuota Diesel.
            CLS_CuotaDiesel_BAL objCuota = new CLS_CuotaDiesel_BAL();
            objCuota.GetOrCreateDefaultSubset();

            //Carga la lógica para verificar que existe un subset para el Book de Forma de Pago Diesel.
            CLS_FormaDePagoDiesel_BAL objFDPago = new CLS_FormaDePagoDiesel_BAL();
            objFDPago.GetOrCreateDefaultSubset();

            //Actualizando subsets para relación de TipoRelacion - Cliente, Proveedor
            CLS_SubsetDefault_BAL objSubSetDefaultBAL = new CLS_SubsetDefault_BAL();
            // The lower-case texts 'clientes' and 'proveedores' are passed here.
            // verifyDefaultReport builds its tipo-relación reports with the same lower-case
            // strings.
            objSubSetDefaultBAL.GetOrCreateSubsetTipoRelacionSAT("clientes");
            objSubSetDefaultBAL.GetOrCreateSubsetTipoRelacionSAT("proveedores");
        }

        /// <summary>
        /// Prepares the default views, subsets, integrators and buttons for suppliers, customers
        /// and employees. It then gets or creates the diesel default subsets again.
        /// </summary>
        private void verifyDefaultIntegrador()
        {
            //Integrador - Proveedor..
            CLS_Proveedores_BAL objProv = new CLS_Proveedores_BAL();
            objProv.getOrCreateDefaultView();
            // The Id of the subset from createDefaultSubset is passed straight to
            // addButontoSubset. The client block below does the same.
            int subId = objProv.createDefaultSubset().Id;
            objProv.addButontoSubset(subId);


            CLS_Clientes_BAL objCli = new CLS_Clientes_BAL();
            objCli.getOrCreateDefaultView();
            int subId2 = objCli.createDefaultSubset().Id;
            objCli.addButontoSubset(subId2);

            // Declared as the core CLS_SupplierBAL but instantiated as the Guardata eSupplier
            // subclass. GetOrCreateDefaultIntegrador binds to eSupplier's version only if that
            // method is virtual and overridden there.
            LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks.CLS_SupplierBAL objSupp = new Satelites.Guardata.Core.BusinessLayer.CLS_AdditionalComponentsBAL.eSupplier();
            // GetOrCreateDefaultIntegrador is called again for each of the four button calls
            // instead of once into a local.
            objProv.addButon2Integrador(objSupp.GetOrCreateDefaultIntegrador().Id);
            objProv.addButon2IntegradorDetalle(objSupp.GetOrCreateDefaultIntegrador().Id);

            objProv.addProductsSupplierButon2Integrador(objSupp.GetOrCreateDefaultIntegrador().Id);
            objProv.addProductsSupplierButon2IntegradorDetalle(objSupp.GetOrCreateDefaultIntegrador().Id);

            // Same pattern for customers: a core Client variable holding the Guardata eClient
            // subclass. Its integrator Id is fetched for each of the four button calls.
            LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.DefaultBooks.Client objCust = new Satelites.Guardata.Core.BusinessLayer.CLS_AdditionalComponentsBAL.eClient();
            objCli.addButon2Integrador(objCust.GetOrCreateDefaultIntegrador().Id);
            objCli.addButon2IntegradorDetalle(objCust.GetOrCreateDefaultIntegrador().Id);

            objCli.addProductsClientButon2Integrador(objCust.GetOrCreateDefaultIntegrador().Id);
            objCli.addProductsClientButon2IntegradorDetalle(objCust.GetOrCreateDefaultIntegrador().Id);

            CLS_EmployeeSAT_BAL objEmpl = new CLS_EmployeeSAT_BAL();
            CLS_IntegradorConfigInfo objIntTrab = objEmpl.GetOrCreateDefaultIntegrador();
            // The employee block runs only when an integrator comes back. The subset with code
            // 'eSubconjuntoEmployee' is then fetched and its Id used for the payroll button.
            if (objIntTrab != null)
            {
                CLS_SubSet ss = new CLS_SubSet();
                CLS_SubsetInfo subEmpleado = ss.GetSubSetConfiguration("eSubconjuntoEmployee");
                objEmpl.AddButtonNominaToSubset(subEmpleado.Id);
                objEmpl.AddButtonEmployeeToIntegrador(objIntTrab.Id);
            }

            // Product subsets for clients and suppliers are created after their integrator
            // buttons.
            objCli.getOrCreateProductClientSubset();

            objProv.getOrCreateProductSupplierSubset();

            // Repeats the four diesel default-subset calls that verifyDefaultSubsets made earlier
            // in the install.
            CLS_ClavesDiesel_BAL objClavesDiesel = new CLS_ClavesDiesel_BAL();
            objClavesDiesel.GetOrCreateDefaultSubset();

            CLS_CuotaAnualDiesel_BAL objCuotaAnual = new CLS_CuotaAnualDiesel_BAL();
            objCuotaAnual.GetOrCreateDefaultSubset();

            CLS_CuotaDiesel_BAL objCuota = new CLS_CuotaDiesel_BAL();
            objCuota.GetOrCreateDefaultSubset();

            CLS_FormaDePagoDiesel_BAL objFDPago = new CLS_FormaDePagoDiesel_BAL();
            objFDPago.GetOrCreateDefaultSubset();
        }
        /// <summary>
        /// Carga la lógica que se requiere para verificar las variables de entorno de minetra.
        /// </summary>
        private void VerifyDefaultMinetraEnv()
        {
            // Environment variables are created through three classes. Any failure is rethrown
            // with this method's name, and ExecuteAssemblyBookStructure prefixes it again.
            try
            {
                /**
                 * Variable para identificar la fecha de última actualización para comprobantes CFDI/SAT
                 * AAAA-MM-DD HH:MM
                 * */
                LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_VisoresSATBAL objVisoreSATBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_VisoresSATBAL();
                objVisoreSATBAL.CreateVarEnvLastUpdate();

                /* Variable para precisión decimal  de las columnas de CFDIs, por default es 6 */
                objVisoreSATBAL.CreateVarEnvLimitDecimals();

                /* Variable para determinar el redondeo de cifras decimales para CFDIs */
                objVisoreSATBAL.CreateVarEnvStyleOfRound();

                /* Variable para definir validación de catálogo Regimenes Fiscales y Tipo RFC en Generación*/
                objVisoreSATBAL.CreateVarEnvTyperRFCRegimenesGeneration();

                /* Variable para definir Año de Inicio de Generación de Comprobantes CFDI*/
                objVisoreSATBAL.CreateVarEnvYearInitGeneration();

                /* Variable para definir Modulo de Generación del Visor de Simplificado*/
                objVisoreSATBAL.CreateVarEnvModuleGeneration();

                // The portal viewer class calls its own CreateVarEnvLastUpdate, separate from the
                // call made through CLS_VisoresSATBAL above.
                LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_VisorPortalSATBAL objVisoresPortal = new Satelites.Guardata.Core.BusinessLayer.CLS_VisorPortalSATBAL();
                objVisoresPortal.CreateVarEnvLastUpdate();

                /* Variable para determinar la cantidad de filas por página en una búsqueda*/
                CLS_Funciones objFunciones = new CLS_Funciones();
                // The rows-per-page variable is created through CLS_Funciones, the same class
                // Ayudas uses for the origin-filter help.
                objFunciones.CreateVarEnvRowsPerPage();
            }
            catch (Exception e)
            {
                throw new Exception("VerifyDefaultMinetraEnv: " + e.Message);
            }
        }


        /// <summary>
        /// carga la lógica que se requiere para llenar la tabla principal con los datos necearios para su funcionamiento
        /// </summary>
        private void fillDefaultDataSource()
        {
            // Seeds default rows into books whose tables the base call has just created. In
            // ExecuteAssemblyBookStructure it runs right after the QR column is added and before
            // Ayudas.
            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gOrigen objOrigen = new Satelites.Guardata.Core.BusinessLayer.CLS_gOrigen();
            objOrigen.FillDefaulDataBase();

            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gTipoComprobante objTipoComprobante = new Satelites.Guardata.Core.BusinessLayer.CLS_gTipoComprobante();
            objTipoComprobante.FillDefaulDataBase();

            CLS_AgrupacionesSAT_BAL objAgruSAT = new CLS_AgrupacionesSAT_BAL();
            objAgruSAT.FillDefaulDataBase();

            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_AgrupacionesBAL objAgru = new Satelites.Guardata.Core.BusinessLayer.CLS_AgrupacionesBAL();
            objAgru.FillDefaulDataBase();

            CLS_GeneralConfig_BAL objGenConfig = new CLS_GeneralConfig_BAL();
            objGenConfig.FillDefaultDAtabase();

            // Paper configuration is seeded here even though CLS_ConfPaper_BAL has no entry in
            // GetDefaultBookStruct's list.
            CLS_ConfPaper_BAL objConfPaper = new CLS_ConfPaper_BAL();
            objConfPaper.FillDefaultDAtabase();

            CLS_ConfigERP_BAL objConfigERP = new CLS_ConfigERP_BAL();
            objConfigERP.FillDefaultDatabase();

            //Se llena Claves de Diesel con datos por default
            CLS_ClavesDiesel_BAL objClavesDiesel = new CLS_ClavesDiesel_BAL();
            objClavesDiesel.FillDefaultDatabase();

            //Se llena Formas de Pago de Diesel con datos por default
            CLS_FormaDePagoDiesel_BAL objFormasDiesel = new CLS_FormaDePagoDiesel_BAL();
            objFormasDiesel.FillDefaultDatabase();
            /*---------------------------BOOK PARA ELEGIR LOS CAMPOS A REALIZAR LA IMPORTACION---------------------*/
            CLS_FieldsImport_BAL objImportSAT = new CLS_FieldsImport_BAL();
            // Loads the import-field definitions through the BAL's CSV import. The CSV source is
            // resolved inside that class.
            objImportSAT.ImportarCSV();
            /*------------------------------------------------------------------------------------*/

            //	Carga la información del catálogo de claves de productos o servicios
            CLS_CFDIClaveProdServBAL objClaveProdServ = new CLS_CFDIClaveProdServBAL();
            // The index for this catalog is created later, in CreaIndicesATablas.
            objClaveProdServ.InsertDefaultRecords();


        }

        /// <summary>
        /// Builds the AuditaNET menu tree. A root item named after the assembly has four branches,
        /// Configuración, Operación, Reportes and Procesos, and each holds nested items and
        /// options. Every entry gets a unique name, the parent id returned by the CreateMenuItem
        /// call above it, and m_AssemblyName as program code.
        /// </summary>
        private void verifyAuditaNETMenu()
        {
            try
            {
                // The template selects root-level entries of this program. The menu entries below
                // are written through objMENU_BAL directly, without using the list.
                CLS_MenuInfo objMenuTemplate = new CLS_MenuInfo();
                objMenuTemplate.ParentId = 0;
                objMenuTemplate.ProgramCode = ChkAuditaNET.m_AssemblyName;
                CLS_MENU objMENU_BAL = new CLS_MENU();
                List<CLS_MenuInfo> menus = objMENU_BAL.FindBy(objMenuTemplate);
                CLS_Book objBOOK_BAL = new CLS_Book();
                CLS_SubSet objSubSetBAL = new CLS_SubSet();//Subset para ver los datos creados por IntegradorEmployee
                CLS_IntegradorConfigBAL objIntegradorBAL = new CLS_IntegradorConfigBAL();
                // The employee integrator is read before any menu work because the 'Trabajadores'
                // option embeds its Id. A null result throws there and stops the menu build.
                CLS_IntegradorConfigInfo objIntegradorInfo = objIntegradorBAL.GetEntityObject("eIntegradorEmployee");
                CLS_Fixes_DAL objFix = new CLS_Fixes_DAL();
                // The column alterations on the menu tables run before the first menu write of
                // this method.
                objFix.AlterColumnsDBNIVMEN00();
                objFix.AlterColumnsDBDBFILE01();
                // Renames the IVA option in existing databases to the caption used when unique
                // name 0203020102 is created further down.
                objFix.UpdateMenuOptionName("0203020102", "Reporte Declaración de IVA", "Cálculo del IVA");  /* se corrige el nombre a Cálculo del IVA*/

                #region Configuración
                // The root item's caption and program code are both m_AssemblyName, and its parent
                // is 0. Its returned id becomes the parent of all four branches.
                int idConfiguracion = objMENU_BAL.CreateMenuItem("0200010001", 0, ChkAuditaNET.m_AssemblyName, "", ChkAuditaNET.m_AssemblyName);
                int idSubMenu1Configuracion = objMENU_BAL.CreateMenuItem("0201010002", idConfiguracion, "Configuración", "", ChkAuditaNET.m_AssemblyName);

                //Agregar item para el ASISTENTE DE CONFIGURACIÓN
                int idAsistenteConfig = objMENU_BAL.CreateMenuItem("0201010003", idSubMenu1Configuracion, "Inicializa Sistema", "", ChkAuditaNET.m_AssemblyName);
                // Every DLL option launches m_DefaultWinFormsDLL with a parameter string: the
                // literal tokens &USR &PASS, an option code, and sometimes extra values. The icon
                // is converted to a PNG byte array for storage.
                objMENU_BAL.CreateMenuOption("0201020004", idAsistenteConfig, "Asistente de Configuración", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAD", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Configuration_Wizard, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);

                int idSubMenu1ConfiguracionBasica = objMENU_BAL.CreateMenuItem("0201010005", idSubMenu1Configuracion, "Configuración Básica", "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0201020006", idSubMenu1ConfiguracionBasica, "Datos de la Empresa", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAC", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.datos_dela_empresa, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0201020007", idSubMenu1ConfiguracionBasica, "Configuración General", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAD", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.configuracion_general, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);

                int idSubMenu1ConfiguracionAvanzada = objMENU_BAL.CreateMenuItem("0201010008", idSubMenu1Configuracion, "Configuración Avanzada", "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0201020009", idSubMenu1ConfiguracionAvanzada, "Catalogo de Clasificaciones SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANCH", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.catalogode_clasificacion_sat, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0201020010", idSubMenu1ConfiguracionAvanzada, "Configuración FIEL", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANBF", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.configuracion_fiel, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                #endregion

                #region Operación
                int idSubMenu2 = objMENU_BAL.CreateMenuItem("0202010011", idConfiguracion, "Operación", "", ChkAuditaNET.m_AssemblyName);
                int idSubMenu2_1 = objMENU_BAL.CreateMenuItem("0202010012", idSubMenu2, "Diaria", "", ChkAuditaNET.m_AssemblyName);
                int idSubMenu2_1_1 = objMENU_BAL.CreateMenuItem("0202010013", idSubMenu2_1, "Descarga", "", ChkAuditaNET.m_AssemblyName);
                // The options created with idSubMenu2_1_1 as parent hang under the 'Descarga'
                // item.
                objMENU_BAL.CreateMenuOption("0202020014", idSubMenu2_1_1, "Analisis Metadatos vs Descargados", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANDJ", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.analisis_metados_descargados, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020015", idSubMenu2_1_1, "Descarga por navegador SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAA", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.descarga_por_navegador, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020016", idSubMenu2_1_1, "Importación <2000 SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANBL", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.importacion_2000, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020017", idSubMenu2_1_1, "Resumen de descargas", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANCA", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.resumen_de_descargas, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020018", idSubMenu2_1_1, "Descarga por UUID", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANED", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.EmptyTableRowSeparator_32x32, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);

                // Removes the option matching unique name 0202020019, caption 'Validador de
                // Conciliación' and this program code, so it disappears from existing databases on
                // the next install.
                objFix.RemoveMenuOptionByEntityObject(new CLS_MenuInfo{ UniqueName = "0202020019", OptionName = "Validador de Conciliación", ProgramCode = ChkAuditaNET.m_AssemblyName });

                int idSubMenu2_1_2 = objMENU_BAL.CreateMenuItem("0202010020", idSubMenu2_1, "Descarga Masiva", "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020021", idSubMenu2_1_2, "Envio de Solicitud", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANCM", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.envio_de_solicitud, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                // This option launches the EXE m_DefaultAuditaNetExe instead of the DLL. The
                // values after the option code are passed as part of the parameter string.
                objMENU_BAL.CreateMenuOption("0202020022", idSubMenu2_1_2, "Monitor de Solicitudes", "", "EXE", m_DefaultAuditaNetExe, "&USR &PASS ANCN 1 0", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.monitor_solicitudes, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020023", idSubMenu2_1_2, "Monitor Multiempresa", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANCZ 1 0", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.monitor_multiempresa, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020024", idSubMenu2_1_2, "Descarga e Importación", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANCO 1 0", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Descarga_e_importacion, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020025", idSubMenu2_1_2, "Descarga Solicitudes", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANDA 1 0 1 0", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.descarga_de_solicitudes, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020026", idSubMenu2_1_2, "Importación Solicitudes", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANDB 1 0 1 0 ", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.importacion_solicitudes, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020027", idSubMenu2_1_2, "Paquetes Descargados", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANCV", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.paq_down, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                // Unique name 0202020028 is attached to idSubMenu2_1_1, the 'Descarga' item, not
                // to 'Descarga Masiva' like the options just above it.
                objMENU_BAL.CreateMenuOption("0202020028", idSubMenu2_1_1, "Historial de Solicitudes", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANCQ", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.historial_de_solicitudes, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);

                int idSubMenu2_1_3 = objMENU_BAL.CreateMenuItem("0202010029", idSubMenu2_1, "Metadatos", "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020030", idSubMenu2_1_3, "Análisis de Metadatos", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANCT", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.analisis_de_metadatos, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020031", idSubMenu2_1_3, "Fechas Analizadas", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANCU", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.fechas_analizadas, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);              

                int idSubMenu2_1_4 = objMENU_BAL.CreateMenuItem("0202010032", idSubMenu2_1, "Cancelaciones", "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020033", idSubMenu2_1_4, "Verificación Cancelados SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANBQ", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.verificacion_cancelados_sat, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);

                //catálogos agrupados en el menú
                int idSubMenu2_2 = objMENU_BAL.CreateMenuItem("0202010034", idSubMenu2, "Catálogos", "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020035", idSubMenu2_2, "Clientes", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAM", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.clientes, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020036", idSubMenu2_2, "Proveedores", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAK", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.proveedores, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                //esta opcion se puede cambiar y eliminar en cuanto tengamos la vista de trabajadores(tabla employee_sat) con la falta del campo IDGMAESTRA y RFCPATRONSAT RASRAZONSOCIALEMISORNOMINASAT
                objMENU_BAL.CreateMenuOption("0202020037", idSubMenu2_2, "Trabajadores", "", "INTEGRADOR", "eIntegradorEmployee", "&USR &PASS " + (objIntegradorInfo.Id).ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.trabajadores, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020038", idSubMenu2_2, "Productos", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAN", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.productos, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                // Passes a longer description in the fourth argument, where most options pass an
                // empty string.
                objMENU_BAL.CreateMenuOption("0202020039", idSubMenu2_2, "Rel. productos por Proveedor", "Relación productos por proveedor", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAÑ", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.productos_por_proveedor, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0202020040", idSubMenu2_2, "Perc. y Ded. por Trabajador", "Percepciones y deducciones por trabajador", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAO", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.percepciones_y_deducciones, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
               
                //ANRV
                objMENU_BAL.CreateMenuOption("0203020101", idSubMenu2_2, "Codigos Postales", "Importación de Codigos Postales SAT", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANRV", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.import_box, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);

                #endregion

                #region Reportes
                int idSubMenu3 = objMENU_BAL.CreateMenuItem("0203010041", idConfiguracion, "Reportes", "", ChkAuditaNET.m_AssemblyName);
                int idSubMenu3_1 = objMENU_BAL.CreateMenuItem("0203010042", idSubMenu3, "Operativos", "", ChkAuditaNET.m_AssemblyName);
                int idSubMenu3_1_1 = objMENU_BAL.CreateMenuItem("0203010043", idSubMenu3_1, "Auditoría", "", ChkAuditaNET.m_AssemblyName);
                //ANAI
                objMENU_BAL.CreateMenuOption("0203020044", idSubMenu3_1_1, "Auditar", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAI", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Auditar, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020045", idSubMenu3_1_1, "Auditar Nómina", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANEJ", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.auditar_nomina, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);

                int idSubMenu3_1_2 = objMENU_BAL.CreateMenuItem("0203010046", idSubMenu3_1, "CFDI", "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020047", idSubMenu3_1_2, "Comprobantes Importados SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAB", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.comprobantes_importados_sat, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                // Points to Guardata.exe with its own parameter string rather than to this
                // satellite's executable or DLL.
                objMENU_BAL.CreateMenuOption("0203020048", idSubMenu3_1_2, "Comprobantes por Rango SAT", "", "EXE", "Guardata.exe", "&USR &PASS GBE 1", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.comprobantes_rango, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020049", idSubMenu3_1_2, "Comprobantes Cancelados SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANCG 1", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.comprobantes_cancelados, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020050", idSubMenu3_1_2, "Resumen Anual SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAG", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.resumen_anual_sat, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);            
                // REPORTE options store the report id as text in the parameter slot. The id is
                // found by name at this moment, so verifyDefaultReport must already have run.
                objMENU_BAL.CreateMenuOption("0203020051", idSubMenu3_1_2, "Facturas Detallado", "", "REPORTE", "", new CLS_ReportBAL().GetId("AuditaNET_FacturasDetallado").ToString(),PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.reporte_anual_productos_sat, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020052", idSubMenu3_1_2, "Búsqueda Avanzada SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANRW 1", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Busqueda_Avanzada_SAT, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);

                int idSubMenu3_1_3 = objMENU_BAL.CreateMenuItem("0203010053", idSubMenu3_1, "Pagos", "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020054", idSubMenu3_1_3, "Comprobantes con pagos SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANBR 1", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.comprobantes_de_pago, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020055", idSubMenu3_1_3, "Complementos de Pagos Emitidos SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANBY", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.complementos_pago_emitidos, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020056", idSubMenu3_1_3, "Complementos de Pagos Recibidos SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANBX", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.complementos_pago_recibidos, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020057", idSubMenu3_1_3, "Resumen Anual de Pagos SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANBS 1", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.resumenanual_de_pagos, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
               
                int idSubMenu3_1_4 = objMENU_BAL.CreateMenuItem("0203010058", idSubMenu3_1, "Nómina", "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020059", idSubMenu3_1_4, "Nóminas Importadas SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANFD 1", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.nominas_importadas_sat, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020060", idSubMenu3_1_4, "Recibos de Nóminas Duplicados SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANBV", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.recibo_de_nomina_duplicados, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020061", idSubMenu3_1_4, "Recibos de Nóminas Detallados SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANBW", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.recibos_nomina_detallados, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020062", idSubMenu3_1_4, "Per. y Ded. sumarizados", "Percepciones y deducciones, Busqueda Fecha Pago", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANEW", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.per_ded_sumarizados, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);

                int idSubMenu3_1_5 = objMENU_BAL.CreateMenuItem("0203010063", idSubMenu3_1, "Impuestos", "", ChkAuditaNET.m_AssemblyName);
                // Makes the same static get-or-create call that verifyDefaultReport makes, and
                // stores the returned id as the option's parameter.
                objMENU_BAL.CreateMenuOption("0203020064", idSubMenu3_1_5, "Reporte Devolución IVA SAT", "", "REPORTE", "", CLS_Reports_BAL.GetOrCreateReportedevoluciónIVASAT().ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.reporte_devolucion_iva_sar, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                // Created with the caption that the UpdateMenuOptionName call at the top of this
                // method gives to older entries under this unique name.
                objMENU_BAL.CreateMenuOption("0203020102", idSubMenu3_1_5, "Cálculo del IVA", "", "DLL", m_DefaultWinFormsDLL , "&USR &PASS ANRX", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.audit_taxes_32x32, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);

                int idSubMenu4_2 = objMENU_BAL.CreateMenuItem("0203010065", idSubMenu3, "Gerenciales", "", ChkAuditaNET.m_AssemblyName);
                int idSubMenu4_2_1 = objMENU_BAL.CreateMenuItem("0203010066", idSubMenu4_2, "Auditoría", "", ChkAuditaNET.m_AssemblyName);

                // DASHBOARD options store dashboard ids looked up by name, which is why
                // verifyDashboards runs before this method.
                objMENU_BAL.CreateMenuOption("0203020067", idSubMenu4_2_1, "Dashboard Clave Producto Servicio", "Claves de producto/servicio SAT", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_AN_ClaveProductoServicio").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.product_service, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020068", idSubMenu4_2_1, "Dashboard Usos de CFDI General", "Dashboard sobre Uso CFDI", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_AN_Uso_CFDI_General").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.cfdi_general, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020069", idSubMenu4_2_1, "Dashboard Uso de CFDI Incidencias", "Dashboard sobre Uso CFDI & Regimen Fiscal", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_AN_Uso_CFDI_Incidencias").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.cfdi_incidencias, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020070", idSubMenu4_2_1, "Dashboard CFDI Ingreso Parci...", "Resumen de Parcialidades - Ingreso", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_AN_CFDI_Parcialidades_Ingreso").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.cfdi_recibido, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020071", idSubMenu4_2_1, "Dashboard CFDI Egreso Parcia...", "Resumen de Parcialidades - Egreso", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_AN_CFDI_Parcialidades_Egreso").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.cfdi_emitido, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020072", idSubMenu4_2_1, "Dashboard Visor Detalle Ingreso", "Dashboard similar al Portal del SAT", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_Visor_Ingreso_SAT_AuditaNet").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Chart, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020073", idSubMenu4_2_1, "Dashboard Visor Versus Ingreso", "Dashboard comparativo AuditaNet vs Portal del SAT", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_Visor_General_SAT_Versus_Totalizado").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Chart, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020094", idSubMenu4_2_1, "Dashboard Monitor de VisoresSAT", "Monitor de visores del SAT", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_Visores_SAT_Monitor_Global").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Chart, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                // Removes the option with unique name 0203020095 before the next dashboard option,
                // 0203020096, is created.
                objFix.RemoveMenuOptionByEntityObject(new CLS_MenuInfo { UniqueName = "0203020095", OptionName = "Dashboard Pago Versus | VisoresSAT", ProgramCode = ChkAuditaNET.m_AssemblyName });
                objMENU_BAL.CreateMenuOption("0203020096", idSubMenu4_2_1, "Dashboard Versus - VisoresSAT", "Ingreso y egreso del regimen simplificado", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_Visores_SAT_Versus_Ingreso_Egreso").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Chart, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020097", idSubMenu4_2_1, "Dashboard Ventas con ClaveProdServ", "Ventas ClaveProdServ", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_ClaveProdServ_Ventas_General").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Chart, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020098", idSubMenu4_2_1, "Dashboard Compras con ClaveProdServ", "Compras ClaveProdServ", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_ClaveProdServ_Compras_General").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Chart, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020099", idSubMenu4_2_1, "Dashboard Ventas 80/20", "Ventas 80/20", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_ClaveProdServ_Ventas_80_20").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Chart, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020100", idSubMenu4_2_1, "Dashboard Compras 80/20", "Compras 80/20", "DASHBOARD", "", new CLS_DashboardBAL().GetId("Dashboard_ClaveProdServ_Compras_80_20").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Chart, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                int idSubMenu4_2_3 = objMENU_BAL.CreateMenuItem("0203010074", idSubMenu4_2, "CFDI", "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020075", idSubMenu4_2_3, "Reporte Empresa vs SAT Anual", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANCX", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.reporte_empresa_vs_sat_anual, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020076", idSubMenu4_2_3, "Reporte Anual Cliente/Proveedor SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAR", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.reporte_anual_clienteproveedor, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020077", idSubMenu4_2_3, "Reporte Clientes 80-20", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAS", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.client_80_20, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020078", idSubMenu4_2_3, "Reporte Proveedores 80-20", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAT", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.reporte_proveedores8020, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020079", idSubMenu4_2_3, "Reporte Ventas Anual", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAU", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.report_vent, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020080", idSubMenu4_2_3, "Reporte Compras Anual", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAV", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.reporte_compras_anual, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020081", idSubMenu4_2_3, "Reporte Ingresos vs. Egresos", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAW", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.ingr_egre, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020082", idSubMenu4_2_3, "Reporte Ventas por Producto 80-20", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAX", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.report_ven_80, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020083", idSubMenu4_2_3, "Reporte Compras por Producto 80-20", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANAY", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.report_comp_80, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("0203020084", idSubMenu4_2_3, "Reporte Anual de Productos SAT", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANBB", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.reporte_anual_productos_sat, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);

                // The subset is read by code and its Id is dereferenced, so the subset must
                // already exist. The class's own 12-argument CreateMenuOption is used, with the
                // subset Id as long description and its Title as short description.
                LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_SubsetInfo subIntRelCliente = new CLS_SubSet().GetSubSetConfiguration("Subset_Tipo_Relacion_Cliente");
                CreateMenuOption("0203020085", idSubMenu4_2_3, "Reporte Tipo Relacion - Cliente", "CFDI con tipo relacion con origen clientes", "SUBSET", "", "&USR &PASS "+ subIntRelCliente.Id.ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Reports_icon, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName, subIntRelCliente.Id.ToString(), subIntRelCliente.Title);

                LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_SubsetInfo subIntRelProveedor = new CLS_SubSet().GetSubSetConfiguration("Subset_Tipo_Relacion_Proveedor");
                CreateMenuOption("0203020086", idSubMenu4_2_3, "Reporte Tipo Relacion | Proveedor", "CFDI con tipo relacion con origen proveedores", "SUBSET", "", "&USR &PASS "+ subIntRelProveedor.Id.ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Reports_icon, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName, subIntRelProveedor.Id.ToString(), subIntRelProveedor.Title);


                int idSubMenu4_2_2 = objMENU_BAL.CreateMenuItem("0203010087", idSubMenu4_2, "Pagos", "", ChkAuditaNET.m_AssemblyName);
                /*Dashboard Pagos vs AuditaNet*/
                objMENU_BAL.CreateMenuOption("0203020088", idSubMenu4_2_2, "Dashboard Pagos vs AuditaNet", "Dashboard Pagos vs AuditaNet", "DASHBOARD", "", new CLS_DashboardBAL().GetId("eDash_PagosERPvsAuditaNET").ToString(), PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Chart, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);

                // The Nómina and Impuestos items under Gerenciales get no options in this method.
                int idSubMenu4_2_4 = objMENU_BAL.CreateMenuItem("0203010089", idSubMenu4_2, "Nómina", "", ChkAuditaNET.m_AssemblyName);
                int idSubMenu4_2_5 = objMENU_BAL.CreateMenuItem("0203010090", idSubMenu4_2, "Impuestos", "", ChkAuditaNET.m_AssemblyName);

                int idSubMenu5_2 = objMENU_BAL.CreateMenuItem("0204010091", idConfiguracion, "Procesos", "", ChkAuditaNET.m_AssemblyName);
                // Table verification launches the AuditaNET executable, not the WinForms DLL.
                objMENU_BAL.CreateMenuOption("0204020092", idSubMenu5_2, "Verificación de tablas", "", "EXE", m_DefaultAuditaNetExe, "&USR &PASS ANAE", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.verificacion_tablas, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                 /*Menu para la Actualización del Regimen Fiscal*/
                objMENU_BAL.CreateMenuOption("0204020094", idSubMenu5_2, "Actualización del Régimen Fiscal", "", "DLL", m_DefaultWinFormsDLL, "&USR &PASS ANSC RPT_CFDI_NO_HAS_REGIMEN_FISCAL", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.procesos_iniciales, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                // Gets or updates the initial task list and uses its Id both in the parameter
                // string and as the long description. SetMenuOptionInClientConfig later searches
                // menu options by that long description.
                string idLista = CreateOrUpdateInitialTaskList().ToString();
                CreateMenuOption("0204020093", idSubMenu5_2, "Procesos Iniciales", "", "LISTA", "", "&USR &PASS " + idLista, PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.procesos_iniciales, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName, idLista, "Procesos Iniciales");
                #endregion

                // RepairMenu runs after all options exist and rewrites rows that still carry a
                // specific parameter string.
                RepairMenu();
            }
            catch (Exception e)
            {
                // The rethrown exception keeps only the message, with no method-name prefix,
                // unlike most other steps.
                throw new Exception(e.Message);
            }
        }
        /// <summary>
        /// Verifica menus de Descarga, de acuerdo a la licencia del cliente
        /// </summary>
        private void verifyDownloadCenterMenu()
        {
            // Adds three download-center options under 'Descarga', but only for monitored
            // projects. Each early return leaves the menu as verifyAuditaNETMenu built it.
            try
            {
                //Verificar si la licencia está monitoreada o no
                CLS_ProjectManager_BAL objPM = new CLS_ProjectManager_BAL();

                // CONFIG.ProjectCode goes through Convert.ToInt32. A non-numeric code throws
                // FormatException, which is rethrown here and rolls back the install.
                if (!objPM.isMonitored(Convert.ToInt32(CONFIG.ProjectCode)))
                    return;

                //obtener el menu
                CLS_MenuInfo objMenuTemplate = new CLS_MenuInfo();
                objMenuTemplate.ParentId = 0;
                objMenuTemplate.ProgramCode = m_AssemblyName;
                CLS_MENU objMENU_BAL = new CLS_MENU();
                List<CLS_MenuInfo> menus = objMENU_BAL.FindBy(objMenuTemplate);
                if (menus == null || !menus.Any())
                    return;

                // Finds the 'Descarga' item by the unique name verifyAuditaNETMenu gave it. Only
                // root-level entries of this program are in the list being searched.
                CLS_MenuInfo Menu = menus.Find(x => x.UniqueName == "0202010013");
                if (Menu == null)
                    return;

                //Opciones a utilizar con la licencia seleccionada.
                int idSubMenu2_1_1 = Menu.Id;
                // Uses the fixed DefaultWinFormsDll, not the caller-derived name that the rest of
                // the menu uses.
                objMENU_BAL.CreateMenuOption("02OPOP0101", idSubMenu2_1_1, "Nueva Descarga", "", "DLL", DefaultWinFormsDll, "&USR &PASS ANSH", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.Next, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("02OPOP0102", idSubMenu2_1_1, "Monitor de Descargas", "", "DLL", DefaultWinFormsDll, "&USR &PASS ANSI", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.BO_Scheduler, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
                objMENU_BAL.CreateMenuOption("02OPOP0103", idSubMenu2_1_1, "Cuadre Diario", "", "DLL", DefaultWinFormsDll, "&USR &PASS ANRO", PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.DayView_32x32, System.Drawing.Imaging.ImageFormat.Png), "", ChkAuditaNET.m_AssemblyName);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Repara el menu de acuerdo a la licencia seleccionada
        /// </summary>
        private void RepairMenu()
        {
            try
            {
                //ID del item a modificar
                StringBuilder strQuery = new StringBuilder();

                // For rows with program code 'Auditanet', rewrites every option whose parameter
                // string is exactly '&USR &PASS GAW 1' so it launches AuditaNET.exe with the ANFD
                // code. Rewritten rows no longer match, so repeated installs change nothing.
                strQuery.AppendLine("update dbDBFILE01 set PARAM01='&USR &PASS ANFD 1', ARCHIVO01='AuditaNET.exe' where PARAM01='&USR &PASS GAW 1' and ProgramCode='Auditanet'");

                // Runs on CONFIG.EstuderConnectionString through SqlHelper, like RequiredColumns.
                SqlHelper.ExecuteNonQuery(strQuery.ToString(), CONFIG.EstuderConnectionString);

            }
            catch (Exception e)
            {
                throw new Exception(string.Format("RepairMenu: {0}", e.Message));
            }
        }

        /// <summary>
        /// Carga la lógica para instalar el ribbon de AuditaNET, con sus respectivas páginas, grupos y botones
        /// </summary>
        private void verifyAuditaNETRibbon()
        {
            // Adds the AuditaNET ribbon page with two button groups. The whole step is skipped
            // when CONFIG.LicenseSerial equals the fixed serial in the condition.
            CLS_RibbonConfiguration objRibbon = new CLS_RibbonConfiguration();
            try
            {
                if (LORVAVEX.PROCNASA.GLOBAL.CONFIG.LicenseSerial != "GRUP-OXIG-NUX0-0000")
                {
                    // The page caption and its program code are both m_AssemblyName. The returned
                    // page id is used for every group call below.
                    int RibbonPageId = objRibbon.RibbonAddPage(m_AssemblyName, m_AssemblyName);
                    objRibbon.RibbonFixGroupProgramCode(RibbonPageId, m_AssemblyName);
                    // Groups named 'Básico' and 'Configuración' are removed from this page before
                    // the current groups are added.
                    objRibbon.RibbonCleanObsoleteGroup(RibbonPageId, "Básico", m_AssemblyName);
                    objRibbon.RibbonCleanObsoleteGroup(RibbonPageId, "Configuración", m_AssemblyName);

                    #region (Descarga Masiva) Add Ribbon Butons
                    // 'Descarga' is added at position 0 and 'Reportes' at position 1 on the same
                    // page.
                    int RibbonGroupId = objRibbon.RibbonAddGroup(RibbonPageId, 0, "Descarga", m_AssemblyName);

                    List<string> lstItems = new List<string>();
                    CLS_ProjectManager_BAL objProjectManager_BAL = new CLS_ProjectManager_BAL();
                    // Monitored projects get the buttons named after the download-center options
                    // from verifyDownloadCenterMenu. Other projects get the metadata-analysis and
                    // bulk-import buttons. 'Envio de Solicitud' is in both lists.
                    if (objProjectManager_BAL.isMonitored(Convert.ToInt32(CONFIG.ProjectCode)))
                    {
                        lstItems.Add("Nueva Descarga");
                        lstItems.Add("Monitor de Descargas");
                        lstItems.Add("Cuadre Diario");
                        lstItems.Add("Envio de Solicitud");
                    }
                    else
                    {
                        lstItems.Add("Analisis Metadatos vs Descargados");
                        lstItems.Add("Importación <2000 SAT");
                        lstItems.Add("Envio de Solicitud");
                    }

                    // Items are added from the list, then items missing from it are removed. A
                    // project that switches between monitored and not monitored therefore gets the
                    // other set of buttons on the next install.
                    objRibbon.RibbonAddItems(RibbonGroupId, lstItems, ChkAuditaNET.m_AssemblyName);
                    objRibbon.RibbonRemoveMissingItems(RibbonGroupId, lstItems);

                    #endregion

                    #region (Reportes) Add Ribbon Butons
                    RibbonGroupId = objRibbon.RibbonAddGroup(RibbonPageId, 1, "Reportes", m_AssemblyName);

                    lstItems = new List<string>();
                    lstItems.Add("Auditar");
                    lstItems.Add("Comprobantes Importados SAT");
                    lstItems.Add("Resumen Anual SAT");
                    lstItems.Add("Resumen Anual de Pagos SAT");
                    // Matches the caption created for unique name 0203020102 in
                    // verifyAuditaNETMenu.
                    lstItems.Add("Cálculo del IVA");

                    objRibbon.RibbonAddItems(RibbonGroupId, lstItems, ChkAuditaNET.m_AssemblyName);
                    objRibbon.RibbonRemoveMissingItems(RibbonGroupId, lstItems);
                    #endregion

                    objRibbon.RibbonRemoveEmptyGroups(RibbonPageId);// elimina los grupos que hayan quedado sin items.
                }
            }
            catch (Exception e)
            { throw new Exception(e.Message); }

        }

        /// <summary>
        /// Carga la lógica para instalar la imagen de fondo AuditaNET en base a las preferencias del cliente.
        /// </summary>
        /// <returns></returns>
        private bool InstallBackgroundImage()
        {
            // The file name is resolved against Environment.CurrentDirectory, so the image is
            // written to whatever directory is current when the install runs.
            string fileName = "auditanetBackgroundv001.png";
            string fullpath = Path.Combine(Environment.CurrentDirectory, fileName);
            CLS_ClientConfiguration objClientConfiguration = new CLS_ClientConfiguration();
            CLS_EstuderConfigurationInfo objConfig = objClientConfiguration.GetConfig();
            // Set to true only when the stored image name contains one of the names in oldImages.
            bool replaceImage = false;
            // With no stored configuration, the theme and image-name checks are skipped. The file
            // is still written if missing and then installed.
            if (objConfig != null)
            {
                string[] oldImages = new string[] { "minetra.jpg", "auditanetBackground.png" };
                // An empty or 'Basic' theme is replaced with the fixed theme name and saved right
                // away, independent of the image decision.
                if (string.IsNullOrWhiteSpace(objConfig.Theme) || objConfig.Theme.Equals("Basic"))
                {
                    objConfig.Theme = "Office 2019 White";
                    objClientConfiguration.Save(objConfig);
                }
                foreach (string oldImage in oldImages)
                {
                    // A substring match is used, so a full path also matches. Example: ImageName
                    // "C:\img\minetra.jpg" contains "minetra.jpg" and forces a rewrite.
                    if (!string.IsNullOrWhiteSpace(objConfig.ImageName) && objConfig.ImageName.Contains(oldImage))
                    {
                        replaceImage = true;
                        break;
                    }
                }
            }
            // The resource image is written when the file is missing or a listed name matched.
            // Otherwise an existing file is left as it is.
            if (!File.Exists(fullpath) || replaceImage)
            {
                byte[] Image = PROCNASA.BusinessLayer.CLS_Image.ConvertImageToByteArray(Properties.Resources.auditanetBackground, System.Drawing.Imaging.ImageFormat.Png);
                PROCNASA.BusinessLayer.CLS_FileAccess.WriteFile(fullpath, Image);
            }
            // The path is installed only if the file exists after the write attempt.
            if (File.Exists(fullpath))
            {
                objClientConfiguration.InstallBackgroundImage(fullpath);
            }
            // Always returns true. Failures surface as exceptions instead.
            return true;
        }

        /// <summary>
        /// Carga la lógica para verificar los reportes predeterminados.
        /// </summary>
        private void verifyDefaultReport()
        {
            // Creates print formats, reports, cubes and reports based on stored procedures. The
            // menu and dashboard steps later look several of these up by name.
            CLS_gMaestraSAT_BAL gMaestraBAL = new CLS_gMaestraSAT_BAL();
            CLS_gComproanteSAT_BAL gComproanteBAL = new CLS_gComproanteSAT_BAL();
            // Default print formats are set up for both the SAT and Guardata voucher classes and
            // both receipt classes below.
            gComproanteBAL.GetOrCreateDefaultFormatPrint();

            /*----Comprobantes----*/
            Satelites.Guardata.Core.BusinessLayer.CLS_gComprobanteBAL obgComprobanteBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_gComprobanteBAL();
            obgComprobanteBAL.GetOrCreateDefaultFormatPrint();

            CLS_ReciboSAT_BAL reciboBAL = new CLS_ReciboSAT_BAL();
            reciboBAL.GetOrCreateDefaultFormatPrint();

            Satelites.Guardata.Core.BusinessLayer.CLS_ReciboBAL objReciboBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_ReciboBAL();
            objReciboBAL.GetOrCreateDefaultFormatPrint();

            #region ReportesBAL
            CLS_Reports_BAL repBal = new CLS_Reports_BAL();

            repBal.getOrCreateReportProducts();
            // The same value 1 is passed as the first argument to every gMaestra report builder in
            // this method.
            const int id = 1;
            repBal.CreateProductsCube();
            repBal.GetOrCreateResumenMensual();
            repBal.GetOrCreateResumenAnual();  
            repBal.GetOrCreateResumenAnualPagos();  
            repBal.GetOrCreateResumenAnualPagos2();  
            repBal.GetOrCreateReporteAuditoria();
            repBal.getOrCreateReportComparativoClient();
            repBal.getOrCreateReportComparativoSupplier();
            repBal.GetOrCreateUpdatePaymentId();
            repBal.GetOrCreateReporteAuditoria2();
            repBal.GetOrCreateResumenMensualCancelados();
            repBal.GetOrCreateBusquedaAvanzada();
            repBal.GetOrCreateBusquedaAvanzadaGuardata();
            repBal.GetOrCreateBusquedaAvanzadaMejorada();
            repBal.GetOrCreateBusquedaAvanzadaMejoradaGuardata();
            repBal.GetOrCreateResumenBusquedaAvanzadaMejorada();
            repBal.GetOrCreateResumenBusquedaAvanzadaMejoradaGuardata();
            repBal.GetOrCreateAutoayudaBusquedaAvanzadaMejoradaSAT();
            repBal.GetOrCreateAutoayudaBusquedaAvanzadaMejorada();
           
            
            /*GENERA REPORTES CON PROCEDIMIENTOS ALMACENADOS*/
            Satelites.Guardata.Core.BusinessLayer.CLS_gMaestraBAL objMaestraBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_gMaestraBAL();
            objMaestraBAL.GetOrCreateGetGenericPayments(id);
            

            //Nuevos reportes por procedimientos almacenados para auditoria de proveedores/clientes estandarizada.
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CLS_gMaestraSATFieldNames gMaestraSATFieldNames = new EntityObjects.CLS_gMaestraSATFieldNames();
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CLS_gComprobanteSATFieldNames gGomprobanteSATFieldName = new EntityObjects.CLS_gComprobanteSATFieldNames();
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CLS_gComprobanteDetalleSATFieldNames gComprobanteDetalleSATFieldName = new EntityObjects.CLS_gComprobanteDetalleSATFieldNames();
            EntityObjects.CLS_RecbioSATFieldNames gRecbioSATFieldName = new EntityObjects.CLS_RecbioSATFieldNames();
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Pagos.CLS_PagoSATFieldsName pagoSATFieldsName = new EntityObjects.Complementos.Pagos.CLS_PagoSATFieldsName();
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Pagos.CLS_DoctoRelacionadoSATFieldsName doctoRelacionadoSATFieldsName = new EntityObjects.Complementos.Pagos.CLS_DoctoRelacionadoSATFieldsName();

            objMaestraBAL.GetOrCreateGetGenericRecibosDuplicados(id, gMaestraSATFieldNames, gGomprobanteSATFieldName, gRecbioSATFieldName);
            objMaestraBAL.GetOrCreateGetGenericGetNominaExcel(id, gMaestraSATFieldNames, gGomprobanteSATFieldName, gRecbioSATFieldName);
            // Each generic payments report is built twice, once for 'Proveedores' and once for
            // 'Clientes', the same texts verifyDefaultSubsets uses for its payment subsets.
            objMaestraBAL.GetOrCreateGenericPagosProveedoresClientes(id, "Proveedores", gMaestraSATFieldNames, pagoSATFieldsName, doctoRelacionadoSATFieldsName);
            objMaestraBAL.GetOrCreateGenericPagosProveedoresClientes(id, "Clientes", gMaestraSATFieldNames, pagoSATFieldsName, doctoRelacionadoSATFieldsName);
            objMaestraBAL.GerCreateGenericComprobantes(id, gMaestraSATFieldNames, gGomprobanteSATFieldName);
            repBal.GetOrCreateReporteAuditoria3();
            objMaestraBAL.GetOrCreateGetReporteFacturasDetallado(id, gMaestraSATFieldNames, gGomprobanteSATFieldName, gComprobanteDetalleSATFieldName);
            objMaestraBAL.GetOrCreateGetReporteFacturasResumen(id, gMaestraSATFieldNames, gGomprobanteSATFieldName);
            objMaestraBAL.GetOrCreateGetReporteGetVentasCliente_100(id, gMaestraSATFieldNames, gGomprobanteSATFieldName);
            objMaestraBAL.GetOrCreateGetReporteGetComprasProveedor_100(id, gMaestraSATFieldNames, gGomprobanteSATFieldName);
            objMaestraBAL.GetOrCreateGetReporteGetComprasProducto_100(id, gMaestraSATFieldNames, gGomprobanteSATFieldName, gComprobanteDetalleSATFieldName);
            objMaestraBAL.GetOrCreateGetReporteGetVentasProducto_100(id, gMaestraSATFieldNames);
            objMaestraBAL.GetOrCreateGetReporteGetFacturasDuplicadas(id, gMaestraSATFieldNames);
            objMaestraBAL.GetOrCreateGetReporteVentasAnualGeneric(id, gMaestraSATFieldNames, gGomprobanteSATFieldName);
            objMaestraBAL.GetOrCreateGetReporteComprasAnualGeneric(id, gMaestraSATFieldNames, gGomprobanteSATFieldName);
            objMaestraBAL.GetOrCreateReportVentasCliente8020Generic(id, gMaestraSATFieldNames);
            objMaestraBAL.GetOrCreateReportComprasProveedores8020Generic(id, gMaestraSATFieldNames, gGomprobanteSATFieldName);
            objMaestraBAL.GetOrCreateReportComprasProductos8020Generic(id, gMaestraSATFieldNames, gGomprobanteSATFieldName, gComprobanteDetalleSATFieldName);
            objMaestraBAL.GetOrCreateReportIngresosVsEgresosGeneric(id);
            objMaestraBAL.GetOrCreateReportVentasProducto8020Generic(id, gMaestraSATFieldNames, gComprobanteDetalleSATFieldName);
            // Returns the report id. Only a positive id leads to the help update below; zero or
            // negative skips it.
            int idInversoProductos = objMaestraBAL.GetOrCreateReportProductsAnual2Generic(id, gMaestraSATFieldNames, gGomprobanteSATFieldName, gComprobanteDetalleSATFieldName);
            /*-----*/
            #region Actualización Inversos
            if (idInversoProductos> 0)
            {
                CLS_ReportBAL objReportBAL = new CLS_ReportBAL();
                // Loads the report's parameters and picks the one whose filter name is @ORIGEN,
                // compared case-insensitively in the current culture.
                List<CLS_ReportQuestionInfo> reportQuestionInfos = objReportBAL.GetReportVariables(idInversoProductos);
                if (reportQuestionInfos != null && reportQuestionInfos.Count > 0)
                {
                    CLS_ReportQuestionInfo reportQuestionInfo = reportQuestionInfos.Find(x => x.FilterName.Equals("@ORIGEN", StringComparison.CurrentCultureIgnoreCase));
                    if (reportQuestionInfo != null)
                    {
                        // Looks up the help by its fixed name and assigns its id to that question
                        // through the fixes DAL.
                        int idHelp = new CLS_HELP().GetHelpId("AYUDA-gOrigenFiltradoSinNomina");
                        CLS_Fixes_DAL fixesDAL = new CLS_Fixes_DAL();
                        fixesDAL.UpdateQuestionHelp(reportQuestionInfo.Id,idHelp);
                    }
                }
            }
            #endregion
            objMaestraBAL.GetCreateClientSupplierCube(id, gMaestraSATFieldNames);
            objMaestraBAL.GetOrCreateReportDashBoardEmpresasVsSATAnual();
            objMaestraBAL.GetOrCreateGenericFacturasPagosProveedoresClientes(id, "Proveedores", gMaestraSATFieldNames, pagoSATFieldsName, doctoRelacionadoSATFieldsName);
            objMaestraBAL.GetOrCreateGenericFacturasPagosProveedoresClientes(id, "Clientes", gMaestraSATFieldNames, pagoSATFieldsName, doctoRelacionadoSATFieldsName);
            gMaestraBAL.CreateReportComprobantes_de_Pago();
            repBal.GetOrCreateReporteAuditoriaFenreVik();
            repBal.GetOrCreateReporteComprobantesDetalladoSAT();
            repBal.GetOrCreateReporteAuditoriaNomina();
            repBal.GetOrCreateReporteAuditoriaConImpuestos();
            reciboBAL.GetOrCreateReportReporteNominasImportadasSAT();

            /*----------------------------Reportes de Pagos en ERP--------*/
            CLS_PagoConciliado_BAL objBAL = new CLS_PagoConciliado_BAL();
            // ERP payment reports follow for reconciled payments, payments not issued, RFC status
            // and complementary invoices not issued.
            objBAL.GetOrCreateReportPagosERPConciliados();
            objBAL.GetOrCreateReportPagosERPNoEmitidos();
            objBAL.GetOrCreateReportPagosERPEstatusRFC();

            objBAL.GetOrCreateReportFacturasERPNoEmitidosComplementarios();
            /*----------------------------código del reporte de Cálculo Diesel--------*/
            CLS_CuotaDiesel_BAL objDieselBAL = new CLS_CuotaDiesel_BAL();
            CLS_CuotaAnualDiesel_BAL objAnualDieselBAL = new CLS_CuotaAnualDiesel_BAL();
            // The diesel calculation reports are built per period type: the quota class builds one
            // and the annual quota class the other.
            objDieselBAL.GetOrCreateReportCalculoDiesel();
            objAnualDieselBAL.GetOrCreateReportCalculoDieselAnual();

            //Reporte de devolución de IVA SAT
            CLS_Reports_BAL.GetOrCreateReportedevoluciónIVASAT();

            /*----------------Reporte de catalogo de cuenta------*/
            CLS_CatalogoCuenta_BAL objCatalogoCuentaBAL = new CLS_CatalogoCuenta_BAL();
            objCatalogoCuentaBAL.GetOrCreateReportCatalogoCuenta();

            CLS_BalanzaComprobacion_BAL objBalanzaComprabacionBAL = new CLS_BalanzaComprobacion_BAL();
            objBalanzaComprabacionBAL.GetOrCreateReportBalanzaComprobacion();

            //Reporte de análisis CFDI descargados vs metadatos SAT
            repBal.GetOrCreateReportAnalisisDescargadoSAT();

            /*Se agregan cubos para los dashboards general*/
            repBal.GetOrCreateReportDashboardCFDIParcialidades();
            repBal.GetOrCreateReportDashboardUsoCFDI();
            repBal.GetOrCreateReporteDashBoardReporteClaveProductoServicio();
            repBal.GetOrCreateGroupReportsDashboardVisorSAT();
            repBal.GetOrCreateReportDashboardPagosERPvsAuditaNET(); /*Se crea reporte para Dashboard Pagos vs AuditaNet*/

            #region Generación de Cubos de Seguimiento de Relación
            repBal.GetOrCreateProcedureTipoRelacionMainCommon();
            repBal.GetOrCreateProcedureTipoRelacionDetCommon();
            // The two common tipo-relación procedures are created and executed before the four
            // report variants are built: main and detail, each for proveedores and clientes.
            repBal.ExecuteProceduresTipoRelacion();

            repBal.GetOrCreateReportTipoRelacionSAT("main","proveedores");
            repBal.GetOrCreateReportTipoRelacionSAT("detail",
                "proveedores");

            repBal.GetOrCreateReportTipoRelacionSAT("main", "clientes");
            repBal.GetOrCreateReportTipoRelacionSAT("detail", "clientes");
            #endregion
            
            #region Visores SAT

            // The viewer reports follow: the group of viewer dashboard reports, a metadata report
            // and sales/purchases summaries by RFC, federal entity and product description.
            repBal.CreateGroupReportsDashboardVisoresSAT();
            repBal.GetOrCreateReportgMetadatosForVisorSAT();
            repBal.GetOrCreateReportVentasCompras();
            repBal.GetOrCreateReportVentasComprasResumenRFCRazones();
            repBal.GetOrCreateReportVentasComprasResumenEntidadesFederativas();
            repBal.GetOrCreateReportVentasComprasResumenDescripcionProdServ();

            /*----------------Reportes de Impuestos------*/
            repBal.GetOrCreateReportImpuestosLocales();
            repBal.GetOrCreateReportImpuestosSAT();


            CLS_IVA_BAL objIVA_BAL = new CLS_IVA_BAL();
            // Stored IVA tables are dropped before the IVA report builders below run.
            objIVA_BAL.DropStoredTables();
           
            repBal.GetOrCreateReportIVAMaster();
            repBal.GetOrCreateReportSummaryPerMonth();
            repBal.GetOrCreateReportDetailPerTaxes();
            repBal.GetOrCreateReportDetailPerCFDI();
            repBal.GetOrCreateReportIVADetailCFDIStructure();

            //IVA Diot
            repBal.GetOrCreateReportSummaryPerMonthGroup();
            repBal.GetOrCreateReportDetailPerTaxesGroup();
            
            /*---------------------
            Reporte CFDI sin Regimen Fiscal
            --------------------*/
            repBal.GetOrCreateReportCFDINoHasRegimenFiscal();

            #endregion
            #endregion

        }

        /// <summary>
        /// Carga la lógica para verificar que existan los dashboards.
        /// </summary>
        private void verifyDashboards()
        {
            // The dashboard builders come in pairs per side: Clientes/Proveedores for partial
            // payments and for purchases/sales, and '1'/'2' for CFDI use.
            CLS_DashboardDefaultBAL objBAL = new CLS_DashboardDefaultBAL();
            objBAL.GetOrCreateDashCFDIParcialidades("Clientes");
            objBAL.GetOrCreateDashCFDIParcialidades("Proveedores");

            objBAL.GetOrCreateDashUsoCFDI("1");
            objBAL.GetOrCreateDashUsoCFDI("2");

            objBAL.GetOrCreateIngresosxClaveProductoServicio();
            // The Visor and Visores variants each get their own dashboard group and process group.
            objBAL.CreateGroupDashboardsVisorSAT();
            objBAL.CreateGroupProcessesDashboardsVisorSAT();

            objBAL.GetOrCreateDashboardPagosERPvsAuditaNET(); /*Creación de Dashboard Pagos vs AuditaNet*/

            objBAL.CreateGroupDashboardsVisoresSAT();
            objBAL.CreateGroupProcessesDashboardsVisoresSAT();

            #region Dashboards compras y ventas   
            objBAL.GetOrCreateDashboardComprasVentas("CLIENTES");
            objBAL.GetOrCreateDashboardComprasVentas8020("CLIENTES");
            objBAL.GetOrCreateDashboardComprasVentas("PROVEEDORES");
            objBAL.GetOrCreateDashboardComprasVentas8020("PROVEEDORES");
            #endregion
            #region Dashboards de IVA
            // The IVA dashboards follow, with monthly summary and per-tax detail, and the same
            // pair again in grouped form.
            objBAL.GetOrCreateDashboardIVASummaryPerMonth();
            objBAL.GetOrCreateDashboardIVADetailPerTaxes();

            //IVA Diot
            objBAL.GetOrCreateDashboardIVASummaryPerMonthGroup();
            objBAL.GetOrCreateDashboardIVADetailPerTaxesGroup();
            #endregion

            CLS_CuotaAnualDiesel_BAL objCuotaAnualDieselBAL = new CLS_CuotaAnualDiesel_BAL();
        }
        /// <summary>
        /// Carga la lógica para verificar los procedimientos almacenados predeterminados.
        /// </summary>
        private void verifyDefaultStoredProcedures()
        {
            // ExecuteAssemblyBookStructure calls this twice: once after verifyDefaultIntegrador,
            // and again after the gComprobanteENC alteration. Every check here runs on both
            // passes.
            CLS_ReciboSAT_BAL reciboBAL = new CLS_ReciboSAT_BAL();
            reciboBAL.VerifyDefaultStored();

            Satelites.Guardata.Core.BusinessLayer.CLS_ReciboBAL objReciboBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_ReciboBAL();
            objReciboBAL.VerifyDefaultStored();

            CLS_Reports_BAL objRptBAL = new CLS_Reports_BAL();
            objRptBAL.VerifyDefaultProcedures();

            // ERP payment procedures follow: the default procedure plus comparison, SAT payments,
            // payments not issued, complementary invoices, annual summary and executive views.
            CLS_PagosERP_BAL objMPagos = new CLS_PagosERP_BAL();
            objMPagos.VerifyDefaultStored();
            objMPagos.VerifyStoredProcedureComparativa();
            objMPagos.VerifyStoredProcedurePagosSAT();
            objMPagos.VerifyStoredProcedurePagosERPNoEmitidos();

            objMPagos.VerifyStoredProcedureFacturasNoEmitidosComplementarios();
            objMPagos.VerifyStoredProcedureResumidoAnualPagos();
            objMPagos.VerifyStoredProcedureERPPagosEjecutivo();

            CLS_PagoConciliado_BAL objPagoKeepSC = new CLS_PagoConciliado_BAL();
            // The reconciliation procedures for payments and for partial payments are checked
            // before the gMaestra procedure changes below.
            objPagoKeepSC.VerifyStoredProcedureConciliacionPagosSAT();
            objPagoKeepSC.VerifyStoredProcedureConciliacionPagosParcialidadSAT();

            /*Se validan los StoreProcedure*/
            objPagoKeepSC.verifyDefaultStoredProcedures();   /* Modifica Stored Procedure ...gMaestra                    */
            CLS_gMaestraSAT_BAL objgMaestraBAL = new CLS_gMaestraSAT_BAL();
            objgMaestraBAL.VerifyStoredProcedureComprobantesSAT(); /* Modifica Stored Procedure SAT::gMaestraSAT & El Stored Procedure definido toda la lógica correspondiente a la conciliación para Pagos */

            CLS_dbMetadatos_DAL objMetadatosSAT = new CLS_dbMetadatos_DAL("");
            // The bulk-insert procedure for metadata. On the first pass it is checked before
            // CLS_dbMetadatos_DAL.CreateTable runs in the install; on the second pass, after it.
            objMetadatosSAT.VerifyStoredProcedureBULKINSERTTOTABLES();

            CLS_DefaultProceduresBAL objDefaultProceduresBAL = new CLS_DefaultProceduresBAL();
            // The viewer procedures are created last, through the default-procedures class.
            objDefaultProceduresBAL.CreateProceduresVisoresSAT();
        }

        /// <summary>
        /// Carga la lógica para verificar las funciones predeterminadas.
        /// </summary>
        private void verifyDefaultFunctions()
        {
            // Function definitions come from the Guardata receipt and gMaestra classes. This runs
            // after the first stored-procedure pass and before DataBaseFixes creates the generic
            // SQL functions.
            Satelites.Guardata.Core.BusinessLayer.CLS_ReciboBAL objReciboBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_ReciboBAL();
            objReciboBAL.VerifyDefaultFunctions();

            LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer.CLS_gMaestraBAL objgMaestraBAL = new Satelites.Guardata.Core.BusinessLayer.CLS_gMaestraBAL();
            objgMaestraBAL.VerifyDefaultFunctions();
        }

        /// <summary>
        /// Ejecuta el script de ajuste de NUM_DOC sobre gMaestraSAT.
        /// </summary>
        private void AltergMaestraSATNUM_DOCs()
        {
            try
            {
                // Runs the script resource against CONFIG.CONN_STRING_BOOK with 3600 as the third
                // argument. Any exception is discarded, so the caller never learns of a failure.
                SqlHelper.ExecuteNonQuery(Properties.Resources.script_gMaestraSAT_NUM_DOCs, CONFIG.CONN_STRING_BOOK, 3600);
            }
            catch
            { }
        }

        /// <summary>
        /// Carga la lógica para activar el nuevo emulador del browser web para versiones IE superiores o iguales a la 10 o 11.
        /// </summary>
        /// <returns></returns>
        private bool FixIEBrowserEmulator()
        {
            // Opens the per-user FEATURE_BROWSER_EMULATION key for writing, and creates it when
            // absent. Because it lives under HKEY_CURRENT_USER, no machine-wide key is touched.
            RegistryKey objRegistryKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", true);
            if (objRegistryKey == null)
            {
                objRegistryKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION");
            }
            // The value name is GetAssemblyName() plus '.exe', so it comes from the resource
            // program name, not from m_DefaultAuditaNetExe. The string is converted to a 32-bit
            // integer because the kind is DWord; a non-numeric string would throw.
            objRegistryKey.SetValue(string.Format("{0}.exe", GetAssemblyName()), "9000", RegistryValueKind.DWord);
            objRegistryKey.Close();
            // There is no catch: a registry exception escapes to ExecuteAssemblyBookStructure and
            // causes the rollback. When the method does return, it returns true.
            return true;
        }

        /// <summary>
        /// Carga la lógica para agregar una alta en el registro para el tipo de contenido 'application/json'.
        /// </summary>
        /// <returns></returns>
        private bool AddJSONReadRegistryKey()
        {
            // Writes under HKEY_CLASSES_ROOT. Any exception, such as a denied write, returns false
            // instead of stopping the install.
            try
            {
                RegistryKey objRegistryKey = Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type\application/json", true);
                if (objRegistryKey == null)
                {
                    // GetValue reads a value on the root key itself, not a subkey. When it returns
                    // null, the subkey is created.
                    objRegistryKey = (Microsoft.Win32.RegistryKey)Registry.ClassesRoot.GetValue(@"MIME\Database\Content Type\application/json", null);
                    if (objRegistryKey == null)
                        objRegistryKey = Registry.ClassesRoot.CreateSubKey(@"MIME\Database\Content Type\application/json");
                }

                if (objRegistryKey != null)
                {
                    // Writes both values exactly as given in the code, then closes the key.
                    objRegistryKey.SetValue("CLSID", "{25336920-03F9-11cf-8FD0-00AA00686F13}", RegistryValueKind.String);
                    objRegistryKey.SetValue("Encoding", new byte[] { 0x08, 0x00, 0x00, 0x00 }, RegistryValueKind.Binary);
                    objRegistryKey.Close();
                    return true;
                }
                // Reached only when no key could be opened or created.
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Carga la lógica que crea los índices requeridos en las tablas.
        /// </summary>
        private void CreaIndicesATablas()
        {
            // Shows its own wait form, updates the text between index builds, and closes it in
            // finally. Later install steps therefore run with the form closed unless they reopen
            // it.
            try
            {
                SplashScreenManager.ShowForm(new Form(), typeof(WaitForm1), true, true, false);
                if(SplashScreenManager.Default != null)
                { 
                    if (!SplashScreenManager.Default.IsSplashFormVisible)
                    {
                        SplashScreenManager.Default.ShowWaitForm();
                    }
                    SplashScreenManager.Default.SetWaitFormDescription("Creando los índices para las tablas...");
                }

                /*************** INDEX PARA gMaestraSAT *******************/
                CLS_gComproanteSAT_BAL objComprobante = new CLS_gComproanteSAT_BAL();
                // The voucher indexes follow: the gMaestra id index, then the related-CFDI index.
                objComprobante.CreateIdgMaestraIndex();
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.Default.SetWaitFormDescription("Creando indice relacion NC...");
                }
                objComprobante.CreateIndexComprobanteCFDIRelacionado();

                CLS_ReciboSAT_BAL objRecibo = new CLS_ReciboSAT_BAL();
                // Two receipt indexes are created, on the voucher id and on the payroll key.
                objRecibo.CreateIdComprobanteIndex();
                objRecibo.CreateClaveNominaIndex();

                CLS_gMaestraSAT_BAL objMaestraINDEX = new CLS_gMaestraSAT_BAL();
                /*****************************************************/

                /***************  INDEX PARA PRODUCTOS ******************/
                LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.DefaultBooks.CLS_ProductBAL iBookProduct = new CoreFoundation.eBOOK.BusinessLayer.DefaultBooks.CLS_ProductBAL();
                // The four gMaestraSAT indexes run in sequence, each after its progress text is
                // updated.
                objMaestraINDEX.CreateAnioMesOrigenIndex();
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.Default.SetWaitFormDescription("Creando el índice para Resumen Anual...");
                }
                objMaestraINDEX.CreateResumenAnualIndex();
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.Default.SetWaitFormDescription("Creando el índice para Comprobantes Importados...");
                }
                objMaestraINDEX.CreateComprobantesImportadosIndex();
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.Default.SetWaitFormDescription("Creando el índice para Comprobantes Con Pago...");
                }
                objMaestraINDEX.CreateComprobantesConPagoIndex();
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.Default.SetWaitFormDescription("Creando el índice para Productos...");
                }
                // The product index is created through the core product class, with
                // CONFIG.CONN_STRING_BOOK passed explicitly.
                iBookProduct.CreateIndexProductosNUM_DOCAndClave(CONFIG.CONN_STRING_BOOK);
                /*****************************************************/

                /*******************INDEX CLAVE PRODUCTO/SERVICIO ****************/
                CLS_CFDIClaveProdServBAL objClaveProdServ = new CLS_CFDIClaveProdServBAL();
                objClaveProdServ.CreateClaveProductoServicioIndex();
                /*****************************************************/
            }//END TRY
            catch (Exception ex)
            { throw ex; }
            finally
            {
                // Runs whether or not an index step threw, so the wait form is closed before the
                // exception reaches ExecuteAssemblyBookStructure.
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.Default.CloseWaitForm();
                }

            }
        }

        /// <summary>
        /// Carga la logica para verificar que se agregen las columnas requeridas en las tablas.
        /// </summary>
        private void VerifyFields()
        {
            // Column checks run for voucher detail, foreign-trade complement and payment
            // complement, in that order.
            CLS_gComproanteSAT_BAL objgComprobanteBAL = new CLS_gComproanteSAT_BAL();
            objgComprobanteBAL.VerifyDetailFields();

            CLS_ComercioExteriorSAT_BAL objComercioExterior_BAL = new CLS_ComercioExteriorSAT_BAL();
            objComercioExterior_BAL.VerifyFieldsComercioExterior();

            CLS_ComplementosPagosSATBAL objComplementoPagosBAL = new CLS_ComplementosPagosSATBAL();
            objComplementoPagosBAL.AlterFieldsPagos();
         }

        /// <summary>
        /// Carga la lógica para verificar la existancia de la tarea que se va a ejecutar al iniciar la aplicación.
        /// </summary>
        /// <returns></returns>
        private int CreateOrUpdateInitialTaskList()
        {
            // Maintains a silent task list with code 'InitialProcesses'. It holds the client's
            // configured startup menu option and an AuditaNET.exe item, and is saved only when it
            // is new or an item was added.
            try
            {
                CLS_TaskList objTaskListBAL = new CLS_TaskList();
                CLS_TaskListInfo taskListInfo = new CLS_TaskListInfo();
                taskListInfo.Code = "InitialProcesses";
                // Searches by Code only. When a match is found, the first one is reloaded by Id so
                // its ListDetail items come with it.
                List<CLS_TaskListInfo> lstTaskList = objTaskListBAL.FindBy(taskListInfo);
                if (lstTaskList != null && lstTaskList.Count > 0)
                {
                    objTaskListBAL = new CLS_TaskList(lstTaskList[0].Id);
                }

                // Makes sure the Find and Add calls below never run on a null list.
                if (objTaskListBAL.ListDetail == null)
                {
                    objTaskListBAL.ListDetail = new List<CLS_TaskItemInfo>();
                }

                // Code, name, description and silent mode are set on every call, but they are
                // stored only when the save path at the end is taken.
                objTaskListBAL.Code = taskListInfo.Code;
                objTaskListBAL.Name = "Procesos Iniciales";
                objTaskListBAL.Description = "Lista de procesos que serán ejecutados al inicializar Minetra.";
                objTaskListBAL.IsSilenceMode = true;

                bool flagClear = false;
                CLS_ClientConfiguration objClientConfigurationBAL = new CLS_ClientConfiguration();
                // The client configuration's option type id is used as a menu option id. A value
                // of 0 or less skips this block.
                int optTypeId = objClientConfigurationBAL.GetOptionType();
                CLS_OptionType objOptionTypeBAL = new CLS_OptionType();
                // The id of the EXE option type. It decides which fields of the menu option become
                // the task item's parameter and description.
                int AppType_ID = objOptionTypeBAL.GetId("EXE");
                if (optTypeId > 0)
                {
                    CLS_TaskItemInfo menuTaskItem = new CLS_TaskItemInfo();
                    CLS_MENU_FILE objMenuFileBAL = new CLS_MENU_FILE();
                    CLS_MenuOptionInfo objMenuOption = objMenuFileBAL.GetMenuOption(optTypeId);
                    menuTaskItem = new CLS_TaskItemInfo();
                    menuTaskItem.ItemTypeId = objMenuOption.ItemType;
                    // EXE options keep Parameters and FileFullPath; any other type keeps
                    // LongDescription and ShortDescription. Example: the LISTA option created in
                    // verifyAuditaNETMenu has ShortDescription 'Procesos Iniciales' and
                    // LongDescription equal to this list's Id.
                    menuTaskItem.ItemParam = menuTaskItem.ItemTypeId == AppType_ID ? objMenuOption.Parameters : objMenuOption.LongDescription;
                    menuTaskItem.ItemDescription = menuTaskItem.ItemTypeId == AppType_ID ? objMenuOption.FileFullPath : objMenuOption.ShortDescription;
                    int TaskList_ID = objOptionTypeBAL.GetId("LISTA");
                    // Rejects the option when its description equals the list name, its parameter
                    // equals the list Id, or its type is LISTA, so the list never contains itself.
                    // The 'Procesos Iniciales' option from the menu fails all three tests.
                    if (menuTaskItem.ItemDescription.Trim() != objTaskListBAL.Name.Trim() && menuTaskItem.ItemParam.Trim() != objTaskListBAL.Id.ToString() && menuTaskItem.ItemTypeId != TaskList_ID)
                    {
                        // Compares type, parameter and description, so the same option is added
                        // only once across installs.
                        if (objTaskListBAL.ListDetail.Find(x => x.ItemTypeId == menuTaskItem.ItemTypeId && x.ItemParam == menuTaskItem.ItemParam && x.ItemDescription == menuTaskItem.ItemDescription) == null)
                        {
                            objTaskListBAL.ListDetail.Add(menuTaskItem);
                            flagClear = true;
                        }
                    }
                }

                // The AuditaNET.exe item with the ANDE code is always required. It is added once,
                // and the same three-field match finds it on later installs.
                CLS_TaskItemInfo TaskItem = new CLS_TaskItemInfo { ItemTypeId = AppType_ID, ItemParam = "&USR &PASS ANDE 1", ItemDescription = m_DefaultAuditaNetExe };
                if (objTaskListBAL.ListDetail.Find(x => x.ItemTypeId == TaskItem.ItemTypeId && x.ItemParam == TaskItem.ItemParam && x.ItemDescription == TaskItem.ItemDescription) == null)
                {
                    objTaskListBAL.ListDetail.Add(TaskItem);
                    flagClear = true;
                }

                // Returns the stored Id without saving when the list already has a positive Id and
                // nothing was added; otherwise SaveTaskList stores it and its result is returned.
                // Example: on a first install nothing is found, so the list is saved; a later
                // unchanged install returns the existing Id.
                return (objTaskListBAL.Id > 0 && !flagClear) ? objTaskListBAL.Id : objTaskListBAL.SaveTaskList();
            }
            catch (Exception ex)
            {
                // Wrapped with this method's name. When reached through
                // SetMenuOptionInClientConfig, the message carries both prefixes.
                throw new Exception(string.Format("CreateOrUpdateInitialTaskList: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Carga la lógica para actualizar las configuraciones de minetra.
        /// </summary>
        private void SetMenuOptionInClientConfig()
        {
            // Records in the client configuration which menu entry hosts the initial task list.
            try
            {
                CLS_OptionType objOptionTypeBAL = new CLS_OptionType();
                int optionTypeId = objOptionTypeBAL.GetId("LISTA");

                CLS_MENU_FILE objMENU_FILE_BAL = new CLS_MENU_FILE();
                // Calls CreateOrUpdateInitialTaskList again. On an unchanged list it returns the
                // existing Id without saving, so this long description matches the one stored when
                // verifyAuditaNETMenu created the option.
                CLS_MenuOptionInfo objMenuOptionTemplate = new CLS_MenuOptionInfo { ItemType = optionTypeId, ShortDescription = "Procesos Iniciales", LongDescription = CreateOrUpdateInitialTaskList().ToString() };
                List<CLS_MenuOptionInfo> lstMenuOption = new List<CLS_MenuOptionInfo>();

                //Obtiene Lista de opciones relacionadas con Procesos Iniciales
                lstMenuOption = objMENU_FILE_BAL.FindBy(objMenuOptionTemplate, false);
                CLS_ClientConfiguration objClientConfig = new CLS_ClientConfiguration();
                CLS_EstuderConfigurationInfo Config = objClientConfig.GetConfig();

                //Si existe la opción en el menu actualiza los CONFIGURATION estuder
                if (lstMenuOption != null && lstMenuOption.Count > 0)
                {
                    // Saves only when the stored value differs from the first match's MenuId. With
                    // no match, the configuration is left as it was.
                    if (Config.OptionTypeId != lstMenuOption[0].MenuId)
                    {
                        Config.OptionTypeId = lstMenuOption[0].MenuId;
                        objClientConfig.Save(Config);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SetMenuOptionInClientConfig: {0}", ex.Message));
            }
        }

        #endregion

        #region PRIVATE VERIFYS

        #region LOGIC
        /// <summary>
        /// Agrega los Items requeridos en menu
        /// </summary>
        /// <returns></returns>
        public int CreateMenuItem(CLS_MENU MenuBAL, List<CLS_MenuInfo> Menus, CLS_MenuInfo MenuConfig, CLS_MenuOptionInfo OptionConfig)
        {
            // Reuses an existing entry by caption only. List.Find returns the first menu whose
            // OptionName equals the caption, whatever its parent, and its Id is returned without
            // writing. With a null list, the item is always created.
            if (Menus != null)
            {
                CLS_MenuInfo menuItem = Menus.Find(x => x.OptionName == MenuConfig.OptionName);
                if (menuItem != null)
                {
                    return menuItem.Id;
                }
                return MenuBAL.CreateMenuItem(MenuConfig, OptionConfig);
            }
            else
            {
                return MenuBAL.CreateMenuItem(MenuConfig, OptionConfig);
            }
        }

        /// <summary>
        /// Same caption lookup as the overload above; only the creation call on MenuBAL differs.
        /// </summary>
        public int CreateMenuItem(CLS_MENU MenuBAL, List<CLS_MenuInfo> Menus, int ParentId, string Caption, string Description, string ProgramCode)
        {
            if (Menus != null)
            {
                CLS_MenuInfo menuItem = Menus.Find(x => x.OptionName == Caption);
                if (menuItem != null)
                {
                    return menuItem.Id;
                }
                return MenuBAL.CreateMenuItem(ParentId, Caption, Description, ProgramCode);
            }
            else
            {
                return MenuBAL.CreateMenuItem(ParentId, Caption, Description, ProgramCode);
            }
        }

        /// <summary>
        /// Crea la opción de menú si no existe una con el mismo nombre
        /// </summary>
        /// <returns></returns>
        public int CreateMenuOption(CLS_MENU MenuBAL, List<CLS_MenuInfo> Menus, int ParentId, string Caption, string Description, string OptionType, int OptionId, byte[] Icon, string UrlDocumentation, string ProgramCode)
        {
            // Same caption lookup. This overload creates an option that points to another object
            // by numeric id, and passes an empty string as the final argument.
            if (Menus != null)
            {
                CLS_MenuInfo menuItem = Menus.Find(x => x.OptionName == Caption);
                if (menuItem != null)
                {
                    return menuItem.Id;
                }
                return MenuBAL.CreateMenuOption(ParentId, Caption, Description, OptionType, OptionId, Icon, UrlDocumentation, ProgramCode, "");
            }
            else
            {
                return MenuBAL.CreateMenuOption(ParentId, Caption, Description, OptionType, OptionId, Icon, UrlDocumentation, ProgramCode, "");
            }
        }

        /// <summary>
        /// Crea la opción de menú si no existe una con el mismo nombre
        /// </summary>
        /// <returns></returns>
        public int CreateMenuOption(CLS_MENU MenuBAL, List<CLS_MenuInfo> Menus, int ParentId, string Caption, string Description, string OptionType, string AssemblyPath, string Parameters, byte[] Icon, string UrlDocumentacion, string ProgramCode)
        {
            // Same caption lookup. This overload creates an option with an assembly path and
            // parameter string, and passes an empty string as the final argument.
            if (Menus != null)
            {
                CLS_MenuInfo menuItem = Menus.Find(x => x.OptionName == Caption);
                if (menuItem != null)
                {
                    return menuItem.Id;
                }
                return MenuBAL.CreateMenuOption(ParentId, Caption, Description, OptionType, AssemblyPath, Parameters, Icon, UrlDocumentacion, ProgramCode, "");
            }
            else
            {
                return MenuBAL.CreateMenuOption(ParentId, Caption, Description, OptionType, AssemblyPath, Parameters, Icon, UrlDocumentacion, ProgramCode, "");
            }
        }

        /// <summary>
        /// Sobrecarga que permite enviar las descripciones larga y corta en el menu option
        /// </summary>
        /// <returns></returns>
        public int CreateMenuOption(string UniqueName, int ParentId, string Caption, string Description, string OptionType, string AssemblyPath, string Parameters, byte[] Icon, string UrlDocumentacion, string ProgramCode, string LongDescription, string ShortDescription)
        {
            // Unlike the overloads above, this one does no lookup in a list. It builds the menu
            // and option entity objects and hands both to CLS_MENU.CreateMenuItem.
            // verifyAuditaNETMenu uses it for the SUBSET and LISTA entries that need long and
            // short descriptions.
            try
            {
                CLS_MenuInfo MenuConfig = new CLS_MenuInfo
                {
                    IsActive = true,
                    ParentId = ParentId,
                    OptionName = Caption,
                    Description = Description,
                    SystemId = 1,
                    ProgramCode = ProgramCode,
                    UniqueName = UniqueName
                };

                CLS_OptionType objOptionTypeBAL = new CLS_OptionType();

                // ItemType is resolved from the option type name, such as 'SUBSET' or 'LISTA'. If
                // GetEntityObject returns null, reading Id throws and the error surfaces as
                // 'CreateMenuOption: ...'. Clave repeats the unique name.
                var OptionConfig = new CLS_MenuOptionInfo
                {
                    FileFullPath = AssemblyPath,
                    Parameters = Parameters,
                    ItemType = objOptionTypeBAL.GetEntityObject(OptionType).Id,
                    ProgramCode = ProgramCode,
                    Icon = Icon,
                    UrlDocumentation = UrlDocumentacion,
                    Clave = UniqueName,
                    LongDescription = LongDescription,
                    ShortDescription = ShortDescription
                };

                // Uses a fresh CLS_MENU rather than one passed in by the caller.
                CLS_MENU objMenuBAL = new CLS_MENU();
                return objMenuBAL.CreateMenuItem(MenuConfig, OptionConfig);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CreateMenuOption: {0}", ex.Message));
            }
        }

        #endregion

        #region FIELDS

        #endregion

        #region ZONE4

        #endregion

        #region ZONE7

        #endregion

        #region ZONE12

        #endregion

        #region ZONE14

        /// <summary>
        /// Generación de Procedimiento que une gMaestraSAT con eSupplier (para actualización de proveedores faltantes)
        /// </summary>
        private void creaProcedimiento_gMaestraVSeSupplier()
        {
            // Resolves the physical header table names of two books at call time. Both names are
            // spliced into the SQL text below, so the stored report and procedure refer to the
            // names current when they are first created.
            CLS_MAESTRA objMaestraDAL = new CLS_MAESTRA();
            string name_gMaestraSAT = objMaestraDAL.GetHeaderTableName("gComprobanteSATENC");   /* Obtengo el nombre de la tabla gcomprobanteENC */
            string name_eSupplier = objMaestraDAL.GetHeaderTableName("eSupplier");   /* Obtengo el nombre de la tabla eSupplier */


            /*Formula queury en gMaestraSAT*/
            int idReport = 0;
            string reportName = "rpt_gMaestraVSeSupplier";
            CLS_ReportBAL reportBAL = new CLS_ReportBAL();
            CLS_ReportInfo reportInfo = new CLS_ReportInfo();
            // The report is created only when none with this name exists. Otherwise its Id is
            // reused and its SQL is left unchanged.
            reportInfo = reportBAL.GetReport(reportName);
            if (reportInfo == null)
            {
                // A LEFT JOIN with ES.RFC IS NULL keeps only issuer RFCs from provider records
                // that have no supplier row with a positive NUM_DOC. GROUP BY with MAX collapses
                // several documents of one issuer into one row. Example: three documents from one
                // RFC, only one with a street, give one row with that street, because ISNULL turns
                // missing values into '' and MAX prefers the non-empty text.
                string strQuery = "SELECT DISTINCT(GM.RFCEMISORSAT) RFCGMAESTRA, MAX(GM.RAZONSOCIALEMISORSAT) RAZONSOCIALEMISORSAT, " +
                            "MAX(ISNULL(GCOMP.EMISORCALLESAT, '')) EMISORCALLESAT, MAX(ISNULL(GCOMP.EMISORCOLONIASAT, '')) EMISORCOLONIASAT, " +
                            "MAX(ISNULL(GCOMP.EMISORNOEXTERIORSAT, '')) EMISORNOEXTERIORSAT, MAX(ISNULL(GCOMP.EMISORMUNICIPIOSAT, '')) EMISORMUNICIPIOSAT, " +
                            "MAX(ISNULL(GCOMP.RECEPTORCODIGOPOSTALSAT, '')) RECEPTORCODIGOPOSTALSAT, MAX(ISNULL(GCOMP.EMISORESTADOSAT, '')) EMISORESTADOSAT, " +
                            "MAX(ISNULL(GCOMP.EMISORPAISSAT, '')) EMISORPAISSAT " +
                            "FROM GMAESTRASAT GM " +
                            "INNER JOIN " + name_gMaestraSAT + " GCOMP ON (GCOMP.IDGMAESTRASAT = GM.NUM_DOC) " +
                            "LEFT JOIN " + name_eSupplier + " ES ON (ES.RFC = GM.RFCEMISORSAT) AND ES.NUM_DOC > 0 " +  /* con este se evita que vuelva a insertar si ya existe*/
                            "WHERE GM.ORIGENSAT = 'PROVEEDORES' AND ES.RFC IS NULL AND GM.NUM_DOC > 0 " +
                            "GROUP BY GM.RFCEMISORSAT; ";

                //Query report
                reportInfo = new CLS_ReportInfo();
                reportInfo.Name = reportName;
                reportInfo.Description = "Reporte para mostrar que proveedores estando en gMaestraSAT no se encuentran en el Book eSupplier.";
                reportInfo.ReportType = CLS_ReportInfo.eReportType.SQL;
                reportInfo.SQLStatement = strQuery.ToString();
                // Save receives null as its second argument. A positive Id afterwards means the
                // report was stored.
                reportBAL.Save(reportInfo, null);
                if (reportInfo.Id > 0)
                    idReport = reportInfo.Id;
            }
            else
                idReport = reportInfo.Id;


            /*Crear Subset*/
            int subId = 0;
            string subsetCode = "subset_gMaestraVSeSupplier";
            CLS_SubSet objSubSetBAL = new CLS_SubSet();
            LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_SubsetInfo subsetInfo = objSubSetBAL.GetSubSetConfiguration(subsetCode);
            // The subset is created only when its code is not found. It is read-only over the
            // report, with Excel and preview buttons and no email, edit or new rows.
            if (subsetInfo == null)
            {
                subsetInfo = new CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_SubsetInfo();
                subsetInfo.AllowEdit = false;
                subsetInfo.AllowNew = false;
                subsetInfo.ReadOnly = true;
                subsetInfo.Code = subsetCode;
                subsetInfo.DisplayEmailButton = false;
                subsetInfo.DisplayExcelButton = true;
                subsetInfo.DisplayPreviewButton = true;
                subsetInfo.SourceId = idReport;
                subsetInfo.SourceType = CLS_SubsetInfo.eSubSetSourceType.QUERY;
                subsetInfo.Title = "PROVEEDORES FALTANTES";

                // If the report save produced no Id, idReport is still 0 and the subset is saved
                // with source 0.
                subId = objSubSetBAL.Save(subsetInfo);
            }
            else
                subId = subsetInfo.Id;

            /* PROCEDIMIENTO ALMACENADO PARA REALIZAR UN UPDATE DENTRO DE ESUPPLIER */
            int procedimiento = 0;
            string procedureName = "process_gMaestraVSeSupplier";
            CLS_ProceduresDbBAL objBALEntity = new CLS_ProceduresDbBAL();
            // The procedure is looked up by name. It is built, given its parameter and pushed to
            // the engine only when absent.
            CLS_ProceduresDbInfo procedureInfo = objBALEntity.GetEntityObjectsByName(procedureName);
            CLS_ProgramParametersBAL objParanetersBAL = new CLS_ProgramParametersBAL();
            List<CLS_ProgramParametersInfo> lstParamaters = new List<CLS_ProgramParametersInfo>();

            if (procedureInfo == null)
            {
                // The T-SQL opens a cursor over the same anti-join through dynamic SQL, where
                // doubled quotes become single quotes once executed. It inserts one supplier per
                // row, each in its own transaction. Example: FOL_ACT holds '57', so the row gets
                // NUM_DOC 57 and FOL_ACT becomes 58, because the VARCHAR @NUM_DOC is converted to
                // int in @NUM_DOC + 1. A failing row is rolled back and the cursor moves on.
                string query = "/* OBTENEMOS EL CONTADOR MAXIMO DE ESUPPLIER */ " +
                            "DECLARE @CVE_BLOQ VARCHAR(10); " +
                            "SET @CVE_BLOQ = (SELECT CVE_BLOQ FROM DBCONF_BLOQ WHERE DES_BLOQ = 'ESUPPLIER'); " +
                            "/* DECLARACION DE VARIABLES PARA USARLAS MAS ADELANTE */ " +
                            "DECLARE @RFC VARCHAR(20), @RAZONSOCIAL NVARCHAR(300), @CALLE NVARCHAR(500), @COLONIA NVARCHAR(300), @NOEXTERIOR NVARCHAR(300), @MUNICIPIO NVARCHAR(300), " +
                            "@CODIGOPOSTAL VARCHAR(100), @ESTADO NVARCHAR(300), @PAIS NVARCHAR(300), @NUM_DOC VARCHAR(10), @SQLQUERY NVARCHAR(MAX),@SQLQUERY_SUPPLIER NVARCHAR(MAX); " +
                            "/* CREAMOS Y EJECUTAMOS UN QUERY DINAMICO CON LOS NOMBRES DE TABLAS ENCONTRADOS ANTERIORMENTE */ " +
                            "SET @SQLQUERY = 'DECLARE ESUPPLIER_MISSING CURSOR FOR SELECT DISTINCT(GM.RFCEMISORSAT) RFCGMAESTRA, MAX(ISNULL(GM.RAZONSOCIALEMISORSAT, '''')) RAZONSOCIALEMISORSAT, " +
                            "MAX(ISNULL(GCOMP.EMISORCALLESAT, '''')) EMISORCALLESAT, MAX(ISNULL(GCOMP.EMISORCOLONIASAT, '''')) EMISORCOLONIASAT, MAX(ISNULL(GCOMP.EMISORNOEXTERIORSAT, '''')) EMISORNOEXTERIORSAT, " +
                            "MAX(ISNULL(GCOMP.EMISORMUNICIPIOSAT, '''')) EMISORMUNICIPIOSAT, MAX(ISNULL(GCOMP.RECEPTORCODIGOPOSTALSAT, '''')) RECEPTORCODIGOPOSTALSAT, MAX(ISNULL(GCOMP.EMISORESTADOSAT, '''')) EMISORESTADOSAT, " +
                            "MAX(ISNULL(GCOMP.EMISORPAISSAT, '''')) EMISORPAISSAT FROM GMAESTRASAT GM INNER JOIN " + name_gMaestraSAT + " GCOMP ON (GCOMP.IDGMAESTRASAT = GM.NUM_DOC) " +
                            "LEFT JOIN " + name_eSupplier + " ES ON (ES.RFC = GM.RFCEMISORSAT) AND ES.NUM_DOC > 0 " +
                            "WHERE GM.ORIGENSAT = ''PROVEEDORES'' AND ES.RFC IS NULL AND GM.NUM_DOC > 0 GROUP BY GM.RFCEMISORSAT;'; " +
                            "EXEC SP_EXECUTESQL @SQLQUERY; " +
                            "/* INICIAMOS EL CURSOR*/ " +
                            "OPEN ESUPPLIER_MISSING; " +
                            "FETCH NEXT FROM ESUPPLIER_MISSING INTO @RFC, @RAZONSOCIAL, @CALLE, @COLONIA, @NOEXTERIOR, @MUNICIPIO, @CODIGOPOSTAL, @ESTADO, @PAIS; " +
                            "WHILE @@FETCH_STATUS = 0 " +
                            "BEGIN " +
                                "BEGIN TRY " +
                                "BEGIN TRANSACTION; " +
                                "/* OBTENEMOS EL MAX DE NUM_DOC*/ " +
                                "SET @NUM_DOC = (SELECT FOL_ACT FROM DBCONF_BLOQ WHERE DES_BLOQ = 'ESUPPLIER' AND ESTATUS = 'A'); " +
                                "/* INSERTAMOS EN ESUPPLIER */ " +
                                "SET @SQLQUERY_SUPPLIER = 'INSERT INTO " + name_eSupplier + " (CVE_BLOQ, NUM_DOC, USUARIO, RFC, NOMBRECOMERCIAL, RAZONSOCIAL, CALLE, COLONIA, NOEXTERIOR, MUNICIPIO, CODIGOPOSTAL, ESTADO, PAIS) " +
                                "VALUES (' + @CVE_BLOQ + ', ' + @NUM_DOC + ', ''LORVAVEX'', @P_RFC, @P_RAZONSOCIAL, @P_RAZONSOCIAL, " +
                                "@P_CALLE, @P_COLONIA, @P_NOEXTERIOR, " +
                                "@P_MUNICIPIO, @P_CODIGOPOSTAL, @P_ESTADO, @P_PAIS);'; " +
                                "EXEC SP_EXECUTESQL @SQLQUERY_SUPPLIER, N'@P_RFC VARCHAR(20), @P_RAZONSOCIAL NVARCHAR(300), @P_CALLE NVARCHAR(500), @P_COLONIA NVARCHAR(300), @P_NOEXTERIOR NVARCHAR(300), @P_MUNICIPIO NVARCHAR(300), @P_CODIGOPOSTAL VARCHAR(100), @P_ESTADO NVARCHAR(300), @P_PAIS NVARCHAR(300)', " +
                                "@RFC, @RAZONSOCIAL, @CALLE, @COLONIA, @NOEXTERIOR, @MUNICIPIO, @CODIGOPOSTAL, @ESTADO, @PAIS; " +
                                "/* ACTUALIZAMOS DBCONF_BLOQ */ " +
                                "UPDATE DBCONF_BLOQ SET FOL_ACT = @NUM_DOC + 1 WHERE DES_BLOQ = 'ESUPPLIER' AND ESTATUS = 'A'; " +
                                "COMMIT TRANSACTION; " +
                                "END TRY " +
                                "BEGIN CATCH " +
                                "ROLLBACK TRANSACTION; " +
                                "END CATCH " +
                            "FETCH NEXT FROM ESUPPLIER_MISSING INTO @RFC, @RAZONSOCIAL, @CALLE, @COLONIA, @NOEXTERIOR, @MUNICIPIO, @CODIGOPOSTAL, @ESTADO, @PAIS; " +
                            "END; " +
                            "CLOSE ESUPPLIER_MISSING; " +
                            "DEALLOCATE ESUPPLIER_MISSING; " +
                            "SET @RESULT = 'FINALIZADO';";


                // The stored body passes the supplier fields to the INSERT as sp_executesql
                // parameters, while CVE_BLOQ and NUM_DOC are concatenated into the statement text.
                // It ends by setting @RESULT to 'FINALIZADO'.
                procedureInfo = new CLS_ProceduresDbInfo();
                procedureInfo.Code = "gMaestraVSeSupplier";
                procedureInfo.Description = "Inserta en el Book eSupplier, proveedores faltantes que se encuentren en gMaestraSAT.";
                procedureInfo.Name = procedureName;
                procedureInfo.StoredProcedure = query;


                // Save returns the new procedure id. Only a positive id leads to the parameter
                // registration and the engine update.
                procedimiento = objBALEntity.Save(procedureInfo);

                //Parametros de salida
                if (procedimiento > 0)
                {
                    int parametros = 0;
                    // Registers @RESULT as a read-only, optional output text parameter with
                    // default 'INICIARPROCESO'. The returned id is used to reload the parameter
                    // list.
                    parametros = objParanetersBAL.Save(new CLS_ProgramParametersInfo { ProcedureId = procedimiento, Name = "@RESULT", Description = "Mensaje de respuesta.", FieldType = "TEXTO", Comparator = "=", DefaultValue = "INICIARPROCESO", Type = "SALIDA", EnvironmentVariable = 0, Mandatory = false, Read_Only = true });

                    // Reloads the saved procedure so that UpdateBaseStoredProcedure pushes the
                    // stored version to the engine.
                    procedureInfo = objBALEntity.GetEntityObjects(procedimiento);
                    lstParamaters = objParanetersBAL.GetEntityObjectsList(parametros);

                    //Actualiza el engine con el nuevo stored procedure
                    objBALEntity.UpdateBaseStoredProcedure(procedureInfo);
                }
            }
            else
            {
                procedimiento = procedureInfo.Id;
            }

            /* PROCESO PARA ACTUALIZAR PROVEEDORES */

            string programName = CLS_ButtonInfo.eProgramName.eSubSet.ToString();
            string programSectionName = CLS_ButtonInfo.eSectionProgramName.eSectionList.ToString();
            string Prompt = "Actualizar Proveedores";

            CLS_Button objButton = new CLS_Button();
            // The button is identified by program, section and prompt. It is created only when
            // none matches, so an existing button keeps its settings.
            CLS_ButtonInfo buttoninfo = objButton.GetEntityObject(programName, programSectionName, Prompt);
            if (buttoninfo == null)
            {
                buttoninfo = new CLS_ButtonInfo();
                buttoninfo.ProgramName = programName;
                buttoninfo.ProgramSectionName = programSectionName;
                buttoninfo.Prompt = Prompt;
                buttoninfo.Description = "Proceso para sincronizar los proveedores de gMaestraSAT con el Book eSupplier";
                buttoninfo.ProcessType = CLS_ButtonInfo.eType.PROCEDURE;
                buttoninfo.MinetraOptionType = CLS_OptionTypeInfo.eMinetraElement.OPERATION;
                buttoninfo.UpdateAfterExecution = true;
                buttoninfo.Enabled = true;
                // OptionTypeId holds the procedure id as text and IdConfiguracion the subset id,
                // tying the button to the missing-suppliers subset list. UpdateAfterExecution is
                // set to true.
                buttoninfo.OptionTypeId = procedimiento.ToString();
                buttoninfo.IdConfiguracion = subId;

                buttoninfo.Id = objButton.Save(buttoninfo);
            }
        }
        #endregion

        #endregion

    }
}
