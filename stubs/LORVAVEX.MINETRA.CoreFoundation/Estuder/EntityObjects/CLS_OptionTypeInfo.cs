// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects.CLS_OptionTypeInfo: a kind of menu option.
namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects
{
    public class CLS_OptionTypeInfo
    {
        public enum eMinetraElement { OPERATION, REPORT, DASHBOARD, SUBSET, PROCESS }

        public int Id { get; set; }
        public string Code { get; set; }
    }
}
