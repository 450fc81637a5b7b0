/*
 * Log levels as explicit integers, with zero combining user and support.
 */
namespace CFDI.Draberex.Core.EntityObjects.Enums
{
    public enum eLogLevel
    {
        UserAndSupport = 0,
        User = 1,
        Support = 2
    }
}
