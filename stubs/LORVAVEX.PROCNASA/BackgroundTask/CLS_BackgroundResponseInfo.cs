// Stand-in for LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo of the maker's
// framework: the step and messages a background job reports to its caller.
namespace LORVAVEX.PROCNASA.BackgroundTask
{
    public class CLS_BackgroundResponseInfo
    {
        public string StepCustom { get; set; }
        public string MssgGral { get; set; }
        public string MssgDet { get; set; }
    }
}
