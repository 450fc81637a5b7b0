// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_Template_Fields: one field
// of a book template; SectionType 'E' = header table, 'D' = detail table.
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    public class CLS_Template_Fields
    {
        public char SectionType { get; set; } = 'E';
        public string FieldType { get; set; } = "TEXTO";
        public string FieldName { get; set; }
        public string Description { get; set; }
        public int Coord_X { get; set; }
        public int Coord_Y { get; set; }
        public int BaseField { get; set; }
        public int Width { get; set; }
        public int TabIndex { get; set; }
        public int Length { get; set; }
        public bool isMandatory { get; set; }
        public bool ActualizaChecka { get; set; }
        public string Letter { get; set; }
        public string DefaultValue { get; set; }
        public bool Hide { get; set; }
        public bool MultiLine { get; set; }
        public bool Read_Only { get; set; }
        public bool IsEmail { get; set; }
    }
}
