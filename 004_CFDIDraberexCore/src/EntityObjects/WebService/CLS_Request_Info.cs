/*
 * Settable container that implements ISolicitud with RFC fields, a date range, request
 * identifiers, status fields, counters, a Valid flag and an InvoiceType. It has no logic, so its
 * callers keep any rules about its values.
 */
using ConnectorSATCore.EntityObjects.Interfaces;
using CFDI.Draberex.Core.EntityObjects.Enums;
using System;

namespace CFDI.Draberex.Core.EntityObjects.WebService
{
  public class CLS_Request_Info : ISolicitud
  {
    public string RFCSolicitante { get; set; }
    public string RFCEmisor { get; set; }
    public string RFCReceptor { get; set; }
    public DateTime FechaSolicitud { get; set; }
    public DateTime FechaInicial { get; set; }
    public DateTime FechaFinal { get; set; }
    public string IdSolicitud { get; set; }
    public string CodEstatus { get; set; }
    public string Mensaje { get; set; }
    public int Status { get; set; }
    public string DescripcionStatus { get; set; }
    public int TipoComprobante { get; set; }
    public string UUID { get; set; }
    public int Verifications { get; set; }
    public int TotalCfdi { get; set; }

    public bool Valid { get; set; }
    public InvoiceType InvoiceType { get; set; }
  }
}
