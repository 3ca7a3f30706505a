namespace RALLAZO.PostCodeServiceReference {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AddressResult", Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public partial class AddressResult : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="StringResult", Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public partial class StringResult : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PhoneResult", Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public partial class PhoneResult : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PositionResult", Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public partial class PositionResult : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PhoneAddressResult", Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public partial class PhoneAddressResult : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DataResult", Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public partial class DataResult : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BooleanResult", Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public partial class BooleanResult : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ActivityCodeResult", Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public partial class ActivityCodeResult : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CertificateResult", Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public partial class CertificateResult : object {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="WorkshopResult", Namespace="http://tempuri.org/")]
    [System.SerializableAttribute()]
    public partial class WorkshopResult : object {
    }
}
