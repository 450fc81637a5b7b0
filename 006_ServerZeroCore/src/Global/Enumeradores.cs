namespace ServerZeroCore.Global
{
    /// <summary>
    /// Enumeradores de la configuración. Se guardan como enteros en el archivo de configuración,
    /// así que el orden de cada uno no debe cambiar.
    /// </summary>
    public static class Enumeradores
    {
        /// <summary>
        /// UNA_VEZ corre en Date + Time; DIARIO cada Frequency días; SEMANAL cada Frequency semanas en
        /// DaysOfWeek; MENSUAL cada Frequency meses en DaysOfMonth; MONITOREO cada MonitorTime minutos.
        /// </summary>
        public enum ePeriodicidad
        {
            UNA_VEZ,
            DIARIO,
            SEMANAL,
            MENSUAL,
            MONITOREO
        }

        /// <summary>
        /// Qué hacer con los días del mes seleccionados que el mes no tiene (por ejemplo el 31 en
        /// abril): omitirlos, o correr el último día del mes.
        /// </summary>
        public enum eReglasMensuales
        {
            DIA_EXACTO,
            AJUSTAR_AL_ULTIMO_DIA
        }

        public enum eTipoTarea
        {
            NINGUNO,
            EJECUTAR_APLICACION,
            LISTA_DE_TAREAS,
            ENVIAR_CORREO,
            ENVIAR_NOTIFICACION_PUSH,
            MONITOREAR_APLICACION,
            MONITOREAR_BASE_DE_DATOS,
            MONITOREAR_EQUIPO_EN_RED,
            EJECUTAR_PROCESO,
            SOLICITUD_DE_NOTIFICACION,
            SOLICITUD_DE_NOTIFICACION_POR_WEB_SERVICE
        }

        public enum eTaskStatus
        {
            NINGUNO,
            OK,
            ERROR,
            RETRY_OK,
            TIME_OUT
        }

        public enum eModoEjecucion
        {
            PROGRAMADO,
            POR_USUARIO,
            REINTENTO,
            LISTA_DE_TAREAS,
            CONDICIONAL,
            REMOTO,
            TAREA_DEL_TIEMPO
        }
    }
}
