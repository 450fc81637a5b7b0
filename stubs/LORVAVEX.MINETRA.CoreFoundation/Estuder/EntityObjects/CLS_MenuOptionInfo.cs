// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects.CLS_MenuOptionInfo: what a menu
// item runs (row of dbDBFILE01): ItemType is an option type (EXE, DLL, REPORTE, DASHBOARD, SUBSET, LISTA...).
namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects
{
    public class CLS_MenuOptionInfo
    {
        public int MenuId { get; set; }
        public int ItemType { get; set; }
        public string Parameters { get; set; }
        public string LongDescription { get; set; }
        public string ShortDescription { get; set; }
        public string FileFullPath { get; set; }
        public string ProgramCode { get; set; }
        public string UrlDocumentation { get; set; }
        public string Clave { get; set; }
        public byte[] Icon { get; set; }
    }
}
