// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.CLS_ReportQuestionInfo: a prompt
// (parameter) of a saved report (row of dbconf_variablesx).
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    public class CLS_ReportQuestionInfo
    {
        public int Id { get; set; }
        public string FilterName { get; set; }
        public string FilterPrompt { get; set; }
        /// <summary>NUMERO, TEXTO, FECHA or CLAVE.</summary>
        public string FieldType { get; set; }
        public string CompareOperator { get; set; }
        public string DefaultValue { get; set; }
        public bool Obligatorio { get; set; }
        public bool SoloLectura { get; set; }
        public int HelpId { get; set; }
    }
}
