namespace ConnectorSATCore.Authenticator {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://DescargaMasivaTerceros.gob.mx", ConfigurationName="Authenticator.IAutenticacion")]
    public interface IAutenticacion {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://DescargaMasivaTerceros.gob.mx/IAutenticacion/Autentica", ReplyAction="http://DescargaMasivaTerceros.gob.mx/IAutenticacion/AutenticaResponse")]
        string Autentica();
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IAutenticacionChannel : ConnectorSATCore.Authenticator.IAutenticacion, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class AutenticacionClient : System.ServiceModel.ClientBase<ConnectorSATCore.Authenticator.IAutenticacion>, ConnectorSATCore.Authenticator.IAutenticacion {
        
        public AutenticacionClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string Autentica() {
            return base.Channel.Autentica();
        }
    }
}
