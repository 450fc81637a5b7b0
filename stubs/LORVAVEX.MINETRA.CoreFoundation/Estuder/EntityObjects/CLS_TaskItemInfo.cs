// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects.CLS_TaskItemInfo: one task of a list (dbTASKLIST_DET).
namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects
{
    public class CLS_TaskItemInfo
    {
        public int ItemTypeId { get; set; }
        public string ItemParam { get; set; }
        public string ItemDescription { get; set; }
    }
}
