// Stand-in for LORVAVEX.PROCNASA.GLOBAL (maker's framework): the process-wide configuration and signed-in user that the host sets at start-up.
namespace LORVAVEX.PROCNASA
{
    public static class GLOBAL
    {
        public static BusinessLayer.CLS_Config99 CONFIG { get; set; }
        public static Classes.CLS_USUARIO gUsuario { get; set; }
        public static BusinessLayer.CLS_ConfigCorp CONFIG_CORP { get; set; } = new BusinessLayer.CLS_ConfigCorp();
    }
}
