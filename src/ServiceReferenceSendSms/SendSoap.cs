namespace RALLAZO.ServiceReferenceSendSms {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReferenceSendSms.SendSoap")]
    public interface SendSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendSimpleSMS", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string[] SendSimpleSMS(string username, string password, string[] to, string from, string text, bool isflash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendSimpleSMS", ReplyAction="*")]
        System.Threading.Tasks.Task<string[]> SendSimpleSMSAsync(string username, string password, string[] to, string from, string text, bool isflash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendSimpleSMS2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string SendSimpleSMS2(string username, string password, string to, string from, string text, bool isflash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendSimpleSMS2", ReplyAction="*")]
        System.Threading.Tasks.Task<string> SendSimpleSMS2Async(string username, string password, string to, string from, string text, bool isflash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendSms", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RALLAZO.ServiceReferenceSendSms.SendSmsResponse SendSms(RALLAZO.ServiceReferenceSendSms.SendSmsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendSms", ReplyAction="*")]
        System.Threading.Tasks.Task<RALLAZO.ServiceReferenceSendSms.SendSmsResponse> SendSmsAsync(RALLAZO.ServiceReferenceSendSms.SendSmsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendWithDomain", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string SendWithDomain(string username, string password, string to, string from, string text, bool isflash, string domainName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SendWithDomain", ReplyAction="*")]
        System.Threading.Tasks.Task<string> SendWithDomainAsync(string username, string password, string to, string from, string text, bool isflash, string domainName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetSmsPrice", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        double GetSmsPrice(string username, string password, int irancellCount, int mtnCount, string from, string text);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetSmsPrice", ReplyAction="*")]
        System.Threading.Tasks.Task<double> GetSmsPriceAsync(string username, string password, int irancellCount, int mtnCount, string from, string text);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetCredit", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        double GetCredit(string username, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetCredit", ReplyAction="*")]
        System.Threading.Tasks.Task<double> GetCreditAsync(string username, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDelivery", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        int GetDelivery(long recId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDelivery", ReplyAction="*")]
        System.Threading.Tasks.Task<int> GetDeliveryAsync(long recId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDelivery2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        int GetDelivery2(string recId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDelivery2", ReplyAction="*")]
        System.Threading.Tasks.Task<int> GetDelivery2Async(string recId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetMultiDelivery", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RALLAZO.ServiceReferenceSendSms.GetMultiDeliveryResponse GetMultiDelivery(RALLAZO.ServiceReferenceSendSms.GetMultiDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetMultiDelivery", ReplyAction="*")]
        System.Threading.Tasks.Task<RALLAZO.ServiceReferenceSendSms.GetMultiDeliveryResponse> GetMultiDeliveryAsync(RALLAZO.ServiceReferenceSendSms.GetMultiDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetMultiDelivery2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string[] GetMultiDelivery2(string recId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetMultiDelivery2", ReplyAction="*")]
        System.Threading.Tasks.Task<string[]> GetMultiDelivery2Async(string recId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDeliveries", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        int[] GetDeliveries(long[] recIds, string username, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDeliveries", ReplyAction="*")]
        System.Threading.Tasks.Task<int[]> GetDeliveriesAsync(long[] recIds, string username, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDeliveries2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        int GetDeliveries2(string recId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDeliveries2", ReplyAction="*")]
        System.Threading.Tasks.Task<int> GetDeliveries2Async(string recId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDeliveries3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        int[] GetDeliveries3(string[] recId, string username, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDeliveries3", ReplyAction="*")]
        System.Threading.Tasks.Task<int[]> GetDeliveries3Async(string[] recId, string username, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetInboxCount", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        int GetInboxCount(string username, string password, bool isRead);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetInboxCount", ReplyAction="*")]
        System.Threading.Tasks.Task<int> GetInboxCountAsync(string username, string password, bool isRead);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getMessages", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RALLAZO.ServiceReferenceSendSms.BaseBL))]
        RALLAZO.ServiceReferenceSendSms.MessagesBL[] getMessages(string username, string password, int location, string from, int index, int count);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getMessages", ReplyAction="*")]
        System.Threading.Tasks.Task<RALLAZO.ServiceReferenceSendSms.MessagesBL[]> getMessagesAsync(string username, string password, int location, string from, int index, int count);
    }
}
