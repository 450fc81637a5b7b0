/*
 * Pairs a stored request with its response, keeping the request's Id in requestId.
 */
namespace ServerZeroCore.EntityObjects
{
    public class CLS_StoredRequest_Info
    {
        private LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Request m_request;

        public string requestId { get; set; }
        public LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Request request
        {
            get { return m_request; }
            // Setting request copies value.Id into requestId, so a null value throws; requestId
            // can still be set on its own afterwards.
            set
            {
                requestId = value.Id;
                m_request = value;
            }
        }
        public LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient.Response response { get; set; }
    }
}
