/*
 * Holds one invoice metadata record with sender, receiver and certifier RFCs and names,
 * certification, issue and cancellation dates, amount, voucher effect and status, and gives each a
 * column name.
 */
using System;

namespace CFDI.Draberex.Core.EntityObjects.SATWSProcess
{
  public class CLS_MetadatoSAT_Info
  {
    public int Id { get; set; }

    public string UUID { get; set; }

    public string RFCEmisor { get; set; }

    public string NombreEmisor { get; set; }

    public string RfcReceptor { get; set; }

    public string NombreReceptor { get; set; }

    public string RfcPac { get; set; }

    /// <summary>
    /// DateTime fields cannot be null, so a record without one, such as an uncancelled invoice's
    /// FechaCancelacion, holds DateTime.MinValue.
    /// </summary>
    public DateTime FechaCertificacion { get; set; }

    public DateTime FechaEmision { get; set; }

    /// <summary>
    /// Monto is kept as text, so callers must parse it before any arithmetic.
    /// </summary>
    public string Monto { get; set; }

    public string EfectoComprobante { get; set; }

    public string Estatus { get; set; }

    public DateTime FechaCancelacion { get; set; }

    public class FieldNames
    {
      /// <summary>
      /// Id reads and writes the NUM_DOC column.
      /// </summary>
      public const string Id = "NUM_DOC";

      public const string UUID = "UUID";

      public const string RFCEmisor = "RFCEmisor";

      public const string NombreEmisor = "NombreEmisor";

      public const string RfcReceptor = "RfcReceptor";

      public const string NombreReceptor = "NombreReceptor";

      public const string RfcPac = "RfcPac";

      /// <summary>
      /// The constant's name and column text carry an Sat suffix that the FechaCertificacion
      /// property lacks.
      /// </summary>
      public const string FechaCertificacionSat = "FechaCertificacionSat";

      public const string FechaEmision= "FechaEmision";

      public const string Monto= "Monto";

      public const string EfectoComprobante = "EfectoComprobante";

      public const string Estatus = "Estatus";

      public const string FechaCancelacion = "FechaCancelacion";
    }
  }
}
