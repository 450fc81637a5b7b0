// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer.CLS_MENU: menu folders and
// items (dbNIVMEN00) with what each item runs (dbDBFILE01). Items with a unique name are get-or-create by it.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer
{
    public class CLS_MENU
    {
        /// <summary>Menu rows of the template's program; ParentId 0 gives every level.</summary>
        public List<CLS_MenuInfo> FindBy(CLS_MenuInfo template)
            => Db.Table(Db.Estuder, "SELECT * FROM dbNIVMEN00 WHERE ID > 0 AND (@PARENT = 0 OR IDPADRE00 = @PARENT) AND (@PC IS NULL OR PROGRAMCODE00 = @PC)",
                        "@PARENT", template.ParentId, "@PC", template.ProgramCode).Rows.Cast<DataRow>()
                 .Select(r => new CLS_MenuInfo
                 {
                     Id = Db.Num(r, "ID"), ParentId = Db.Num(r, "IDPADRE00"), Code = Db.Str(r, "CLAVES00"), OptionName = Db.Str(r, "OPCION00"), Description = Db.Str(r, "DESCRI00"),
                     ProgramCode = Db.Str(r, "PROGRAMCODE00"), UniqueName = Db.Str(r, "UNIQUENAME00"), IsActive = Db.Bool(r, "ACTIVA00"), SystemId = Db.Num(r, "SYSTEMID00")
                 }).ToList();

        public int CreateMenuItem(string uniqueName, int parentId, string caption, string description, string programCode)
            => CreateMenuItem(new CLS_MenuInfo { UniqueName = uniqueName, ParentId = parentId, OptionName = caption, Description = description, ProgramCode = programCode, SystemId = 1 }, null);

        public int CreateMenuItem(int parentId, string caption, string description, string programCode)
            => CreateMenuItem(new CLS_MenuInfo { ParentId = parentId, OptionName = caption, Description = description, ProgramCode = programCode, SystemId = 1 }, null);

        /// <summary>Get-or-create of the item (by unique name, else by caption under its parent) and of what it runs.</summary>
        public int CreateMenuItem(CLS_MenuInfo menu, CLS_MenuOptionInfo option)
        {
            int id = Db.Int(Db.Estuder, "SELECT TOP 1 ID FROM dbNIVMEN00 WHERE ID > 0 AND ((@UN IS NOT NULL AND UNIQUENAME00 = @UN) OR (@UN IS NULL AND IDPADRE00 = @PARENT AND OPCION00 = @CAPTION))",
                            "@UN", menu.UniqueName, "@PARENT", menu.ParentId, "@CAPTION", menu.OptionName);
            id = Db.Save(Db.Estuder, "dbNIVMEN00", id, "IDPADRE00", menu.ParentId, "OPCION00", menu.OptionName, "DESCRI00", menu.Description ?? "", "CLAVES00", menu.Code,
                         "PROGRAMCODE00", menu.ProgramCode, "UNIQUENAME00", menu.UniqueName, "ACTIVA00", menu.IsActive, "SYSTEMID00", menu.SystemId);
            if (option != null)
            {
                int fileId = Db.Int(Db.Estuder, "SELECT TOP 1 ID FROM dbDBFILE01 WHERE IDPADRE01 = @ID", "@ID", id);
                Db.Save(Db.Estuder, "dbDBFILE01", fileId, "IDPADRE01", id, "TIPO01", option.ItemType, "ARCHIVO01", option.FileFullPath ?? "", "PARAM01", option.Parameters ?? "",
                        "ICONO01", option.Icon ?? new byte[0], "URLDOC01", option.UrlDocumentation ?? "", "PROGRAMCODE", option.ProgramCode, "CLAVE01", option.Clave,
                        "LONGDESC01", option.LongDescription, "SHORTDESC01", option.ShortDescription);
            }
            return id;
        }

        public int CreateMenuOption(string uniqueName, int parentId, string caption, string description, string optionType, string fileOrCode, string parameters, byte[] icon, string urlDocumentation, string programCode)
            => CreateMenuItem(new CLS_MenuInfo { UniqueName = uniqueName, ParentId = parentId, OptionName = caption, Description = description, ProgramCode = programCode, SystemId = 1 },
                              new CLS_MenuOptionInfo { ItemType = new CLS_OptionType().GetId(optionType), FileFullPath = fileOrCode, Parameters = parameters, Icon = icon, UrlDocumentation = urlDocumentation, ProgramCode = programCode, Clave = uniqueName });

        public int CreateMenuOption(int parentId, string caption, string description, string optionType, int optionId, byte[] icon, string urlDocumentation, string programCode, string uniqueName)
            => CreateMenuOption(parentId, caption, description, optionType, "", optionId.ToString(), icon, urlDocumentation, programCode, uniqueName);

        public int CreateMenuOption(int parentId, string caption, string description, string optionType, string assemblyPath, string parameters, byte[] icon, string urlDocumentation, string programCode, string uniqueName)
            => CreateMenuItem(new CLS_MenuInfo { UniqueName = string.IsNullOrEmpty(uniqueName) ? null : uniqueName, ParentId = parentId, OptionName = caption, Description = description, ProgramCode = programCode, SystemId = 1 },
                              new CLS_MenuOptionInfo { ItemType = new CLS_OptionType().GetId(optionType), FileFullPath = assemblyPath, Parameters = parameters, Icon = icon, UrlDocumentation = urlDocumentation, ProgramCode = programCode });
    }
}
