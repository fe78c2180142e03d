namespace Zverejnovanie.ServiceRefDigiMesto {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceRefDigiMesto.IServiceDmWs")]
    public interface IServiceDmWs {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceDmWs/Getinfo", ReplyAction="http://tempuri.org/IServiceDmWs/GetinfoResponse")]
        string Getinfo(string vstup);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceDmWs/Getinfo", ReplyAction="http://tempuri.org/IServiceDmWs/GetinfoResponse")]
        System.Threading.Tasks.Task<string> GetinfoAsync(string vstup);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceDmWs/GetData", ReplyAction="http://tempuri.org/IServiceDmWs/GetDataResponse")]
        string GetData(string vstup);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceDmWs/GetData", ReplyAction="http://tempuri.org/IServiceDmWs/GetDataResponse")]
        System.Threading.Tasks.Task<string> GetDataAsync(string vstup);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceDmWs/WriteData", ReplyAction="http://tempuri.org/IServiceDmWs/WriteDataResponse")]
        string WriteData(string vstup);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IServiceDmWs/WriteData", ReplyAction="http://tempuri.org/IServiceDmWs/WriteDataResponse")]
        System.Threading.Tasks.Task<string> WriteDataAsync(string vstup);
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ServiceDmWsClient : System.ServiceModel.ClientBase<Zverejnovanie.ServiceRefDigiMesto.IServiceDmWs>, Zverejnovanie.ServiceRefDigiMesto.IServiceDmWs {
        
        public ServiceDmWsClient() {
        }
        
        public ServiceDmWsClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string Getinfo(string vstup) {
            return base.Channel.Getinfo(vstup);
        }
        
        public System.Threading.Tasks.Task<string> GetinfoAsync(string vstup) {
            return base.Channel.GetinfoAsync(vstup);
        }
        
        public string GetData(string vstup) {
            return base.Channel.GetData(vstup);
        }
        
        public System.Threading.Tasks.Task<string> GetDataAsync(string vstup) {
            return base.Channel.GetDataAsync(vstup);
        }
        
        public string WriteData(string vstup) {
            return base.Channel.WriteData(vstup);
        }
        
        public System.Threading.Tasks.Task<string> WriteDataAsync(string vstup) {
            return base.Channel.WriteDataAsync(vstup);
        }
    }
}
