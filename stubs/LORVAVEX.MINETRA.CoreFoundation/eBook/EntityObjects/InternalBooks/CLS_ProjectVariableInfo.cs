// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_ProjectVariableInfo: a project (environment) variable.
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    public class CLS_ProjectVariableInfo
    {
        public int Id { get; set; }
        public string ProgramName { get; set; }
        public string SectionName { get; set; }
        public string ClaveValue { get; set; }
        public string VariableName { get; set; }
        public float NumeroValue { get; set; }
        public System.DateTime? FechaValue { get; set; }
    }
}
