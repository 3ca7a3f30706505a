namespace RALLAZO.SmsNtswService {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SendSMSFrom", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class SendSMSFromRequest {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SendSMSFromResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class SendSMSFromResponse {
    }
}
