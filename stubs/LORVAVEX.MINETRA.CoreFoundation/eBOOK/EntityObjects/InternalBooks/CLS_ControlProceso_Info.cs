// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks.CLS_ControlProceso_Info:
// the control row of one process execution (table dbCONTROLPROCESO).
using System;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.EntityObjects.InternalBooks
{
    public class CLS_ControlProceso_Info
    {
        public int Id { get; set; }
        public string ExecutionKey { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool Finished { get; set; }
        public bool NotificationSent { get; set; }
    }
}
