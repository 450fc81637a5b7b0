/*
 * Holds one invoice's UUID, billing date, whether it was issued or received, a status flag, an
 * amount, and flags for downloaded and timed-out.
 */
using System;

namespace CFDI.Draberex.Core.EntityObjects.MissingInvoices
{
  public class CLS_MissingInvoice_Info
  {
    public CLS_MissingInvoice_Info()
    { }

    /// <summary>
    /// Amount, Downloaded and TimeOut are not set here, so they keep 0 and false.
    /// </summary>
    public CLS_MissingInvoice_Info(string uuid, DateTime billingDate, InvoiceType type, bool status)
    {
      this.UUID = uuid;
      this.BillingDate = billingDate;
      this.Type = type;
      this.Status = status;
    }

    public enum InvoiceType
    {
      Issued,
      Received
    }

    public string UUID { get; set; }
    public DateTime BillingDate { get; set; }
    public InvoiceType Type { get; set; }
    public bool Status { get; set; }
    public double Amount { get; set; }
    public bool Downloaded { get; set; }
    public bool TimeOut { get; set; }

    /// <summary>
    /// Column names for these values; BillingDate, Status and Amount map to differently named
    /// columns, and the sender and receiver RFC columns have no matching property.
    /// </summary>
    public class FieldNames
    {
      public const string UUID = "UUID";
      public const string BillingDate = "FechaEmision";
      public const string InvoiceType = "InvoiceType";
      public const string Status = "Estatus";
      public const string RFCSender = "RFCEmisor";
      public const string RFCReceiver = "RFCReceptor";
      public const string Amount = "Monto";
    }
  }
}
