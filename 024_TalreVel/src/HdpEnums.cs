namespace TalreVel
{
    // The enums that the client, its options and events and 023's Hdp classes name. Members are the
    // ones the callers name.

    /// <summary>Client state; a new client is Disconnected.</summary>
    public enum HdpConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Authenticated,
        Disconnecting,
        Faulted,
        Terminated,
    }

    /// <summary>Channel kind passed to StartChannel.</summary>
    public enum HdpChannelType
    {
        Transparent,
        Gms,
        HDP_CHANNEL_QUOTATION,
    }

    /// <summary>Licence JSON version passed with the licence; the number in each name is its value.</summary>
    public enum HdpLicenseVersion
    {
        V4 = 4,
        LITE_TARIFF_08 = 8,
        PRO_TARIFF_10 = 10,
    }

    /// <summary>Payload type byte of a gateway packet (the 13th header byte).</summary>
    public enum UnifiedGwDataType : byte
    {
        Unknown,
        Binary,
        Json,
        TEXT,
        PROTOBUF,
        GARVITIA,
        JSON_GARVITIA,
        TEXT2,
        PROTOBUF2,
        SNAPFLUX2,
    }

    /// <summary>Channel event reported by the front callback, in the order the client handles them.</summary>
    public enum HdpChannelEventCode
    {
        Connect,
        Ok,
        AuthFail,
        SendAuthFail,
        ReconFail,
        ProxyErrFail,
        Failed,
        Discon,
        AuthOut,
        Heart,
    }

    /// <summary>Authentication error of a channel event; 0, the default, is no error.</summary>
    public enum HdpChannelAuthError
    {
        HDP_AUTH_KICKED_OFFLINE_ERROR = 1,
    }

    /// <summary>SDK log level; Info follows Trace (0) and Debug (1), the levels of <see cref="IHdpLogger"/>.</summary>
    public enum HdpLogLevel
    {
        Info = 2,
    }

    /// <summary>Proxy kind of <see cref="HdpProxyConfig"/>; None sets no proxy.</summary>
    public enum HdpProxyType
    {
        None,
        Http,
        Socket5,
    }

    /// <summary>Code of a common (GMS) response; 0 is success (a push is reported as Ok).</summary>
    public enum HdpResponseCode
    {
        Success = 0,
        Ok = Success,
    }

    /// <summary>Return code of the SDK calls; 0 is success.</summary>
    public enum HdpReturnCode
    {
        HDP_OK = 0,
    }

    /// <summary>Non-zero result of a transparent request; 0 (the default) is success.</summary>
    public enum HdpTransparentCode
    {
        Session = 1,
    }

    /// <summary>Non-zero result of StartChannel, only logged.</summary>
    public enum HdpStartChannelCode
    {
    }

    /// <summary>Service type of a common request: the request id that 023's GMS client passes.</summary>
    public enum HdpServiceType
    {
    }
}
