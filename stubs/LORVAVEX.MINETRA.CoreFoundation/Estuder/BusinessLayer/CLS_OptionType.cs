// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer.CLS_OptionType: option types
// in the platform table dbOPTIONTYPES.
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer
{
    public class CLS_OptionType
    {
        /// <summary>0 when there is no option type with that code.</summary>
        public int GetId(string code) => Db.Int(Db.Estuder, "SELECT TOP 1 ID FROM dbOPTIONTYPES WHERE CODE = @CODE", "@CODE", code);

        public CLS_OptionTypeInfo GetEntityObject(string code) => new CLS_OptionTypeInfo { Id = GetId(code), Code = code };
    }
}
