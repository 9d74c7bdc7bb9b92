using System;
using System.Text;
using System.ServiceModel;
using System.Data;
using System.Windows;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "GetEgaisOrgInfoResponse")]
    public class GetEgaisOrgInfoResponse
    {

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public System.Data.DataTable GetEgaisOrgInfoResult;

        public GetEgaisOrgInfoResponse()
        {
        }

        public GetEgaisOrgInfoResponse(System.Data.DataTable GetEgaisOrgInfoResult)
        {
            this.GetEgaisOrgInfoResult = GetEgaisOrgInfoResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class iOrgLicClient : Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>, iOrgLic
    {
        public static System.ServiceModel.EndpointAddress EndpointAddress = new System.ServiceModel.EndpointAddress(AllaRia2.Program.serviceUrl + "/org");

        public iOrgLicClient() :
                this(CreateDefaultBinding(), EndpointAddress)
        {
        }
        public iOrgLicClient(string url)
            :
            this(CreateDefaultBinding(), new System.ServiceModel.EndpointAddress(url))
        {
        }

        public iOrgLicClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress)
        {
            this.addProtectionRequirements(binding);
        }

        private GetOrgListResponse GetOrgList(GetOrgListRequest request)
        {
            Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.CFInvokeInfo();
            invokeInfo.Action = "http://tempuri.org/iOrgLic/GetOrgList";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "http://tempuri.org/iOrgLic/GetOrgListResponse";
            invokeInfo.ResponseIsWrapped = true;
            GetOrgListResponse retVal = this.Invoke<GetOrgListRequest, GetOrgListResponse>(invokeInfo, request);
            return retVal;
        }

        public DataTable GetOrgList(string IMEI, string Key, string INN, string KPP)
        {
            GetOrgListRequest inValue = new GetOrgListRequest(IMEI, Key, INN, KPP);
            GetOrgListResponse retVal = this.GetOrgList(inValue);

            return retVal.GetOrgListResult;
        }

        private GetEgaisOrgInfoResponse GetEgaisOrgInfo(GetEgaisOrgInfoRequest request)
        {
            Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.CFInvokeInfo invokeInfo = new Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.CFInvokeInfo();
            invokeInfo.Action = "http://tempuri.org/iOrgLic/GetEgaisOrgInfo";
            invokeInfo.RequestIsWrapped = true;
            invokeInfo.ReplyAction = "http://tempuri.org/iOrgLic/GetEgaisOrgInfoResponse";
            invokeInfo.ResponseIsWrapped = true;
            GetEgaisOrgInfoResponse retVal = this.Invoke<GetEgaisOrgInfoRequest, GetEgaisOrgInfoResponse>(invokeInfo, request);
            return retVal;
        }

        public DataTable GetEgaisOrgInfo(string IMEI, string Key, long orgid)
        {
            GetEgaisOrgInfoRequest inValue = new GetEgaisOrgInfoRequest(IMEI, Key, orgid);
            GetEgaisOrgInfoResponse retVal = this.GetEgaisOrgInfo(inValue);

            return retVal.GetEgaisOrgInfoResult;
        }

        public static System.ServiceModel.Channels.Binding CreateDefaultBinding()
        {
            System.ServiceModel.Channels.CustomBinding binding = new System.ServiceModel.Channels.CustomBinding();
            binding.Elements.Add(new System.ServiceModel.Channels.TextMessageEncodingBindingElement(System.ServiceModel.Channels.MessageVersion.Soap11, System.Text.Encoding.UTF8));
            System.ServiceModel.Channels.HttpTransportBindingElement desktopHttpTransport = new System.ServiceModel.Channels.HttpTransportBindingElement();
            desktopHttpTransport.MaxBufferPoolSize = 3000000;
            desktopHttpTransport.MaxBufferSize = 3000000;
            desktopHttpTransport.MaxReceivedMessageSize = 3000000;
            binding.Elements.Add(desktopHttpTransport);
            return binding;
        }
        private void addProtectionRequirements(System.ServiceModel.Channels.Binding binding)
        {
            if (!Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.IsSecureMessageBinding(binding))
                return;
            System.ServiceModel.Security.ChannelProtectionRequirements channelProtectionRequirements = new System.ServiceModel.Security.ChannelProtectionRequirements();
            Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.ApplyProtection("http://tempuri.org/iOrgLic/GetOrgList", channelProtectionRequirements.IncomingSignatureParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.ApplyProtection("http://tempuri.org/iOrgLic/GetOrgList", channelProtectionRequirements.IncomingEncryptionParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.ApplyProtection("http://tempuri.org/iOrgLic/GetEgaisOrgInfo", channelProtectionRequirements.IncomingSignatureParts, true);
            Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.ApplyProtection("http://tempuri.org/iOrgLic/GetEgaisOrgInfo", channelProtectionRequirements.IncomingEncryptionParts, true);
            if ((binding.MessageVersion.Addressing == System.ServiceModel.Channels.AddressingVersion.None))
            {
                Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.ApplyProtection("*", channelProtectionRequirements.OutgoingSignatureParts, true);
                Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.ApplyProtection("*", channelProtectionRequirements.OutgoingEncryptionParts, true);
            }
            else
            {
                Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.ApplyProtection("http://tempuri.org/iOrgLic/GetOrgListResponse", channelProtectionRequirements.OutgoingSignatureParts, true);
                Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.ApplyProtection("http://tempuri.org/iOrgLic/GetOrgListResponse", channelProtectionRequirements.OutgoingEncryptionParts, true);
                Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.ApplyProtection("http://tempuri.org/iOrgLic/GetEgaisOrgInfoResponse", channelProtectionRequirements.OutgoingSignatureParts, true);
                Microsoft.Tools.ServiceModel.CFClientBase<iOrgLic>.ApplyProtection("http://tempuri.org/iOrgLic/GetEgaisOrgInfoResponse", channelProtectionRequirements.OutgoingEncryptionParts, true);
            }
            this.Parameters.Add(channelProtectionRequirements);
        }
    }
