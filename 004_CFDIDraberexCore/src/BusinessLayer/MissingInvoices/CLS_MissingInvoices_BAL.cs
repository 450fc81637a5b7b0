using CFDI.Draberex.Core.BusinessLayer.SATWSProcess;
using CFDI.Draberex.Core.EntityObjects.MissingInvoices;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace CFDI.Draberex.Core.BusinessLayer.MissingInvoices
{
    /// <summary>
    /// Facturas faltantes: los UUIDs que están en los metadatos del SAT y no se han importado,
    /// con los datos de su metadato.
    /// </summary>
    public class CLS_MissingInvoices_BAL
    {
        private string ConnectionString { get; set; }

        /// <summary>
        /// An empty connection string uses the system connection of the global configuration.
        /// </summary>
        public CLS_MissingInvoices_BAL(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Emitidas y recibidas faltantes del periodo; Status is true for an invoice whose
        /// metadata says it is in force (Estatus 1).
        /// </summary>
        public List<CLS_MissingInvoice_Info> GetAllMissingInvoices(DateTime startDate, DateTime endDate, string companyRfc)
        {
            try
            {
                CLS_MetadatosSAT_BAL metadatosSATBAL = new CLS_MetadatosSAT_BAL(ConnectionString);
                List<CLS_MissingInvoice_Info> missingInvoices = new List<CLS_MissingInvoice_Info>();

                missingInvoices.AddRange(GetMissingInvoices(metadatosSATBAL.GetMissingEmitedUUIDs(startDate, endDate, companyRfc),
                    metadatosSATBAL.GetEmitedMetadataByDates(startDate, endDate, companyRfc), CLS_MissingInvoice_Info.InvoiceType.Issued));
                missingInvoices.AddRange(GetMissingInvoices(metadatosSATBAL.GetMissingReceivedUUIDs(startDate, endDate, companyRfc),
                    metadatosSATBAL.GetReceivedMetadataByDate(startDate, endDate, companyRfc), CLS_MissingInvoice_Info.InvoiceType.Received));

                return missingInvoices;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("GetAllMissingInvoices: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Joins the missing UUIDs with their metadata rows; each UUID is listed once.
        /// </summary>
        private List<CLS_MissingInvoice_Info> GetMissingInvoices(DataTable missingUuids, DataTable metadata, CLS_MissingInvoice_Info.InvoiceType invoiceType)
        {
            HashSet<string> uuids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in missingUuids.Rows)
                uuids.Add(row[CLS_MissingInvoice_Info.FieldNames.UUID].ToString().Trim());

            List<CLS_MissingInvoice_Info> missingInvoices = new List<CLS_MissingInvoice_Info>();
            foreach (DataRow row in metadata.Rows)
            {
                string uuid = row[CLS_MissingInvoice_Info.FieldNames.UUID].ToString().Trim();
                if (!uuids.Remove(uuid))
                    continue;

                missingInvoices.Add(new CLS_MissingInvoice_Info(uuid,
                    Convert.ToDateTime(row[CLS_MissingInvoice_Info.FieldNames.BillingDate]),
                    invoiceType,
                    row[CLS_MissingInvoice_Info.FieldNames.Status].ToString().Trim() == "1")
                {
                    Amount = row[CLS_MissingInvoice_Info.FieldNames.Amount] == DBNull.Value ? 0 : Convert.ToDouble(row[CLS_MissingInvoice_Info.FieldNames.Amount], CultureInfo.InvariantCulture)
                });
            }

            return missingInvoices;
        }
    }
}
