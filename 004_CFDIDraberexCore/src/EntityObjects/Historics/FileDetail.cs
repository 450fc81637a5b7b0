/*
 * Holds a file's short name, its full name and an internal UUID; the parameterless constructor
 * leaves all three null.
 */
using CFDI.Draberex.Core.EntityObjects.Enums;

namespace CFDI.Draberex.Core.EntityObjects.Historics
{
  public class FileDetail
  {
    public string FileName { get; set; }
    public string FullName { get; set; }
    public string InternalUUID { get; set; }

    public FileDetail()
    { }

    public FileDetail(string fileName, string fullName, string internalUUID)
    {
      this.FileName = fileName;
      this.FullName = fullName;
      this.InternalUUID = internalUUID;
    }
  }

}
