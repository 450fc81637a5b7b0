/*
 * Tracks, per project, download method and day, how many items were downloaded and whether more
 * can be taken.
 */
using CFDI.Draberex.Core.EntityObjects.Enums;
using System;

namespace CFDI.Draberex.Core.EntityObjects.WebScraping
{
  public class CLS_ScrapingControl_Info
  {
    public int Id { get; set; }

    public int ProjectId { get; set; }

    public DownloadMethod DownloadMethod { get; set; }

    public DateTime CurrentDay { get; set; }
    
    public int TotalDownloaded { get; set; }
    
    public bool Available { get; set; }

    public class FieldNames
    {
      /// <summary>
      /// Id maps to the NUM_DOC column, like the other records' Id fields.
      /// </summary>
      public const string Id = "NUM_DOC";
      public const string ProjectId = "ProjectId";
      public const string DownloadMethod = "DownloadMethod";
      public const string CurrentDay = "CurrentDay";
      public const string TotalDownloaded = "TotalDownloaded";
      public const string Available = "Available";
    }
  }
}
