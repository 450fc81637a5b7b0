/*
 * Keeps a username and password pair as public field initialisers on a nested credentials class,
 * read wherever that class is instantiated.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Global
{
    using System.Reflection;

    [Obfuscation(Exclude = false, Feature = "apply to member * when method or constructor: virtualization")]
    internal class Authorization
    {
        public class SATProcessWSCredentials
        {
            public string Username = "<USERNAME>";
            public string Password = "<PASSWORD>";
        }
    }
}
