/*
 * Hosts a Thrift-encoded RPC service inside a native host reached through BattleFiledHelper, and
 * defines the RequestCallBackData struct carried in its replies. The QuotaServiceServer
 * constructor registers the service, its named functions and a static native callback, passing
 * this object's IUnknown pointer as the service context. Each request comes back through
 * RpcNativeCallback, which recovers the instance, copies the request bytes and hands the parsed
 * header to DispatchCall. process_RequestData then reads the arguments, awaits the subclass's
 * RequestData, serializes a reply into a per-thread buffer and sends it on the request's send
 * context.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using jalsavan.battlefield;
using Thrift.Protocol;
using Thrift.Transport;


/// <summary>
/// Subclasses implement the data methods. The base constructor runs before the subclass constructor
/// body, so the instance is registered with the native host before any subclass field set in that
/// body is assigned.
/// </summary>
public abstract class QuotaServiceServer : QuotaService.IQuotaService
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ProcessHander(int time);

    /// <summary>
    /// Passed to the native side as the service context, so RpcNativeCallback can map each callback
    /// back to this instance.
    /// </summary>
    private IntPtr ThisIntPtr;
    /// <summary>
    /// Kept in a field so the delegate handed to RegistorService stays referenced for as long as
    /// this object is.
    /// </summary>
    private RpcNativeCallbackDelegate async_callback = new RpcNativeCallbackDelegate(RpcNativeCallback);

    private string ServiceName = "QuotaService";
    private string ServiceVersion = "1.0.0.0";

    private IntPtr hService;

    protected System.Threading.ThreadLocal<TBinaryProtocol> m_prot;
    private System.Threading.ThreadLocal<TMemoryBuffer> m_protbuf;

    public QuotaServiceServer()
    {
        m_protbuf = new System.Threading.ThreadLocal<TMemoryBuffer>(() => { return new TMemoryBuffer(); });
        // The factory reads m_protbuf.Value on the thread that first asks for a protocol, so each
        // thread's protocol writes into that thread's own buffer. m_protbuf must therefore be
        // created first.
        m_prot = new System.Threading.ThreadLocal<TBinaryProtocol>(() => { return new TBinaryProtocol(m_protbuf.Value); });

        ThisIntPtr = Marshal.GetIUnknownForObject(this);
        hService = BattleFiledHelper.RegistorService(ServiceName, ServiceVersion, async_callback, ThisIntPtr);

        // Each function name is registered with a numeric id against hService, and all of them are
        // registered before CommitServiceInfo is called.
        BattleFiledHelper.RegFunction(hService, "RequestDataAsync", 1, 0, 0);
        BattleFiledHelper.RegFunction(hService, "RequestQuotaDataAsync", 2, 0, 0);
        BattleFiledHelper.RegFunction(hService, "GetData", 3, 0, 0);
        BattleFiledHelper.RegFunction(hService, "GetDataSharedTable", 4, 0, 0);
        BattleFiledHelper.RegFunction(hService, "ReleaseSharedTable", 4, 0, 0);

        BattleFiledHelper.CommitServiceInfo(hService);
    }

    /// <summary>
    /// Static entry point for native code. service_context is the pointer given at registration,
    /// and GetObjectForIUnknown turns it back into the server it came from.
    /// </summary>
    private static int RpcNativeCallback(IntPtr service_context, IntPtr send_context, IntPtr serialized_request, uint serialized_request_len)
    {
        var obj = Marshal.GetObjectForIUnknown(service_context);
        return (obj as QuotaServiceServer).RpcCallback(send_context, serialized_request, serialized_request_len);
    }

    /// <summary>
    /// Copies the native request into a managed array, wraps it in a binary protocol and reads only
    /// the message header. The argument struct is left in the stream for the handler to read.
    /// </summary>
    private int RpcCallback(IntPtr send_context, IntPtr serialized_request, uint serialized_request_len)
    {
        byte[] binData = new byte[serialized_request_len];
        Marshal.Copy(serialized_request, binData, 0, (int)serialized_request_len);
        TBinaryProtocol iprot = new TBinaryProtocol(new TMemoryBuffer(binData));
        var msg = iprot.ReadMessageBegin();
        DispatchCall(iprot, msg.SeqID , send_context);

        // Returns 0 as soon as dispatch has started. Because the handler is async void, the reply
        // may be sent after this call has already returned.
        return 0;
    }


    /// <summary>
    /// Declared async void, so DispatchCall cannot await it. Any exception from RequestData is
    /// caught, and a result with Success unset is still sent.
    /// </summary>
    public async void process_RequestData(TBinaryProtocol prot, IntPtr sendcontext)
    {
        var args = new QuotaService.RequestData_args();
        args.Read(prot);
        prot.ReadMessageEnd();
        var result = new QuotaService.RequestData_result();
        try
        {
            try
            {
                result.Success = await RequestData(args.SubType, args.OperCode, args.Options, args.Period, args.Data);
            }
            catch (Exception)
            {
                // Success stays unset, so the reply carries no result.
            }
            // The reply protocol is fetched after the await, so it uses the buffer of whichever
            // thread resumed. The incoming prot cannot be reused because it wraps the request
            // bytes.
            prot = m_prot.Value;
            var membuf = m_protbuf.Value;
            // Reset clears what an earlier reply on this thread left in the buffer, so bin2write
            // holds only this message.
            membuf.Reset();
            prot.WriteMessageBegin(new TMessage("RequestDataAsync", TMessageType.Reply, 0));
            result.Write(prot);
            prot.WriteMessageEnd();
            prot.Transport.Flush();
            byte[] bin2write = membuf.GetBuffer();
            BattleFiledHelper.Send(sendcontext, bin2write, (uint)bin2write.Length);
        }
        finally
        {
            // Runs whether the send succeeded or serialization threw, so the send context is
            // released on both paths.
            BattleFiledHelper.DeleteSendContext(sendcontext);
        }
    }

    /// <summary>
    /// Routes on the sequence id from the message header. Only 1 is handled, going to
    /// process_RequestData; for any other value nothing is read or sent.
    /// </summary>
    public async void DispatchCall(TBinaryProtocol prot, int SeqId, IntPtr send_context)
    {
        switch (SeqId)
        {
            case 1:
                process_RequestData(prot, send_context);
                break;
        }
    }

    public abstract System.Threading.Tasks.Task<RequestCallBackData> RequestData(short subType, short operCode, int options, short period, Dictionary<string, string> data);

    public abstract string GetData(string dataType, int market, string stockCode, short period, int beginTime, int endTime, int fuquan);

    public abstract string GetDataSharedTable(string dataType, int market, string stockCode, short period, int beginTime, int endTime, int fuquan);

    public abstract void ReleaseSharedTable(string name);

    public abstract System.Threading.Tasks.Task<RequestCallBackData> RequestQuotaData(string dataType, string stockCode, string period, string beginTime, string endTime);
}

/// <summary>
/// Thrift struct with three optional fields: id 1 (i32), 2 (string) and 3 (string-to-string map).
/// </summary>
[Serializable]
public class RequestCallBackData : TBase
{
    private int _id;
    private string _name;
    private Dictionary<string, string> _data;

    /// <summary>
    /// Set only by the property setters. Assigning even Id = 0 marks the field present, and Write
    /// will then send it.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset
    {
        public bool id;
        public bool name;
        public bool data;
    }

    public int Id
    {
        get
        {
            return _id;
        }
        set
        {
            __isset.id = true;
            this._id = value;
        }
    }

    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            __isset.name = true;
            this._name = value;
        }
    }

    public Dictionary<string, string> Data
    {
        get
        {
            return _data;
        }
        set
        {
            __isset.data = true;
            this._data = value;
        }
    }
    public RequestCallBackData()
    {
    }

    /// <summary>
    /// Reads fields until a Stop marker, matching each by field id and wire type. A known id with
    /// the wrong type, or an unknown id, is skipped rather than treated as an error.
    /// </summary>
    public void Read(TProtocol iprot)
    {
        // The increment and decrement are paired in try/finally, so an exception mid-read still
        // leaves the recursion depth balanced.
        iprot.IncrementRecursionDepth();
        try
        {
            TField field;
            iprot.ReadStructBegin();
            while (true)
            {
                field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop)
                {
                    break;
                }
                switch (field.ID)
                {
                    case 1:
                        if (field.Type == TType.I32)
                        {
                            Id = iprot.ReadI32();
                        }
                        else
                        {
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.String)
                        {
                            Name = iprot.ReadString();
                        }
                        else
                        {
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Map)
                        {
                            {
                                // A new dictionary replaces any earlier Data. A repeated key
                                // overwrites the earlier one, so the last value read for that key
                                // wins.
                                Data = new Dictionary<string, string>();
                                TMap _map0 = iprot.ReadMapBegin();
                                for (int _i1 = 0; _i1 < _map0.Count; ++_i1)
                                {
                                    string _key2;
                                    string _val3;
                                    _key2 = iprot.ReadString();
                                    _val3 = iprot.ReadString();
                                    Data[_key2] = _val3;
                                }
                                iprot.ReadMapEnd();
                            }
                        }
                        else
                        {
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    default:
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }
        finally
        {
            iprot.DecrementRecursionDepth();
        }
    }

    /// <summary>
    /// Writes set fields in id order, reusing one TField. Name and Data must also be non-null, so a
    /// field that is set but null is omitted. The closing Stop marker is what ends Read's loop.
    /// </summary>
    public void Write(TProtocol oprot)
    {
        oprot.IncrementRecursionDepth();
        try
        {
            TStruct struc = new TStruct("RequestCallBackData");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            if (__isset.id)
            {
                field.Name = "id";
                field.Type = TType.I32;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(Id);
                oprot.WriteFieldEnd();
            }
            if (Name != null && __isset.name)
            {
                field.Name = "name";
                field.Type = TType.String;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteString(Name);
                oprot.WriteFieldEnd();
            }
            if (Data != null && __isset.data)
            {
                field.Name = "data";
                field.Type = TType.Map;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteMapBegin(new TMap(TType.String, TType.String, Data.Count));
                    foreach (string _iter4 in Data.Keys)
                    {
                        oprot.WriteString(_iter4);
                        oprot.WriteString(Data[_iter4]);
                    }
                    oprot.WriteMapEnd();
                }
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }
        finally
        {
            oprot.DecrementRecursionDepth();
        }
    }

    /// <summary>
    /// Lists only the fields Write would emit, with __first deciding when a comma is needed. For
    /// example, Id = 5 with nothing else set gives "RequestCallBackData(Id: 5)".
    /// </summary>
    public override string ToString()
    {
        System.Text.StringBuilder __sb = new System.Text.StringBuilder("RequestCallBackData(");
        bool __first = true;
        if (__isset.id)
        {
            if (!__first) { __sb.Append(", "); }
            __first = false;
            __sb.Append("Id: ");
            __sb.Append(Id);
        }
        if (Name != null && __isset.name)
        {
            if (!__first) { __sb.Append(", "); }
            __first = false;
            __sb.Append("Name: ");
            __sb.Append(Name);
        }
        if (Data != null && __isset.data)
        {
            if (!__first) { __sb.Append(", "); }
            __first = false;
            __sb.Append("Data: ");
            __sb.Append(Data);
        }
        __sb.Append(")");
        return __sb.ToString();
    }

}
