// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects.CLS_MenuInfo: a menu folder or item (dbNIVMEN00).
namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects
{
    public class CLS_MenuInfo
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public int SystemId { get; set; }
        public int Permit { get; set; }
        public string OptionName { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string ProgramCode { get; set; }
        public string UniqueName { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
