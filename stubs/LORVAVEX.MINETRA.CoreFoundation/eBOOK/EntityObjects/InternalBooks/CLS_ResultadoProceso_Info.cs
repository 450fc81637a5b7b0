// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_ResultadoProceso_Info:
// the result of one process execution (table dbRESULTADOPROCESO) and its detail rows (dbRESULTADOPROCESODET).
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks
{
    public class CLS_ResultadoProceso_Info
    {
        public CLS_ResultadoProceso_Info()
        {
        }

        public CLS_ResultadoProceso_Info(string processCode)
        {
            ProcessCode = processCode;
        }

        public class CLS_FieldRelation_Info
        {
            public string DetExecutionKey { get; set; }
            public string DetData0 { get; set; }
            public string DetData1 { get; set; }
            public string DetData2 { get; set; }
            public string DetData3 { get; set; }
            public string DetData4 { get; set; }
            public string DetData5 { get; set; }
            public string DetData6 { get; set; }
            public string DetData7 { get; set; }
            public string DetData8 { get; set; }
            public string DetData9 { get; set; }
            public string DetData10 { get; set; }
            public string DetData11 { get; set; }
            public string DetData12 { get; set; }
            public string DetData13 { get; set; }
            public string DetData14 { get; set; }
            public string DetData15 { get; set; }
            public string DetData16 { get; set; }
            public string DetData17 { get; set; }
            public string DetData18 { get; set; }
            public string DetData19 { get; set; }
        }

        public int Id { get; set; }
        public string ProcessCode { get; set; }
        public string ExecutionKey { get; set; }
        public int ProjectId { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string Data0 { get; set; }
        public string AttachedFiles { get; set; }
        public bool SuccessExecution { get; set; }
        public DateTime EndDate { get; set; }
        public List<CLS_FieldRelation_Info> FieldsRelations { get; set; }
    }
}
