// Stand-in for LORVAVEX.PROCNASA.Classes.CLS_USUARIO (maker's framework): the signed-in user, and the users of the
// password database (table dbTABPASS; group members in dbGRUPOSUSUARIOS) looked up by login, initials, position or group.
using System.Collections;
using System.Data;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.PROCNASA.Classes
{
    public class CLS_USUARIO
    {
        public string Login { get; set; }
        public string Iniciales { get; set; }
        public string Correo { get; set; }

        private static CLS_USUARIO GetUsuario(string column, string value)
        {
            DataTable t = SqlHelper.ExecuteDatatable($"SELECT TOP 1 LOGIN, INICIALES, EMAIL FROM dbTABPASS WHERE {column} = @VALUE", new Hashtable { { "@VALUE", value ?? string.Empty } }, GLOBAL.CONFIG?.PassConnectionString, 30);
            if (t.Rows.Count == 0) return null;
            DataRow r = t.Rows[0];
            return new CLS_USUARIO { Login = r["LOGIN"].ToString(), Iniciales = r["INICIALES"].ToString(), Correo = r["EMAIL"].ToString() };
        }

        public static CLS_USUARIO GetUsuaurioByLogin_(string login) => GetUsuario("LOGIN", login);

        public static CLS_USUARIO GetUsuaurioByIniciales_(string iniciales) => GetUsuario("INICIALES", iniciales);

        /// <summary>Users of a position; column EMAIL.</summary>
        public static DataTable GetAllUserByClavePuesto_(string clavePuesto)
            => SqlHelper.ExecuteDatatable("SELECT LOGIN, INICIALES, EMAIL FROM dbTABPASS WHERE CLAVEPUESTO = @CLAVE", new Hashtable { { "@CLAVE", clavePuesto ?? string.Empty } }, GLOBAL.CONFIG?.PassConnectionString, 30);

        /// <summary>Users of a group; column EMAIL.</summary>
        public static DataTable GetAllUserByClaveGroups_(string claveGrupo)
            => SqlHelper.ExecuteDatatable("SELECT U.LOGIN, U.INICIALES, U.EMAIL FROM dbTABPASS U INNER JOIN dbGRUPOSUSUARIOS G ON G.LOGIN = U.LOGIN WHERE G.CLAVEGRUPO = @CLAVE", new Hashtable { { "@CLAVE", claveGrupo ?? string.Empty } }, GLOBAL.CONFIG?.PassConnectionString, 30);
    }
}
