namespace CFDI.Draberex.Core.EntityObjects.Configuration
{
  /// <summary>
  /// Runtime limits and identifiers.
  /// </summary>
  public class CLS_Configuration_Info
  {
    public int WebScrapingLimit { get; set; }

    public int WebServiceLimit { get; set; }

    /// <summary>
    /// Units are not fixed here.
    /// </summary>
    public int SleepTime { get; set; }

    public int VerificationsCounter { get; set; }

    public int MinutesForCanceledProcess { get; set; }

    public int MaximumExecutionTimeOfTheMainProcess { get; set; }
    
    public string ProgramName { get; set; }

    public string ClientName { get; set; }

    /// <summary>
    /// Address of the SAT invoice portal used by web scraping.
    /// </summary>
    public string SatPortalUrl { get; set; }

    /// <summary>
    /// Address of the SAT sign-in page with the e-signature (FIEL).
    /// </summary>
    public string SatLoginUrl { get; set; }
  }
}
