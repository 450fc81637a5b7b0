// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer.CLS_MENU_FILE: what menu items run (dbDBFILE01).
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer
{
    public class CLS_MENU_FILE
    {
        private static CLS_MenuOptionInfo Map(DataRow r) => new CLS_MenuOptionInfo
        {
            MenuId = Db.Num(r, "IDPADRE01"), ItemType = Db.Num(r, "TIPO01"), FileFullPath = Db.Str(r, "ARCHIVO01"), Parameters = Db.Str(r, "PARAM01"), ProgramCode = Db.Str(r, "PROGRAMCODE"),
            UrlDocumentation = Db.Str(r, "URLDOC01"), Clave = Db.Str(r, "CLAVE01"), LongDescription = Db.Str(r, "LONGDESC01"), ShortDescription = Db.Str(r, "SHORTDESC01")
        };

        /// <summary>What the menu item with that id runs; null when it runs nothing.</summary>
        public CLS_MenuOptionInfo GetMenuOption(int menuId)
            => Db.Table(Db.Estuder, "SELECT TOP 1 * FROM dbDBFILE01 WHERE IDPADRE01 = @ID", "@ID", menuId).Rows.Cast<DataRow>().Select(Map).FirstOrDefault();

        /// <summary>Options of the template's type whose descriptions match (exactly, or by LIKE when useLike).</summary>
        public List<CLS_MenuOptionInfo> FindBy(CLS_MenuOptionInfo template, bool useLike)
        {
            string op = useLike ? "LIKE" : "=";
            return Db.Table(Db.Estuder, $"SELECT * FROM dbDBFILE01 WHERE TIPO01 = @TIPO AND (@SD IS NULL OR SHORTDESC01 {op} @SD) AND (@LD IS NULL OR LONGDESC01 {op} @LD)",
                            "@TIPO", template.ItemType, "@SD", template.ShortDescription, "@LD", template.LongDescription).Rows.Cast<DataRow>().Select(Map).ToList();
        }
    }
}
