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
  }
}
