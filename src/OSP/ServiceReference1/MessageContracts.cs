namespace Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1 {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class patientInfoBinding {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="patientInfoBinding", Namespace="http://zhyl.ws.web.his.vendor.example/", Order=0)]
        public Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoBindingBody Body;
        
        public patientInfoBinding() {
        }
        
        public patientInfoBinding(Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoBindingBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    public partial class patientInfoBindingBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string arg0;
        
        public patientInfoBindingBody() {
        }
        
        public patientInfoBindingBody(string arg0) {
            this.arg0 = arg0;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class patientInfoBindingResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="patientInfoBindingResponse", Namespace="http://zhyl.ws.web.his.vendor.example/", Order=0)]
        public Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoBindingResponseBody Body;
        
        public patientInfoBindingResponse() {
        }
        
        public patientInfoBindingResponse(Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoBindingResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    public partial class patientInfoBindingResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string @return;
        
        public patientInfoBindingResponseBody() {
        }
        
        public patientInfoBindingResponseBody(string @return) {
            this.@return = @return;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class patientInfoUnbinding {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="patientInfoUnbinding", Namespace="http://zhyl.ws.web.his.vendor.example/", Order=0)]
        public Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoUnbindingBody Body;
        
        public patientInfoUnbinding() {
        }
        
        public patientInfoUnbinding(Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoUnbindingBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    public partial class patientInfoUnbindingBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string arg0;
        
        public patientInfoUnbindingBody() {
        }
        
        public patientInfoUnbindingBody(string arg0) {
            this.arg0 = arg0;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class patientInfoUnbindingResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="patientInfoUnbindingResponse", Namespace="http://zhyl.ws.web.his.vendor.example/", Order=0)]
        public Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoUnbindingResponseBody Body;
        
        public patientInfoUnbindingResponse() {
        }
        
        public patientInfoUnbindingResponse(Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoUnbindingResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    public partial class patientInfoUnbindingResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string @return;
        
        public patientInfoUnbindingResponseBody() {
        }
        
        public patientInfoUnbindingResponseBody(string @return) {
            this.@return = @return;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getPatientInfo {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="getPatientInfo", Namespace="http://zhyl.ws.web.his.vendor.example/", Order=0)]
        public Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.getPatientInfoBody Body;
        
        public getPatientInfo() {
        }
        
        public getPatientInfo(Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.getPatientInfoBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    public partial class getPatientInfoBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string arg0;
        
        public getPatientInfoBody() {
        }
        
        public getPatientInfoBody(string arg0) {
            this.arg0 = arg0;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getPatientInfoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="getPatientInfoResponse", Namespace="http://zhyl.ws.web.his.vendor.example/", Order=0)]
        public Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.getPatientInfoResponseBody Body;
        
        public getPatientInfoResponse() {
        }
        
        public getPatientInfoResponse(Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.getPatientInfoResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="")]
    public partial class getPatientInfoResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string @return;
        
        public getPatientInfoResponseBody() {
        }
        
        public getPatientInfoResponseBody(string @return) {
            this.@return = @return;
        }
    }
    
}
