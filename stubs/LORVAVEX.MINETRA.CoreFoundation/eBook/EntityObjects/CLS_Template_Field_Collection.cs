// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_Template_Field_Collection.
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    public class CLS_Template_Field_Collection : List<CLS_Template_Fields>
    {
    }
}
