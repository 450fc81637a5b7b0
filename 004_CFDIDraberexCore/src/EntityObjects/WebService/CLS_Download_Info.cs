/*
 * Copies a download result taken through IDescarga into a local record that adds a Valid flag.
 */
using CFDI.Draberex.Core.Global;
using ConnectorSATCore.EntityObjects.Interfaces;

namespace CFDI.Draberex.Core.EntityObjects.WebService
{
  public class CLS_Download_Info : IDescarga
  {
    public string IdSolicitud { get; set; }
    public string RFCSolicitante { get; set; }
    public string IdPaquete { get; set; }
    public string CodEstatus { get; set; }
    public string Mensaje { get; set; }
    public string NombreZip { get; set; }
    public string RutaZip { get; set; }

    public bool Valid { get; set; }

    public CLS_Download_Info()
    {
    }

    /// <summary>
    /// A null source or any null field becomes an empty string, so readers need no null checks;
    /// Valid is not copied and starts false.
    /// </summary>
    public CLS_Download_Info(IDescarga wsDownload)
    {
      IdSolicitud = wsDownload?.IdSolicitud ?? string.Empty;
      RFCSolicitante = wsDownload?.RFCSolicitante ?? string.Empty;
      IdPaquete = wsDownload?.IdPaquete ?? string.Empty;
      CodEstatus = wsDownload?.CodEstatus ?? string.Empty;
      Mensaje = wsDownload?.Mensaje ?? string.Empty;
      NombreZip= wsDownload?.NombreZip ?? string.Empty;
      RutaZip = wsDownload?.RutaZip ?? string.Empty;
    }
  }
}
