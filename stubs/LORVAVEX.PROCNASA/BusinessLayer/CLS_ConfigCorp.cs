// Stand-in for the corporate configuration of the maker's framework (GLOBAL.CONFIG_CORP): the connection to the maker's
// corporate database, where process results are copied.
namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public class CLS_ConfigCorp
    {
        public string DbConsoftConnectionString { get; set; }
    }
}
