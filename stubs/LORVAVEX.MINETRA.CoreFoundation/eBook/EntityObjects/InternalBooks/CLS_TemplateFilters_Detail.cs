// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_TemplateFilters_Detail: one condition of a saved filter.
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    public class CLS_TemplateFilters_Detail
    {
        public string VariableName { get; set; }
        /// <summary>"Y" joins with AND, "O" with OR.</summary>
        public string Concatena { get; set; }
        public string FieldName { get; set; }
        public string FieldDescription { get; set; }
        public string FieldBookType { get; set; }
        public string SectionType { get; set; }
        public string Operator { get; set; }
        public string DefValue { get; set; }
    }
}
