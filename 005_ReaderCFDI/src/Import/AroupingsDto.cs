/*
 * Plain data record: an integer Id plus Source, TypeCFDI and Name text.
 */
namespace ReaderCFDI.Import
{
    public class AroupingsDto
    {
        public int Id { get; set; }
        public string Source { get; set; }
        public string TypeCFDI { get; set; }
        public string Name { get; set; }
    }
}
