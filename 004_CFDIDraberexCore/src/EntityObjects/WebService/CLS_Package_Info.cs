/*
 * Copies a package result from IPaquete and adds a Valid flag.
 */
using CFDI.Draberex.Core.Global;
using ConnectorSATCore.EntityObjects.Interfaces;

namespace CFDI.Draberex.Core.EntityObjects.WebService
{
  public class CLS_Package_Info : IPaquete
  {
    public string IdPaquete { get; set; }
    public string Message { get; set; }
    public bool Downloaded { get; set; }

    public bool Valid { get; set; }

    public CLS_Package_Info() { }

    /// <summary>
    /// A null source gives empty strings and Downloaded false; Valid is never copied.
    /// </summary>
    public CLS_Package_Info(IPaquete wsPackage)
    {
      IdPaquete = wsPackage?.IdPaquete ?? string.Empty;
      Downloaded = wsPackage?.Downloaded ?? false;
      Message = wsPackage?.Message ?? string.Empty;
    }


  }
}
