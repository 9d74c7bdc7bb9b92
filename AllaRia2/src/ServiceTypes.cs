using System;
using System.Data;

    /// <summary>
    /// Данные терминала, которые возвращает служба регистрации.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public class DeviceInfo
    {
        public string AuthKey;
        public string ErrorMessage;
        public string OrgName;
        public string OrgINN;
        public string OrgKPP;
        public string SerialNumber;
        public bool ov;
        public string Fio;
    }

    /// <summary>
    /// Сведения о версии программы на сервере.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public class ProductInfo
    {
        public string Version;
        public string FileName;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public interface IMCM_Up
    {
        byte[] GetOption(string IMEI, string Key, int Option);
        ProductInfo GetVersionInfo(string IMEI, string Key, string Version, string Model);
        byte[] GetVersion(string IMEI, string Key, string Version, string FileName);
        DeviceInfo RegisterDevice(string IMEI, string Serial, string Info);
        string GetLibURL(string IMEI, string Key, string Version);
        DeviceInfo StartCheck(string IMEI, string Key);
        bool UploadInfo(string IMEI, object Data, string Info, byte[] ScreenShot);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public interface iOrgLic
    {
        System.Data.DataTable GetOrgList(string IMEI, string Key, string INN, string KPP);
        System.Data.DataTable GetEgaisOrgInfo(string IMEI, string Key, long orgid);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "GetOption")]
    public class GetOptionRequest
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string IMEI;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string Key;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public int Option;

        public GetOptionRequest()
        {
        }

        public GetOptionRequest(string IMEI, string Key, int Option)
        {
            this.IMEI = IMEI;
            this.Key = Key;
            this.Option = Option;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "GetOptionResponse")]
    public class GetOptionResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public byte[] GetOptionResult;

        public GetOptionResponse()
        {
        }

        public GetOptionResponse(byte[] GetOptionResult)
        {
            this.GetOptionResult = GetOptionResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "GetVersionInfo")]
    public class GetVersionInfoRequest
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string IMEI;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string Key;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string Version;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 3)]
        public string Model;

        public GetVersionInfoRequest()
        {
        }

        public GetVersionInfoRequest(string IMEI, string Key, string Version, string Model)
        {
            this.IMEI = IMEI;
            this.Key = Key;
            this.Version = Version;
            this.Model = Model;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "GetVersionInfoResponse")]
    public class GetVersionInfoResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public ProductInfo GetVersionInfoResult;

        public GetVersionInfoResponse()
        {
        }

        public GetVersionInfoResponse(ProductInfo GetVersionInfoResult)
        {
            this.GetVersionInfoResult = GetVersionInfoResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "GetVersion")]
    public class GetVersionRequest
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string IMEI;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string Key;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string Version;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 3)]
        public string FileName;

        public GetVersionRequest()
        {
        }

        public GetVersionRequest(string IMEI, string Key, string Version, string FileName)
        {
            this.IMEI = IMEI;
            this.Key = Key;
            this.Version = Version;
            this.FileName = FileName;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "GetVersionResponse")]
    public class GetVersionResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public byte[] GetVersionResult;

        public GetVersionResponse()
        {
        }

        public GetVersionResponse(byte[] GetVersionResult)
        {
            this.GetVersionResult = GetVersionResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "RegisterDevice")]
    public class RegisterDeviceRequest
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string IMEI;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string Serial;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string Info;

        public RegisterDeviceRequest()
        {
        }

        public RegisterDeviceRequest(string IMEI, string Serial, string Info)
        {
            this.IMEI = IMEI;
            this.Serial = Serial;
            this.Info = Info;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "RegisterDeviceResponse")]
    public class RegisterDeviceResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public DeviceInfo RegisterDeviceResult;

        public RegisterDeviceResponse()
        {
        }

        public RegisterDeviceResponse(DeviceInfo RegisterDeviceResult)
        {
            this.RegisterDeviceResult = RegisterDeviceResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "GetLibURL")]
    public class GetLibURLRequest
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string IMEI;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string Key;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string Version;

        public GetLibURLRequest()
        {
        }

        public GetLibURLRequest(string IMEI, string Key, string Version)
        {
            this.IMEI = IMEI;
            this.Key = Key;
            this.Version = Version;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "GetLibURLResponse")]
    public class GetLibURLResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string GetLibURLResult;

        public GetLibURLResponse()
        {
        }

        public GetLibURLResponse(string GetLibURLResult)
        {
            this.GetLibURLResult = GetLibURLResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "StartCheck")]
    public class StartCheckRequest
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string IMEI;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string Key;

        public StartCheckRequest()
        {
        }

        public StartCheckRequest(string IMEI, string Key)
        {
            this.IMEI = IMEI;
            this.Key = Key;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "StartCheckResponse")]
    public class StartCheckResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public DeviceInfo StartCheckResult;

        public StartCheckResponse()
        {
        }

        public StartCheckResponse(DeviceInfo StartCheckResult)
        {
            this.StartCheckResult = StartCheckResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "UploadInfo")]
    public class UploadInfoRequest
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string IMEI;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public object Data;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string Info;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 3)]
        public byte[] ScreenShot;

        public UploadInfoRequest()
        {
        }

        public UploadInfoRequest(string IMEI, object Data, string Info, byte[] ScreenShot)
        {
            this.IMEI = IMEI;
            this.Data = Data;
            this.Info = Info;
            this.ScreenShot = ScreenShot;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "UploadInfoResponse")]
    public class UploadInfoResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public bool UploadInfoResult;

        public UploadInfoResponse()
        {
        }

        public UploadInfoResponse(bool UploadInfoResult)
        {
            this.UploadInfoResult = UploadInfoResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "GetOrgList")]
    public class GetOrgListRequest
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string IMEI;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string Key;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 2)]
        public string INN;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 3)]
        public string KPP;

        public GetOrgListRequest()
        {
        }

        public GetOrgListRequest(string IMEI, string Key, string INN, string KPP)
        {
            this.IMEI = IMEI;
            this.Key = Key;
            this.INN = INN;
            this.KPP = KPP;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "GetOrgListResponse")]
    public class GetOrgListResponse
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public System.Data.DataTable GetOrgListResult;

        public GetOrgListResponse()
        {
        }

        public GetOrgListResponse(System.Data.DataTable GetOrgListResult)
        {
            this.GetOrgListResult = GetOrgListResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/", ElementName = "GetEgaisOrgInfo")]
    public class GetEgaisOrgInfoRequest
    {
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 0)]
        public string IMEI;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", IsNullable = true, Order = 1)]
        public string Key;

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public long orgid;

        public GetEgaisOrgInfoRequest()
        {
        }

        public GetEgaisOrgInfoRequest(string IMEI, string Key, long orgid)
        {
            this.IMEI = IMEI;
            this.Key = Key;
            this.orgid = orgid;
        }
    }
