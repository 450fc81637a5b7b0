// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects.CLS_TaskListInfo: a list of tasks the client runs (dbTASKLIST).
namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects
{
    public class CLS_TaskListInfo
    {
        public int Id { get; set; }
        public string Code { get; set; }
    }
}
