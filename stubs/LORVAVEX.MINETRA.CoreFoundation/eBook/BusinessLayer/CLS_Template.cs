// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_Template: the field
// template of a book; by name it is looked up in the platform table dbTEMPLATES.
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_Template
    {
        public CLS_Template()
        {
        }

        public CLS_Template(string templateName)
        {
            Description = templateName;
            Id = Db.Int(Db.System, "SELECT TOP 1 ID FROM dbTEMPLATES WHERE NAME = @NAME", "@NAME", templateName);
        }

        public int Id { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public CLS_Template_Field_Collection Fields { get; set; } = new CLS_Template_Field_Collection();
    }
}
