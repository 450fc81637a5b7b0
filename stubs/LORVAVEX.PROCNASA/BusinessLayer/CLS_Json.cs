// Stand-in for LORVAVEX.PROCNASA.BusinessLayer.CLS_Json of the maker's framework: JSON helpers
// over Newtonsoft.Json, with the two members the parts call.
using System;
using Newtonsoft.Json;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public static partial class CLS_Json
    {
        public static string SerializeObject(object Value)
        {
            return JsonConvert.SerializeObject(Value);
        }

        public static object DeserializeObject(string Value, Type Type)
        {
            return JsonConvert.DeserializeObject(Value, Type);
        }
    }
}
