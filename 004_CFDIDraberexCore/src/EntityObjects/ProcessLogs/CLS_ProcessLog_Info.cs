using CFDI.Draberex.Core.EntityObjects.Enums;
using CFDI.Draberex.Core.Global;
using System;

namespace CFDI.Draberex.Core.EntityObjects.ProcessLogs
{
  /// <summary>
  /// One step of a process run, grouped by ProcessGuid.
  /// </summary>
  public class CLS_ProcessLog_Info
  {
    public int Id { get; set; }

    public string ProcessGuid { get; set; }

    public DateTime Date { get; set; }

    public string DescriptionStep { get; set; }

    public bool ResultStep { get; set; }

    /// <summary>
    /// Detalle de un error cuando el paso fallo.
    /// </summary>
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Detalles adicionales del proceso.
    /// </summary>
    public string AdditionalData { get; set; }

    /// <summary>
    /// Facilita encontrar los procesos anormales y ubicar los sucedidos.
    /// </summary>
    public eLogType LogType { get; set; }

    public eLogLevel LogLevel { get; set; }

    /// <summary>
    /// Column names; Id maps to NUM_DOC.
    /// </summary>
    public class FieldNames
    {
      public const string Id = "NUM_DOC";

      public const string ProcessGuid = "ProcessGuid";

      public const string Date = "Date";

      public const string DescriptionStep = "DescriptionStep";

      public const string ResultStep = "ResultStep";

      public const string ErrorMessage = "ErrorMessage";

      public const string AdditionalData = "AdditionalData";

      public const string LogType = "LogType";

      public const string LogLevel = "LogLevel";
    }
  }
}
