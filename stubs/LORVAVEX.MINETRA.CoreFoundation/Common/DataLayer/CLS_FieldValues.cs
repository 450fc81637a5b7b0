// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer.CLS_FieldValues: one field of a book row
// and its value as text, with the value's type when it is not plain text.
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;

namespace LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer
{
    public class CLS_FieldValues
    {
        public CLS_FieldValues(string fieldName, string value)
            : this(fieldName, value, ModEnums.FieldType.Text)
        {
        }

        public CLS_FieldValues(string fieldName, string value, ModEnums.FieldType fieldType)
        {
            FieldName = fieldName;
            Value = value;
            FieldType = fieldType;
        }

        public string FieldName { get; set; }
        public string Value { get; set; }
        public ModEnums.FieldType FieldType { get; set; }
    }
}
