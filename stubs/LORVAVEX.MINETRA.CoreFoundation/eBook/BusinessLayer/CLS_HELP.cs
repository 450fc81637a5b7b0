// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_HELP: helps by description.
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_HELP : CLS_TAB_EST
    {
        /// <summary>0 when no help has that description.</summary>
        public int GetHelpId(string description) => Db.Int(Db.System, "SELECT TOP 1 ID FROM dbTAB_EST WHERE DESCRIPTION = @DESCRIPTION", "@DESCRIPTION", description);
    }
}
