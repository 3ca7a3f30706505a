namespace RALLAZO.PostCodeServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PostCodeServiceReference.IPostCode")]
    public interface IPostCode {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetAddressByPostcode", ReplyAction="http://tempuri.org/IPostCode/GetAddressByPostcodeResponse")]
        RALLAZO.PostCodeServiceReference.AddressResult GetAddressByPostcode(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetAddressByPostcode", ReplyAction="http://tempuri.org/IPostCode/GetAddressByPostcodeResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.AddressResult> GetAddressByPostcodeAsync(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetAddressStringByPostCode", ReplyAction="http://tempuri.org/IPostCode/GetAddressStringByPostCodeResponse")]
        RALLAZO.PostCodeServiceReference.StringResult GetAddressStringByPostCode(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetAddressStringByPostCode", ReplyAction="http://tempuri.org/IPostCode/GetAddressStringByPostCodeResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.StringResult> GetAddressStringByPostCodeAsync(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetPhoneByPostcode", ReplyAction="http://tempuri.org/IPostCode/GetPhoneByPostcodeResponse")]
        RALLAZO.PostCodeServiceReference.PhoneResult GetPhoneByPostcode(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetPhoneByPostcode", ReplyAction="http://tempuri.org/IPostCode/GetPhoneByPostcodeResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.PhoneResult> GetPhoneByPostcodeAsync(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetPositionByPostcode", ReplyAction="http://tempuri.org/IPostCode/GetPositionByPostcodeResponse")]
        RALLAZO.PostCodeServiceReference.PositionResult GetPositionByPostcode(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetPositionByPostcode", ReplyAction="http://tempuri.org/IPostCode/GetPositionByPostcodeResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.PositionResult> GetPositionByPostcodeAsync(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetAddressAndPhoneByPostcode", ReplyAction="http://tempuri.org/IPostCode/GetAddressAndPhoneByPostcodeResponse")]
        RALLAZO.PostCodeServiceReference.PhoneAddressResult GetAddressAndPhoneByPostcode(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetAddressAndPhoneByPostcode", ReplyAction="http://tempuri.org/IPostCode/GetAddressAndPhoneByPostcodeResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.PhoneAddressResult> GetAddressAndPhoneByPostcodeAsync(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetDataByPostcode", ReplyAction="http://tempuri.org/IPostCode/GetDataByPostcodeResponse")]
        RALLAZO.PostCodeServiceReference.DataResult GetDataByPostcode(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetDataByPostcode", ReplyAction="http://tempuri.org/IPostCode/GetDataByPostcodeResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.DataResult> GetDataByPostcodeAsync(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetPostcodeByPhone", ReplyAction="http://tempuri.org/IPostCode/GetPostcodeByPhoneResponse")]
        RALLAZO.PostCodeServiceReference.StringResult GetPostcodeByPhone(string username, string messageHash, string preNo, string phoneNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetPostcodeByPhone", ReplyAction="http://tempuri.org/IPostCode/GetPostcodeByPhoneResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.StringResult> GetPostcodeByPhoneAsync(string username, string messageHash, string preNo, string phoneNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetAddressByPhone", ReplyAction="http://tempuri.org/IPostCode/GetAddressByPhoneResponse")]
        RALLAZO.PostCodeServiceReference.AddressResult GetAddressByPhone(string username, string messageHash, string preNo, string phoneNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetAddressByPhone", ReplyAction="http://tempuri.org/IPostCode/GetAddressByPhoneResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.AddressResult> GetAddressByPhoneAsync(string username, string messageHash, string preNo, string phoneNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetPostcodeAndAddressByPhone", ReplyAction="http://tempuri.org/IPostCode/GetPostcodeAndAddressByPhoneResponse")]
        RALLAZO.PostCodeServiceReference.AddressResult GetPostcodeAndAddressByPhone(string username, string messageHash, string preNo, string phoneNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetPostcodeAndAddressByPhone", ReplyAction="http://tempuri.org/IPostCode/GetPostcodeAndAddressByPhoneResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.AddressResult> GetPostcodeAndAddressByPhoneAsync(string username, string messageHash, string preNo, string phoneNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetPositionByPhone", ReplyAction="http://tempuri.org/IPostCode/GetPositionByPhoneResponse")]
        RALLAZO.PostCodeServiceReference.PositionResult GetPositionByPhone(string username, string messageHash, string preNo, string phoneNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetPositionByPhone", ReplyAction="http://tempuri.org/IPostCode/GetPositionByPhoneResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.PositionResult> GetPositionByPhoneAsync(string username, string messageHash, string preNo, string phoneNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/ValidatePostCode", ReplyAction="http://tempuri.org/IPostCode/ValidatePostCodeResponse")]
        RALLAZO.PostCodeServiceReference.BooleanResult ValidatePostCode(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/ValidatePostCode", ReplyAction="http://tempuri.org/IPostCode/ValidatePostCodeResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.BooleanResult> ValidatePostCodeAsync(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetDataByCertificateNo", ReplyAction="http://tempuri.org/IPostCode/GetDataByCertificateNoResponse")]
        RALLAZO.PostCodeServiceReference.DataResult GetDataByCertificateNo(string username, string messageHash, string certificateNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetDataByCertificateNo", ReplyAction="http://tempuri.org/IPostCode/GetDataByCertificateNoResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.DataResult> GetDataByCertificateNoAsync(string username, string messageHash, string certificateNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetActivityCodeByPostCode", ReplyAction="http://tempuri.org/IPostCode/GetActivityCodeByPostCodeResponse")]
        RALLAZO.PostCodeServiceReference.ActivityCodeResult GetActivityCodeByPostCode(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetActivityCodeByPostCode", ReplyAction="http://tempuri.org/IPostCode/GetActivityCodeByPostCodeResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.ActivityCodeResult> GetActivityCodeByPostCodeAsync(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetActivityCodeByPhone", ReplyAction="http://tempuri.org/IPostCode/GetActivityCodeByPhoneResponse")]
        RALLAZO.PostCodeServiceReference.ActivityCodeResult GetActivityCodeByPhone(string username, string messageHash, string preNo, string phoneNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetActivityCodeByPhone", ReplyAction="http://tempuri.org/IPostCode/GetActivityCodeByPhoneResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.ActivityCodeResult> GetActivityCodeByPhoneAsync(string username, string messageHash, string preNo, string phoneNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GenerateCertificate", ReplyAction="http://tempuri.org/IPostCode/GenerateCertificateResponse")]
        RALLAZO.PostCodeServiceReference.CertificateResult GenerateCertificate(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GenerateCertificate", ReplyAction="http://tempuri.org/IPostCode/GenerateCertificateResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.CertificateResult> GenerateCertificateAsync(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetPostCodeByAddress", ReplyAction="http://tempuri.org/IPostCode/GetPostCodeByAddressResponse")]
        RALLAZO.PostCodeServiceReference.StringResult GetPostCodeByAddress(string username, string messageHash, string address, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetPostCodeByAddress", ReplyAction="http://tempuri.org/IPostCode/GetPostCodeByAddressResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.StringResult> GetPostCodeByAddressAsync(string username, string messageHash, string address, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetWorkshopDataByPostcode", ReplyAction="http://tempuri.org/IPostCode/GetWorkshopDataByPostcodeResponse")]
        RALLAZO.PostCodeServiceReference.WorkshopResult GetWorkshopDataByPostcode(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetWorkshopDataByPostcode", ReplyAction="http://tempuri.org/IPostCode/GetWorkshopDataByPostcodeResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.WorkshopResult> GetWorkshopDataByPostcodeAsync(string username, string messageHash, string postcode, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetWorkshopDataByPhone", ReplyAction="http://tempuri.org/IPostCode/GetWorkshopDataByPhoneResponse")]
        RALLAZO.PostCodeServiceReference.WorkshopResult GetWorkshopDataByPhone(string username, string messageHash, string preNo, string phoneNo, string regionCode, string nodeCode, string clientName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPostCode/GetWorkshopDataByPhone", ReplyAction="http://tempuri.org/IPostCode/GetWorkshopDataByPhoneResponse")]
        System.Threading.Tasks.Task<RALLAZO.PostCodeServiceReference.WorkshopResult> GetWorkshopDataByPhoneAsync(string username, string messageHash, string preNo, string phoneNo, string regionCode, string nodeCode, string clientName);
    }
}
