namespace Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1 {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class WsZhylClient : System.ServiceModel.ClientBase<IWsZhyl>, IWsZhyl {
        
        public WsZhylClient() {
        }
        
        public WsZhylClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WsZhylClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WsZhylClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WsZhylClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        patientInfoBindingResponse IWsZhyl.patientInfoBinding(patientInfoBinding request) {
            return base.Channel.patientInfoBinding(request);
        }
        
        public string patientInfoBinding(string arg0) {
            patientInfoBinding inValue = new patientInfoBinding();
            inValue.Body = new patientInfoBindingBody();
            inValue.Body.arg0 = arg0;
            patientInfoBindingResponse retVal = ((IWsZhyl)(this)).patientInfoBinding(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<patientInfoBindingResponse> IWsZhyl.patientInfoBindingAsync(patientInfoBinding request) {
            return base.Channel.patientInfoBindingAsync(request);
        }
        
        public System.Threading.Tasks.Task<patientInfoBindingResponse> patientInfoBindingAsync(string arg0) {
            patientInfoBinding inValue = new patientInfoBinding();
            inValue.Body = new patientInfoBindingBody();
            inValue.Body.arg0 = arg0;
            return ((IWsZhyl)(this)).patientInfoBindingAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        patientInfoUnbindingResponse IWsZhyl.patientInfoUnbinding(patientInfoUnbinding request) {
            return base.Channel.patientInfoUnbinding(request);
        }
        
        public string patientInfoUnbinding(string arg0) {
            patientInfoUnbinding inValue = new patientInfoUnbinding();
            inValue.Body = new patientInfoUnbindingBody();
            inValue.Body.arg0 = arg0;
            patientInfoUnbindingResponse retVal = ((IWsZhyl)(this)).patientInfoUnbinding(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<patientInfoUnbindingResponse> IWsZhyl.patientInfoUnbindingAsync(patientInfoUnbinding request) {
            return base.Channel.patientInfoUnbindingAsync(request);
        }
        
        public System.Threading.Tasks.Task<patientInfoUnbindingResponse> patientInfoUnbindingAsync(string arg0) {
            patientInfoUnbinding inValue = new patientInfoUnbinding();
            inValue.Body = new patientInfoUnbindingBody();
            inValue.Body.arg0 = arg0;
            return ((IWsZhyl)(this)).patientInfoUnbindingAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getPatientInfoResponse IWsZhyl.getPatientInfo(getPatientInfo request) {
            return base.Channel.getPatientInfo(request);
        }
        
        public string getPatientInfo(string arg0) {
            getPatientInfo inValue = new getPatientInfo();
            inValue.Body = new getPatientInfoBody();
            inValue.Body.arg0 = arg0;
            getPatientInfoResponse retVal = ((IWsZhyl)(this)).getPatientInfo(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getPatientInfoResponse> IWsZhyl.getPatientInfoAsync(getPatientInfo request) {
            return base.Channel.getPatientInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<getPatientInfoResponse> getPatientInfoAsync(string arg0) {
            getPatientInfo inValue = new getPatientInfo();
            inValue.Body = new getPatientInfoBody();
            inValue.Body.arg0 = arg0;
            return ((IWsZhyl)(this)).getPatientInfoAsync(inValue);
        }
    }
}
