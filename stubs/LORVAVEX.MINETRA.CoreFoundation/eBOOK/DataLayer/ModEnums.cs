// Stand-in for the host platform's LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums: the platform's enumerations.
namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer
{
    public static class ModEnums
    {
        /// <summary>How a field value given as text is stored.</summary>
        public enum FieldType
        {
            Text,
            Date
        }
    }
}
