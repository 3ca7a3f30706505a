namespace RALLAZO.SmsNtswService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SmsNtswService.SendSMSFromPortType")]
    public interface SendSMSFromPortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INTSWWebService/SendSMSFrom", ReplyAction="//tempuri.org/INTSWWebService/SendSMSFromResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RALLAZO.SmsNtswService.SendSMSFromResponse SendSMSFrom(RALLAZO.SmsNtswService.SendSMSFromRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INTSWWebService/SendSMSFrom", ReplyAction="//tempuri.org/INTSWWebService/SendSMSFromResponse")]
        System.Threading.Tasks.Task<RALLAZO.SmsNtswService.SendSMSFromResponse> SendSMSFromAsync(RALLAZO.SmsNtswService.SendSMSFromRequest request);
    }
}
