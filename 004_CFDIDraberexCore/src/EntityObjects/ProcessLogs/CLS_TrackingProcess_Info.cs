/*
 * Pairs one ProcessStep with whether it succeeded; the parameterless constructor leaves Step at
 * its default and Result false.
 */
using CFDI.Draberex.Core.EntityObjects.Enums;

namespace CFDI.Draberex.Core.EntityObjects.ProcessLogs
{
  public class CLS_TrackingProcess_Info
  {
    public ProcessStep Step { get; set; }

    public bool Result { get; set; }

    public CLS_TrackingProcess_Info()
    { }

    public CLS_TrackingProcess_Info(ProcessStep step, bool result)
    {
      Step = step;
      Result = result;
    }
  }
}
