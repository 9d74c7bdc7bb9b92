/*
 * Proxy for a SOAP 1.1 service over HTTP with UTF-8 text encoding. Each public operation packs its
 * arguments into a request object and passes it to a private overload. That overload sets the
 * action and reply-action strings, calls the base class Invoke with wrapped request and response,
 * and the public method returns the single result field of the response. Every constructor routes
 * through the binding-and-address one, which adds message protection requirements only when the
 * base class reports the binding as a secure message binding. The parameterless constructor
 * targets the static EndpointAddress field, built from Program.serviceUrl plus "/up".
 */
using System.ServiceModel;


/// <summary>
/// Данный класс позволяет получить доступ к службе путем указания IMCM_Up.
/// </summary>
[global::System.Diagnostics.DebuggerStepThroughAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public class MCM_UpClient : Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>, IMCM_Up {
    
    /// <summary>
    /// EndpointAddress is a static field initialised when this class is first used. Reading
    /// Program.serviceUrl at that point forces Program's own static fields, including the vector
    /// from StartProc.getVector, to initialise first.
    /// </summary>
    public MCM_UpClient() : 
            this(CreateDefaultBinding(), EndpointAddress) {
    }
    
    /// <summary>
    /// The url string is used exactly as given: no "/up" suffix is appended, unlike the
    /// parameterless constructor, so the caller must pass the full endpoint address.
    /// </summary>
    public MCM_UpClient(string url) : 
            this(CreateDefaultBinding(), new System.ServiceModel.EndpointAddress(url)) {
    }
    
    public MCM_UpClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
        // Runs after the base constructor has stored the binding and address. For a binding that
        // is not a secure message binding, this call changes nothing.
        addProtectionRequirements(binding);
    }
    
    private GetOptionResponse GetOption(GetOptionRequest request) {
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo invokeinfo = new Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo();
        // The action string must match the service contract exactly. Each reply action here is the
        // request action with "Response" appended, and every operation in this class sets both
        // wrapped flags to true.
        invokeinfo.Action = "http://tempuri.org/IMCM_Up/GetOption";
        invokeinfo.RequestIsWrapped = true;
        invokeinfo.ReplyAction = "http://tempuri.org/IMCM_Up/GetOptionResponse";
        invokeinfo.ResponseIsWrapped = true;
        GetOptionResponse retVal = base.Invoke<GetOptionRequest, GetOptionResponse>(invokeinfo, request);
        return retVal;
    }
    
    /// <summary>
    /// Nothing here catches exceptions, so any error raised by Invoke reaches the caller. The byte
    /// array is the response's result field, returned without a null or length check.
    /// </summary>
    public byte[] GetOption(string IMEI, string Key, int Option) {
        GetOptionRequest inValue = new GetOptionRequest(IMEI, Key, Option);
        GetOptionResponse retVal = GetOption(inValue);
        return retVal.GetOptionResult;
    }
    
    private GetVersionInfoResponse GetVersionInfo(GetVersionInfoRequest request) {
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo invokeinfo = new Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo();
        invokeinfo.Action = "http://tempuri.org/IMCM_Up/GetVersionInfo";
        invokeinfo.RequestIsWrapped = true;
        invokeinfo.ReplyAction = "http://tempuri.org/IMCM_Up/GetVersionInfoResponse";
        invokeinfo.ResponseIsWrapped = true;
        GetVersionInfoResponse retVal = base.Invoke<GetVersionInfoRequest, GetVersionInfoResponse>(invokeinfo, request);
        return retVal;
    }
    
    /// <summary>
    /// Version and Model travel as plain strings. The ProductInfo object is taken directly from the
    /// response's result field.
    /// </summary>
    public ProductInfo GetVersionInfo(string IMEI, string Key, string Version, string Model) {
        GetVersionInfoRequest inValue = new GetVersionInfoRequest(IMEI, Key, Version, Model);
        GetVersionInfoResponse retVal = GetVersionInfo(inValue);
        return retVal.GetVersionInfoResult;
    }
    
    private GetVersionResponse GetVersion(GetVersionRequest request) {
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo invokeinfo = new Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo();
        invokeinfo.Action = "http://tempuri.org/IMCM_Up/GetVersion";
        invokeinfo.RequestIsWrapped = true;
        invokeinfo.ReplyAction = "http://tempuri.org/IMCM_Up/GetVersionResponse";
        invokeinfo.ResponseIsWrapped = true;
        GetVersionResponse retVal = base.Invoke<GetVersionRequest, GetVersionResponse>(invokeinfo, request);
        return retVal;
    }
    
    /// <summary>
    /// FileName is sent with the version, and the returned bytes are passed through unmodified. A
    /// payload larger than the binding's receive limit fails before it reaches this method.
    /// </summary>
    public byte[] GetVersion(string IMEI, string Key, string Version, string FileName) {
        GetVersionRequest inValue = new GetVersionRequest(IMEI, Key, Version, FileName);
        GetVersionResponse retVal = GetVersion(inValue);
        return retVal.GetVersionResult;
    }
    
    private RegisterDeviceResponse RegisterDevice(RegisterDeviceRequest request) {
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo invokeinfo = new Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo();
        invokeinfo.Action = "http://tempuri.org/IMCM_Up/RegisterDevice";
        invokeinfo.RequestIsWrapped = true;
        invokeinfo.ReplyAction = "http://tempuri.org/IMCM_Up/RegisterDeviceResponse";
        invokeinfo.ResponseIsWrapped = true;
        RegisterDeviceResponse retVal = base.Invoke<RegisterDeviceRequest, RegisterDeviceResponse>(invokeinfo, request);
        return retVal;
    }
    
    /// <summary>
    /// Unlike the other operations, this one sends a Serial and a free-form Info string instead of
    /// a Key, and returns the resulting DeviceInfo.
    /// </summary>
    public DeviceInfo RegisterDevice(string IMEI, string Serial, string Info) {
        RegisterDeviceRequest inValue = new RegisterDeviceRequest(IMEI, Serial, Info);
        RegisterDeviceResponse retVal = RegisterDevice(inValue);
        return retVal.RegisterDeviceResult;
    }
    
    private GetLibURLResponse GetLibURL(GetLibURLRequest request) {
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo invokeinfo = new Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo();
        invokeinfo.Action = "http://tempuri.org/IMCM_Up/GetLibURL";
        invokeinfo.RequestIsWrapped = true;
        invokeinfo.ReplyAction = "http://tempuri.org/IMCM_Up/GetLibURLResponse";
        invokeinfo.ResponseIsWrapped = true;
        GetLibURLResponse retVal = base.Invoke<GetLibURLRequest, GetLibURLResponse>(invokeinfo, request);
        return retVal;
    }
    
    /// <summary>
    /// Returns only the string result of the response; the caller must interpret it.
    /// </summary>
    public string GetLibURL(string IMEI, string Key, string Version) {
        GetLibURLRequest inValue = new GetLibURLRequest(IMEI, Key, Version);
        GetLibURLResponse retVal = GetLibURL(inValue);
        return retVal.GetLibURLResult;
    }
    
    private StartCheckResponse StartCheck(StartCheckRequest request) {
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo invokeinfo = new Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo();
        invokeinfo.Action = "http://tempuri.org/IMCM_Up/StartCheck";
        invokeinfo.RequestIsWrapped = true;
        invokeinfo.ReplyAction = "http://tempuri.org/IMCM_Up/StartCheckResponse";
        invokeinfo.ResponseIsWrapped = true;
        StartCheckResponse retVal = base.Invoke<StartCheckRequest, StartCheckResponse>(invokeinfo, request);
        return retVal;
    }
    
    /// <summary>
    /// Sends just the IMEI and Key and returns the DeviceInfo from the response.
    /// </summary>
    public DeviceInfo StartCheck(string IMEI, string Key) {
        StartCheckRequest inValue = new StartCheckRequest(IMEI, Key);
        StartCheckResponse retVal = StartCheck(inValue);
        return retVal.StartCheckResult;
    }
    
    private UploadInfoResponse UploadInfo(UploadInfoRequest request) {
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo invokeinfo = new Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.CFInvokeInfo();
        invokeinfo.Action = "http://tempuri.org/IMCM_Up/UploadInfo";
        invokeinfo.RequestIsWrapped = true;
        invokeinfo.ReplyAction = "http://tempuri.org/IMCM_Up/UploadInfoResponse";
        invokeinfo.ResponseIsWrapped = true;
        UploadInfoResponse retVal = base.Invoke<UploadInfoRequest, UploadInfoResponse>(invokeinfo, request);
        return retVal;
    }
    
    /// <summary>
    /// Data is typed as object, so whatever is passed must be serialisable by the contract's
    /// serializer. The method returns the service's boolean result.
    /// </summary>
    public bool UploadInfo(string IMEI, object Data, string Info, byte[] ScreenShot) {
        UploadInfoRequest inValue = new UploadInfoRequest(IMEI, Data, Info, ScreenShot);
        UploadInfoResponse retVal = UploadInfo(inValue);
        return retVal.UploadInfoResult;
    }
    /// <summary>
    /// Builds a two-element custom binding: a SOAP 1.1 UTF-8 text encoder followed by the HTTP
    /// transport. The transport must stay the last element of a custom binding. The receive limit
    /// is 10485760 = 10 × 1024 × 1024 bytes, so any response over 10 MB, such as a large GetVersion
    /// payload, is rejected. SOAP 1.1 carries no WS-Addressing, which is why
    /// addProtectionRequirements would take its wildcard branch for this binding.
    /// </summary>
    public static System.ServiceModel.Channels.Binding CreateDefaultBinding() {
        System.ServiceModel.Channels.CustomBinding result = new System.ServiceModel.Channels.CustomBinding();
        result.Elements.Add(new System.ServiceModel.Channels.TextMessageEncodingBindingElement(System.ServiceModel.Channels.MessageVersion.Soap11, System.Text.Encoding.UTF8));
        System.ServiceModel.Channels.HttpTransportBindingElement httpBind = new System.ServiceModel.Channels.HttpTransportBindingElement();
        httpBind. MaxReceivedMessageSize = 10485760L;
        result.Elements.Add(httpBind);
        return result;
    }
    
    private void addProtectionRequirements(System.ServiceModel.Channels.Binding binding) {
        // This early return keeps plain bindings free of any protection parameters.
        if (! Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.IsSecureMessageBinding(binding))  {
            return ;
        }
System.ServiceModel.Security.ChannelProtectionRequirements protectionRequirements = new System.ServiceModel.Security.ChannelProtectionRequirements();
        // Marks incoming signature and encryption parts for each of the seven operation actions.
        // Each action appears twice, once per part list, so a new operation needs both lines here
        // and both response lines below.
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetOption", protectionRequirements.IncomingSignatureParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetOption", protectionRequirements.IncomingEncryptionParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetVersionInfo", protectionRequirements.IncomingSignatureParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetVersionInfo", protectionRequirements.IncomingEncryptionParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetVersion", protectionRequirements.IncomingSignatureParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetVersion", protectionRequirements.IncomingEncryptionParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/RegisterDevice", protectionRequirements.IncomingSignatureParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/RegisterDevice", protectionRequirements.IncomingEncryptionParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetLibURL", protectionRequirements.IncomingSignatureParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetLibURL", protectionRequirements.IncomingEncryptionParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/StartCheck", protectionRequirements.IncomingSignatureParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/StartCheck", protectionRequirements.IncomingEncryptionParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/UploadInfo", protectionRequirements.IncomingSignatureParts, true);
        Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/UploadInfo", protectionRequirements.IncomingEncryptionParts, true);
        // Without addressing, the outgoing signature and encryption parts are applied to every
        // action through the "*" wildcard. With addressing, each of the seven response actions is
        // listed individually.
        if ((binding.MessageVersion.Addressing == System.ServiceModel.Channels.AddressingVersion.None)) {
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("*", protectionRequirements.OutgoingSignatureParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("*", protectionRequirements.OutgoingEncryptionParts, true);
        }
        else {
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetOptionResponse", protectionRequirements.OutgoingSignatureParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetOptionResponse", protectionRequirements.OutgoingEncryptionParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetVersionInfoResponse", protectionRequirements.OutgoingSignatureParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetVersionInfoResponse", protectionRequirements.OutgoingEncryptionParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetVersionResponse", protectionRequirements.OutgoingSignatureParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetVersionResponse", protectionRequirements.OutgoingEncryptionParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/RegisterDeviceResponse", protectionRequirements.OutgoingSignatureParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/RegisterDeviceResponse", protectionRequirements.OutgoingEncryptionParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetLibURLResponse", protectionRequirements.OutgoingSignatureParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/GetLibURLResponse", protectionRequirements.OutgoingEncryptionParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/StartCheckResponse", protectionRequirements.OutgoingSignatureParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/StartCheckResponse", protectionRequirements.OutgoingEncryptionParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/UploadInfoResponse", protectionRequirements.OutgoingSignatureParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<IMCM_Up>.ApplyProtection("http://tempuri.org/IMCM_Up/UploadInfoResponse", protectionRequirements.OutgoingEncryptionParts, true);
        }
        // The filled requirements object is stored in the base class Parameters collection;
        // nothing in this class reads it back.
        base.Parameters.Add(protectionRequirements);
    }
    /// <summary>
    /// The field is public and static but not readonly. Assigning a new address redirects clients
    /// created later with the parameterless constructor, not existing ones.
    /// </summary>
    public static System.ServiceModel.EndpointAddress EndpointAddress = new System.ServiceModel.EndpointAddress(AllaRia2.Program.serviceUrl + "/up");
}
