// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_BookStructure: a book a
// module asks the platform to create (catalog entry, template, header and detail tables).
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_BookStructure
    {
        public CLS_BookStructure(string assemblyName, CLS_BookInfo bookInfo, string description, CLS_Template template)
        {
            AssemblyName = assemblyName;
            BookInfo = bookInfo;
            Description = description;
            Template = template;
        }

        public string AssemblyName { get; set; }
        public CLS_BookInfo BookInfo { get; set; }
        public string Description { get; set; }
        public CLS_Template Template { get; set; }
    }
}
