// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_Template_Field_Collection.
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    public class CLS_Template_Field_Collection : List<CLS_Template_Fields>
    {
        public bool Contains(string fieldName) => Exists(f => string.Equals(f.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));

        /// <summary>The field of the given name in the section ('E' header, 'D' detail), or null.</summary>
        public CLS_Template_Fields GetField(string fieldName, char sectionType)
            => Find(f => f.SectionType == sectionType && string.Equals(f.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
    }
}
