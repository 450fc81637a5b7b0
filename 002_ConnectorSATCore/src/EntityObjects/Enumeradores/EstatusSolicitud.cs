namespace ConnectorSATCore.EntityObjects.Enumeradores
{
    /// <summary>
    /// Values are implicit up to ExtraccionDetenidaPorEntorno, which is 34. The explicit 36 leaves
    /// 35 unused and makes the following members 37 to 41.
    /// </summary>
    public enum EstatusSolicitud
    {
        Nueva,
        Aceptada,
        EnProceso,
        Terminada,
        Error,
        Rechazada,
        Vencida,
        Descargando,
        Extrayendo,
        Importando,
        EsperaDescarga,
        Importada,
        DescargaFallida,
        ExtraccionFallida,
        ImportacionFallida,
        Recuperacion,
        Recuperando,
        EsperaRecuperacion,
        RecuperacionFallida,
        Recuperada,
        Descargada,
        NoRespondida,
        Detenido,
        NoLogrado,
        PorDividir,
        Desconocido,
        EnColaDescarga,
        PorDescargar,
        Extraido,
        Finalizado,
        PorExtraer,
        PorImportar,
        DetenidoPorEntorno,
        DetenidoPorSAT,
        ExtraccionDetenidaPorEntorno,
        /// <summary>
        /// Inserting a member before this line shifts every earlier value but not this one or those
        /// after it.
        /// </summary>
        PaqueteIcompleto = 36,
        ImportacionDetenidaPorEntorno,
        aFinalizar,
        Reintento,
        NoEncontrada,
        ErrorInterno,
        /// <summary>
        /// Firma de la solicitud rechazada. El SAT no tiene un EstadoSolicitud para este caso, así
        /// que toma el siguiente valor libre (42).
        /// </summary>
        BadSignature,
        /// <summary>
        /// Solicitud lista para descargar: es el EstadoSolicitud 3 del SAT, el mismo valor que Terminada.
        /// </summary>
        Ready = Terminada
    }
}
