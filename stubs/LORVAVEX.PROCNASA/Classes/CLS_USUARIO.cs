// Stand-in for LORVAVEX.PROCNASA.Classes.CLS_USUARIO (maker's framework): the signed-in user.
namespace LORVAVEX.PROCNASA.Classes
{
    public class CLS_USUARIO
    {
        public string Login { get; set; }
    }
}
