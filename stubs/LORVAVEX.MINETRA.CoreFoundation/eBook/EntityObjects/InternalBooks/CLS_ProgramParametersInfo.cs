// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_ProgramParametersInfo:
// a parameter of a platform procedure; Type ENTRADA (input) or SALIDA (output).
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    public class CLS_ProgramParametersInfo
    {
        public int Id { get; set; }
        public int ProcedureId { get; set; }
        public int IdHelp { get; set; }
        public int EnvironmentVariable { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string FieldType { get; set; }
        public string Comparator { get; set; }
        public string DefaultValue { get; set; }
        public string Type { get; set; }
        public bool Mandatory { get; set; }
        public bool Read_Only { get; set; }
    }
}
