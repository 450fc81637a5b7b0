/*
 * Copies a verification result taken through IVerificacion into a local record with a Valid flag,
 * and converts its numeric Status into the EstatusSolicitud enumeration and that value's name.
 * Each package in the source list is copied into a new CLS_Package_Info, so the copy holds only
 * local package records.
 */
using ConnectorSATCore.EntityObjects.Enumeradores;
using ConnectorSATCore.EntityObjects.Interfaces;
using CFDI.Draberex.Core.Global;
using System;
using System.Collections.Generic;

namespace CFDI.Draberex.Core.EntityObjects.WebService
{
  public class CLS_Verification_Info : IVerificacion
  {
    public string IdSolicitud { get; set; }
    public string RFCSolicitante { get; set; }
    public string IdsPaquete { get; set; }
    public int NumeroCFDIs { get; set; }
    public string EstadoSolicitud { get; set; }
    public string CodigoEstadoSolicitud { get; set; }
    public string CodEstatus { get; set; }
    public string Mensaje { get; set; }
    public int Status { get; set; }
    public List<IPaquete> Paquetes { get; set; }
    /// <summary>
    /// The cast accepts any int, even one with no named member.
    /// </summary>
    public EstatusSolicitud EstatusAuditaNET => (EstatusSolicitud)this.Status;
    /// <summary>
    /// Enum.GetName returns null when Status has no matching member; for example, an undefined
    /// value gives a null description.
    /// </summary>
    public string StatusDescription => Enum.GetName(typeof(EstatusSolicitud), this.Status);

    public bool Valid { get; set; }

    public CLS_Verification_Info() { }

    /// <summary>
    /// Unlike the download and package copies, null string fields stay null here, and the numbers
    /// fall back to 0.
    /// </summary>
    public CLS_Verification_Info(IVerificacion wsVerification)
    {
      IdSolicitud = wsVerification?.IdSolicitud;
      RFCSolicitante = wsVerification?.RFCSolicitante;
      IdsPaquete = wsVerification?.IdsPaquete;
      NumeroCFDIs = wsVerification?.NumeroCFDIs ?? 0;
      EstadoSolicitud = wsVerification?.EstadoSolicitud;
      CodigoEstadoSolicitud = wsVerification?.CodigoEstadoSolicitud;
      CodEstatus = wsVerification?.CodEstatus;
      Mensaje = wsVerification?.Mensaje;
      Status = wsVerification?.Status ?? 0;
      // Paquetes stays null, not empty, when the source has no list, so callers must check for
      // null before looping.
      if (wsVerification?.Paquetes != null)
      {
        Paquetes = new List<IPaquete>();
        foreach (var paquete in wsVerification.Paquetes)
        {
          Paquetes.Add(new CLS_Package_Info(paquete));
        }
      }
    }
  }
}
