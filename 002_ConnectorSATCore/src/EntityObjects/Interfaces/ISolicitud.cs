using System;

namespace ConnectorSATCore.EntityObjects.Interfaces
{
    /// <summary>
    /// The date properties are DateTime, so whoever builds the request must format them into the
    /// string form described below.
    /// </summary>
    public interface ISolicitud
    {
        /// <summary>
        /// Variable con la fecha en que se realiza la solicitud de descarga.
        /// </summary>
        DateTime FechaSolicitud { get; set; }

        /// <summary>
        /// Fecha o fecha/hora inicial del intervalo temporal de la solicitud de descarga.
        /// Aplica siempre al atributo o elemento cuya información de fecha se esté descargando.
        /// En caso de que el tipo de solicitud sea "CFDI" el intervalo aplica respecto a la fecha de certificación del comprobante en el SAT.
        /// El formato de este valor es: aaaa-mm-ddThh:mm:ss.ssssssZ
        /// Donde:
        /// aaaa-mm-dd será la fecha inicial de la descarga para cada CFDI que tengan la fecha de certificación dentro del rango seleccionado.
        /// T y Z son caracteres de texto constantes en formato de fecha y hora de XML.
        /// hh:mm:ss.ssssss es la hora, minutos, segundos y fracción de segundos.
        /// Estos últimos cuatro elementos pueden tomar un valor de 0 (cero) cuando el rango de descarga sea a partir del inicio de la fecha especificada en los primeros diez caracteres.
        /// Estos elementos son opcionales y pueden omitirse en su totalidad.
        /// En caso de ser indicados los elementos de hora se requieren hh:mm:ss y ss.ssss es opcional.
        /// </summary>
        DateTime FechaInicial { get; set; }

        /// <summary>
        /// Fecha o fecha/hora final del intervalo temporal de la solicitud de descarga.
        /// Aplica siempre al elemento cuya información de fecha se esté descargando.
        /// En caso de que el tipo de solicitud sea "CFDI" el intervalo aplica respecto a la fecha de certificación del comprobante en el SAT.
        /// El formato de este valor es: aaaa-mm-ddThh:mm:ss.ssssssZ
        /// Donde:
        /// aaaa-mm-dd será la fecha final de la descarga para cada CFDI que tengan la fecha de certificación dentro del rango seleccionado.
        /// T y Z son caracteres de texto constantes en formato de fecha y hora de XML.
        /// hh:mm:ss.ssssss es la hora, minutos, segundos y fracción de segundos.
        /// Estos últimos cuatro elementos pueden tomar un valor de 0 (cero) cuando el rango de descarga sea a partir del final de la fecha especificada;10 primeros caracteres.
        /// Estos elementos son opcionales y pueden omitirse en su totalidad.
        /// </summary>
        DateTime FechaFinal { get; set; }

        /// <summary>
        /// El RFC que realiza la solicitud de la información.
        /// </summary>
        string RFCSolicitante { get; set; }

        /// <summary>
        /// El RFC del emisor del comprobante a descargar.
        /// </summary>
        string RFCEmisor { get; set; }

        /// <summary>
        /// El RFC del receptor del comprobante a descargar.
        /// </summary>
        string RFCReceptor { get; set; }

        /// <summary>
        /// UUID de la solicitud, informado por el servicio
        /// </summary>
        string IdSolicitud { get; set; }
        /// <summary>
        /// CodEstatus and Mensaje hold the status code and message returned for the request. Status
        /// is a separate integer with its own read-only description.
        /// </summary>
        string CodEstatus { get; set; }
        string Mensaje { get; set; }
        int Status { get; set; }
        string DescripcionStatus { get; }
        /// <summary>
        /// UUID is read-only, so each implementation supplies it separately from the settable
        /// IdSolicitud.
        /// </summary>
        string UUID { get; }
    }
}
