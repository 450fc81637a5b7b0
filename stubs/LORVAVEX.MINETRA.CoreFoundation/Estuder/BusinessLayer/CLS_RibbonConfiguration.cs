// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer.CLS_RibbonConfiguration: the
// client's ribbon in dbRibbonConfiguration (ItemType 1 page, 2 group, 3 button bound to a menu item by caption).
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer
{
    public class CLS_RibbonConfiguration
    {
        private static int GetOrAdd(int itemType, int parentId, int position, string description, string programCode, int menuOptionId = 0)
        {
            int id = Db.Int(Db.Estuder, "SELECT TOP 1 ID FROM dbRibbonConfiguration WHERE ItemType = @T AND ParentId = @P AND [Description] = @D", "@T", itemType, "@P", parentId, "@D", description);
            return id > 0 ? id : Db.Save(Db.Estuder, "dbRibbonConfiguration", 0, "ItemType", itemType, "ParentId", parentId, "Position", position, "[Description]", description, "ProgramCode", programCode, "MenuOptionId", menuOptionId);
        }

        public int RibbonAddPage(string page, string programCode) => GetOrAdd(1, 0, 0, page, programCode);

        public int RibbonAddGroup(int pageId, int position, string group, string programCode) => GetOrAdd(2, pageId, position, group, programCode);

        public void RibbonFixGroupProgramCode(int pageId, string programCode)
            => Db.Table(Db.Estuder, "UPDATE dbRibbonConfiguration SET ProgramCode = @PC WHERE ItemType = 2 AND ParentId = @P", "@PC", programCode, "@P", pageId);

        public void RibbonCleanObsoleteGroup(int pageId, string group, string programCode)
            => Db.Table(Db.Estuder, "DELETE I FROM dbRibbonConfiguration I INNER JOIN dbRibbonConfiguration G ON G.ID = I.ParentId WHERE G.ParentId = @P AND G.[Description] = @D AND G.ProgramCode = @PC; " +
                        "DELETE FROM dbRibbonConfiguration WHERE ItemType = 2 AND ParentId = @P AND [Description] = @D AND ProgramCode = @PC", "@P", pageId, "@D", group, "@PC", programCode);

        /// <summary>Adds a button per caption, bound to the program's menu item of the same caption.</summary>
        public void RibbonAddItems(int groupId, List<string> captions, string programCode)
        {
            int position = 0;
            foreach (string caption in captions)
                GetOrAdd(3, groupId, position++, caption, programCode,
                         Db.Int(Db.Estuder, "SELECT TOP 1 ID FROM dbNIVMEN00 WHERE OPCION00 = @D AND PROGRAMCODE00 = @PC", "@D", caption, "@PC", programCode));
        }

        public void RibbonRemoveMissingItems(int groupId, List<string> captions)
        {
            foreach (var row in Db.Table(Db.Estuder, "SELECT ID, [Description] FROM dbRibbonConfiguration WHERE ItemType = 3 AND ParentId = @P", "@P", groupId).Rows)
            {
                var r = (System.Data.DataRow)row;
                if (!captions.Contains(Db.Str(r, "Description"))) Db.Table(Db.Estuder, "DELETE FROM dbRibbonConfiguration WHERE ID = @ID", "@ID", Db.Num(r, "ID"));
            }
        }

        public void RibbonRemoveEmptyGroups(int pageId)
            => Db.Table(Db.Estuder, "DELETE G FROM dbRibbonConfiguration G WHERE G.ItemType = 2 AND G.ParentId = @P AND NOT EXISTS (SELECT 1 FROM dbRibbonConfiguration I WHERE I.ParentId = G.ID)", "@P", pageId);
    }
}
