namespace Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1 {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://zhyl.ws.web.his.vendor.example/", ConfigurationName="ServiceReference1.IWsZhyl")]
    public interface IWsZhyl {
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoBindingResponse patientInfoBinding(Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoBinding request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoBindingResponse> patientInfoBindingAsync(Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoBinding request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoUnbindingResponse patientInfoUnbinding(Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoUnbinding request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoUnbindingResponse> patientInfoUnbindingAsync(Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.patientInfoUnbinding request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.getPatientInfoResponse getPatientInfo(Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.getPatientInfo request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.getPatientInfoResponse> getPatientInfoAsync(Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1.getPatientInfo request);
    }
}
