namespace ConnectorSATCore.SolicitaDescargaService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://DescargaMasivaTerceros.sat.gob.mx", ConfigurationName="SolicitaDescargaService.ISolicitaDescargaService")]
    public interface ISolicitaDescargaService
    {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescar" +
            "gaEmitidos", ReplyAction="http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescar" +
            "gaEmitidosResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ConnectorSATCore.SolicitaDescargaService.RespuestaSolicitudDescMasTercero SolicitaDescargaEmitidos(ConnectorSATCore.SolicitaDescargaService.SolicitudDescargaMasivaTerceroEmitidos solicitud);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescar" +
            "gaEmitidos", ReplyAction="http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescar" +
            "gaEmitidosResponse")]
        System.Threading.Tasks.Task<ConnectorSATCore.SolicitaDescargaService.RespuestaSolicitudDescMasTercero> SolicitaDescargaEmitidosAsync(ConnectorSATCore.SolicitaDescargaService.SolicitudDescargaMasivaTerceroEmitidos solicitud);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescar" +
            "gaRecibidos", ReplyAction="http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescar" +
            "gaRecibidosResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ConnectorSATCore.SolicitaDescargaService.RespuestaSolicitudDescMasTercero SolicitaDescargaRecibidos(ConnectorSATCore.SolicitaDescargaService.SolicitudDescargaMasivaTerceroRecibidos solicitud);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescar" +
            "gaRecibidos", ReplyAction="http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescar" +
            "gaRecibidosResponse")]
        System.Threading.Tasks.Task<ConnectorSATCore.SolicitaDescargaService.RespuestaSolicitudDescMasTercero> SolicitaDescargaRecibidosAsync(ConnectorSATCore.SolicitaDescargaService.SolicitudDescargaMasivaTerceroRecibidos solicitud);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescar" +
            "gaFolio", ReplyAction="http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescar" +
            "gaFolioResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ConnectorSATCore.SolicitaDescargaService.RespuestaSolicitudDescMasTercero SolicitaDescargaFolio(ConnectorSATCore.SolicitaDescargaService.SolicitudDescargaMasivaTerceroFolio solicitud);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescar" +
            "gaFolio", ReplyAction="http://DescargaMasivaTerceros.sat.gob.mx/ISolicitaDescargaService/SolicitaDescar" +
            "gaFolioResponse")]
        System.Threading.Tasks.Task<ConnectorSATCore.SolicitaDescargaService.RespuestaSolicitudDescMasTercero> SolicitaDescargaFolioAsync(ConnectorSATCore.SolicitaDescargaService.SolicitudDescargaMasivaTerceroFolio solicitud);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://DescargaMasivaTerceros.sat.gob.mx")]
    public enum TipoDescargaMasivaTerceros {
        
        /// <remarks/>
        Metadata,
        
        /// <remarks/>
        CFDI,
        
        /// <remarks/>
        PDF,
        
        /// <remarks/>
        PDFCOCEMA,
        
        /// <remarks/>
        TXTUUIDMASIVA,
    }
}
