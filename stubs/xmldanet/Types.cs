// Stand-in for the OPC XML-DA client library's request, reply and value types (xmldanet.xmlda)
// and the OPC .NET API's quality enum (Opc.Da): only the members that StudioOpcManaged uses.
using System;
using System.Xml;

namespace Opc.Da
{
    /// <summary>
    /// The OPC DA quality values.
    /// </summary>
    public enum qualityBits
    {
        bad = 0x00,
        badConfigurationError = 0x04,
        badNotConnected = 0x08,
        badDeviceFailure = 0x0C,
        badSensorFailure = 0x10,
        badLastKnownValue = 0x14,
        badCommFailure = 0x18,
        badOutOfService = 0x1C,
        badWaitingForInitialData = 0x20,
        uncertain = 0x40,
        uncertainLastUsableValue = 0x44,
        uncertainSensorNotAccurate = 0x50,
        uncertainEUExceeded = 0x54,
        uncertainSubNormal = 0x58,
        good = 0xC0,
        goodLocalOverride = 0xD8
    }
}

namespace xmldanet.xmlda
{
    public enum qualityBits
    {
        bad = 0x00,
        badConfigurationError = 0x04,
        badNotConnected = 0x08,
        badDeviceFailure = 0x0C,
        badSensorFailure = 0x10,
        badLastKnownValue = 0x14,
        badCommFailure = 0x18,
        badOutOfService = 0x1C,
        badWaitingForInitialData = 0x20,
        uncertain = 0x40,
        uncertainLastUsableValue = 0x44,
        uncertainSensorNotAccurate = 0x50,
        uncertainEUExceeded = 0x54,
        uncertainSubNormal = 0x58,
        good = 0xC0,
        goodLocalOverride = 0xD8
    }

    public enum serverState { running, failed, noConfig, suspended, test, commFault }

    public class ServerStatus
    {
        public string StatusInfo;
    }

    public class ReplyBase
    {
        public DateTime RcvTime;
        public DateTime ReplyTime;
        public serverState ServerState;
    }

    public class RequestOptions
    {
        public bool ReturnErrorText = true;
        public bool ReturnDiagnosticInfo;
        public bool ReturnItemTime;
        public bool ReturnItemPath;
        public bool ReturnItemName;
        public string ClientRequestHandle;
    }

    public class OPCQuality
    {
        public qualityBits QualityField = qualityBits.good;
    }

    public class OPCError
    {
        public XmlQualifiedName ID;
        public string Text;
    }

    public class ItemValue
    {
        public object Value;
        public OPCQuality Quality;
        public DateTime Timestamp;
        public bool TimestampSpecified;
        public XmlQualifiedName ResultID;
        public string ItemPath;
        public string ItemName;
        public string ClientItemHandle;
    }

    public class ReplyItemList
    {
        public ItemValue[] Items;
    }

    public class ReadRequestItem
    {
        public string ItemPath;
        public string ItemName;
        public string ClientItemHandle;
        public int MaxAge;
        public bool MaxAgeSpecified;
    }

    public class ReadRequestItemList
    {
        public ReadRequestItem[] Items;
        public int MaxAge;
    }

    public class WriteRequestItemList
    {
        public ItemValue[] Items;
    }

    public class SubscribeRequestItem
    {
        public string ItemPath;
        public string ItemName;
        public string ClientItemHandle;
    }

    public class SubscribeRequestItemList
    {
        public SubscribeRequestItem[] Items;
        public bool EnableBuffering;
        public bool EnableBufferingSpecified;
        public int RequestedSamplingRate;
        public bool RequestedSamplingRateSpecified;
    }

    public class SubscribeItemValue
    {
        public ItemValue ItemValue;
    }

    public class SubscribeReplyItemList
    {
        public SubscribeItemValue[] Items;
    }

    public class SubscribePolledRefreshReplyItemList
    {
        public string SubscriptionHandle;
        public ItemValue[] Items;
    }

    public class Property
    {
        public XmlQualifiedName Name;
        public object Value;
    }

    public class BrowseElement
    {
        public string Name;
        public string ItemPath;
        public string ItemName;
        public bool IsItem;
        public bool HasChildren;
        public Property[] Properties;
    }
}
