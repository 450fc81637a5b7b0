/*
 * Builds the query-backed subset of CFDI that carry a relation type, for either the customer or
 * the supplier side. The caller's origin string picks both the subset code and the report whose id
 * is handed to CLS_Libros.Subset.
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
    /// Subconjuntos predeterminados del módulo.
    /// </summary>
    public class CLS_SubsetDefault_BAL
    {


        /// <summary>Subconjunto de CFDI con tipo de relación de "clientes" o "proveedores" sobre su reporte.</summary>
        public CLS_SubsetInfo GetOrCreateSubsetTipoRelacionSAT(string origen)
        {
            try
            {
                // Only the exact lowercase text "clientes" picks the customer code. Any other
                // value, including null, "Clientes" or "proveedores", falls through to the
                // supplier code.
                string code = origen == "clientes" ? "Subset_Tipo_Relacion_Cliente" : "Subset_Tipo_Relacion_Proveedor";
                // Repeats the same test as the line above, so the subset code and its report are
                // always taken from the same side.
                int reportId = new CLS_ReportBAL().GetId(origen == "clientes" ? CLS_Reports_BAL.ReportSubsetTipoRelClienteMain : CLS_Reports_BAL.ReportSubsetTipoRelProveedorMain);
                // The display name appends origen as given, so "clientes" yields "CFDI con tipo
                // relación - clientes".
                return CLS_Libros.Subset(code, "CFDI con tipo relación - " + origen, reportId, CLS_SubsetInfo.eSubSetSourceType.QUERY, true);
            }
            catch (Exception ex)
            {
                // Only the message is kept, prefixed with the method name; the caught exception is
                // not attached as an inner exception.
                throw new Exception(String.Format("GetOrCreateSubsetTipoRelacionSAT: {0}", ex.Message));
            }
        }
    }
}
