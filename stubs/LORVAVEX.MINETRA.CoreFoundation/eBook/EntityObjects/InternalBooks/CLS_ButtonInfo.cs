// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks.CLS_ButtonInfo: a
// button added to a subset or integrator that runs a procedure, report or program (dbBUTTONS).
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    public class CLS_ButtonInfo
    {
        public enum eProgramName { eSubSet, eIntegrador }
        public enum eSectionProgramName { eSectionList, eSectionHeader, eSectionDetail }
        public enum eType { PROCEDURE, REPORT, PROGRAM, SUBSET }

        public int Id { get; set; }
        public int IdConfiguracion { get; set; }
        public string ProgramName { get; set; }
        public string ProgramSectionName { get; set; }
        public string Prompt { get; set; }
        public string Description { get; set; }
        public string OptionTypeId { get; set; }
        public eType ProcessType { get; set; }
        public CLS_OptionTypeInfo.eMinetraElement MinetraOptionType { get; set; }
        public bool UpdateAfterExecution { get; set; }
        public bool Enabled { get; set; }
    }
}
