/*
 * Builds request packs for a quote session, records each sent request by its instance id, and
 * routes every response pack back to the request that caused it. QuoteRequestV3.ToRequestPack
 * writes the instance id, method name and parameters as newline-separated key=value text in GBK,
 * and QuoteSessionV3 stores the request under that id before handing the pack to MainClient. When
 * MainClient raises PackReceived, the pack is wrapped in DecodedPackV3, which reads the info text
 * after the header and the length-prefixed data segments after that. Auth packs raise Started;
 * other packs are matched by instid and passed in RespondedEventArgs to the request's own handler
 * and then to Responded.
 */
using System;
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Weldalio.New.Internals;
using Weldalio;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Common;


namespace Weldalio.New
{
    /// <summary>
    /// One outgoing request: the protocol method, its parameters and the callback to run when the
    /// matching response arrives.
    /// </summary>
    public class QuoteRequestV3
    {
        internal RespondedEventHandler handler;
        /// <summary>
        /// Held by reference, so changes the caller makes to the dictionary before ToRequestPack
        /// runs end up in the body.
        /// </summary>
        internal readonly IDictionary<string, string> param_map;
        internal readonly SessionMethod method;

        internal QuoteRequestV3(SessionMethod method, IDictionary<string, string> param_map, RespondedEventHandler handler) {
            this.method = method;
            this.param_map = param_map;
            this.handler = handler;
        }

        /// <summary>
        /// The instid written here is the same InstanceID that SendRequest uses as the SentRequests
        /// key, which is how a response's instid finds this request again.
        /// </summary>
        internal RequestPack ToRequestPack() {
            RequestPack req_pack = new RequestPack();
            string
                BasicPart = string.Format("instid={0}\nmethod={1}", req_pack.InstanceID, method.ToProtocolString());
            IEnumerable<string>
                ParseMapToString = param_map.Select(kv => kv.Key + "=" + kv.Value);//将请求示例名,参数组成一个一一对应的字符串

            //协议中规定,key之间用\n隔开
            string
                ParseToDesPack = string.Join("\n", ParseMapToString);

            // For example, BigDeal with one parameter rettype=hqfile gives
            // "instid=<id>\nmethod=qufundcalc\nrettype=hqfile"; an empty param_map leaves a
            // trailing "\n" after the method line.
            string
                CombineToFinnalString = string.Format("{0}\n{1}", BasicPart, ParseToDesPack);//加了BasicPart和分割的!

            byte[]
                Packs = WeldalioHelper.GbkEncoding.GetBytes(CombineToFinnalString);

            req_pack.FillBody(Packs);
            return req_pack;
        }

    }

    /// <summary>
    /// Handed to the per-request handler and to the session's Responded event; decoded_pack and
    /// OriginalRequest are set by the dispatcher before either is called.
    /// </summary>
    public class RespondedEventArgs
    {
       
        /// <summary>
        /// Renders every table of every data set as text: each table is wrapped in "{\n" and "}\n",
        /// and each row becomes "    {a, b, }    \n", with a comma after every cell, the last one
        /// included.
        /// </summary>
        public string DataSetsToString()
        {
             IEnumerable<DataSet> items = DataSets;
            string StrResult = string.Empty;
            foreach (DataSet dataset in items) {
                foreach (DataTable dt in dataset.Tables) {
                    StrResult +="{\n";
                    foreach (DataRow data_row in dt.Rows) {
                        StrResult +="    {";
                        foreach (object data in data_row.ItemArray) {
                            StrResult += string.Format("{0}, ", data.ToString());
                        }
                        StrResult += "}    \n";
                    }
                    StrResult +="}\n";
                }
            }
            return StrResult;
        }

        /// <summary>
        /// Groups rows by security code: for table number i across all data sets, the code comes
        /// from the i-th index of the first HqFile, and each row becomes a map from field id to
        /// cell text.
        /// </summary>
        public Dictionary<string, List<Dictionary<uint, string>>> DataSetsToString_WithCode()
        {
            Dictionary<string, List<Dictionary<uint, string>>> dic_data = new Dictionary<string, List<Dictionary<uint, string>>>();
            try
            {
                IEnumerable<DataSet> items = DataSets;

                int index = 0;
                foreach (DataSet dataset in items)
                {
                    foreach (DataTable dt in dataset.Tables)
                    {
                        // The table counter runs across all data sets, and only hq_files[0] is
                        // consulted for indexes.
                        HqIndex hqindex = this.hq_files[0].Indexes[index];
                        index++;
                        unsafe
                        {
                            List<Dictionary<uint, string>> lst_dic_data = null;
                            string security_code = "600000";
                            // The code text starts one byte past NativeCode and is read as ASCII;
                            // the "600000" assigned just above is always replaced here.
                            security_code = WeldalioHelper.GetStringFromBytePointer((byte*)(hqindex.NativeCode + 1),Encoding.ASCII);
                            // A code seen before keeps its existing list, so rows from several
                            // tables with the same code are added to one list.
                            if (!dic_data.TryGetValue(security_code, out lst_dic_data))
                            {
                                lst_dic_data = new List<Dictionary<uint, string>>();
                            }
                            // Field ids of all HqFiles joined in order; cell j of a row is keyed
                            // by entry j, so the cells are matched to the first file's fields.
                            List<uint> list_name = ListFieldId;
                            foreach (DataRow data_row in dt.Rows)
                            {
                                int j = 0;
                                Dictionary<uint, string> dic_item = new Dictionary<uint, string>();
                                foreach (object data in data_row.ItemArray)
                                {
                                    dic_item[list_name[j]] = data.ToString();
                                    j++;

                                }
                                lst_dic_data.Add(dic_item);
                            }
                            dic_data[security_code] = lst_dic_data;
                        }
                    }
                }
                
            }
            catch (Exception)
            {
               
            }
            // Any exception inside the loop ends it, and the dictionary is returned with whatever
            // codes were added before that.
            return dic_data;
        }

        /// <summary>
        /// Filled on first use by DataSets or ListFieldId, one HqFile per data segment; later calls
        /// reuse it instead of parsing the pack again.
        /// </summary>
        private List<HqFile> hq_files = new List<HqFile>();
        /// <summary>
        /// Lazily parses one HqFile per offset from decoded_pack.DataSegOffsets, so decoded_pack
        /// must be set before the first access.
        /// </summary>
        public IEnumerable<DataSet> DataSets {
            get {
                if (hq_files.Count == 0) {
                    foreach (int offset in decoded_pack.DataSegOffsets) {
                        HqFile hq_file = new HqFile(this.decoded_pack.pack.FullBytes, offset);
                        hq_files.Add(hq_file);
                    }                    
                }
                return hq_files.Select(hqf => hqf.data_set);//从hq文件中恢复出dataset,这个方法可以同样恢复出多个股票的dataset
            }
        }

        /// <summary>
        /// Fills hq_files the same way DataSets does if it is still empty, then returns a new list
        /// of every field's DataID for each call.
        /// </summary>
        public List<uint> ListFieldId {
            get {
                if (hq_files.Count == 0) {
                    foreach (int offset in decoded_pack.DataSegOffsets) {
                        HqFile hq_file = new HqFile(decoded_pack.pack.FullBytes, offset);
                        hq_files.Add(hq_file);
                    }
                }
                List<uint> list_name = new List<uint>();
                foreach(List<HqFieldInfo> lst_hqinfo in hq_files.Select(hqf => hqf.FieldInfos)){
                    foreach (HqFieldInfo info in lst_hqinfo)
                    {
                        list_name.Add(info.DataID);
                    }
                }
                return list_name;
            }
        }
        public DecodedPackV3 decoded_pack;
        public QuoteRequestV3 OriginalRequest;
    }
    public class StartedEventArgs
    {

    }
    /// <summary>
    /// Reads a response pack: the info text that starts right after the header, and the data
    /// segments that follow it.
    /// </summary>
    public class DecodedPackV3
    {
        internal Weldalio.New.Internals.ResponsePack pack;
        public DecodedPackV3(ResponsePack pack) {
            this.pack = pack;
        }
        /// <summary>
        /// Auth packs use the fixed auth id and Normal packs parse the "instid" entry; any other
        /// response type throws, and a Normal pack without "instid" throws from the dictionary
        /// lookup.
        /// </summary>
        public uint InstanceID {
            get {
                ResponseType res_type = pack.GetResponseType();
                switch (res_type) {
                    case ResponseType.Auth:
                        return InstanceIDProvider.ConstAuthID();                       
                    case ResponseType.Normal:
                        return Convert.ToUInt32(ResponseInfo["instid"]);                                         
                    default:
                        throw new Exception("Bad Instance ID");                        
                }
            }
        }

        private int ResponseInfoStart {
            get {
                return this.pack.HeadSize;
            }
        }

        private int ResponseInfoLength {
            get {
                return WeldalioHelper.GetStringLength(this.pack.FullBytes, this.ResponseInfoStart);
            }
        }
        /// <summary>
        /// Parsed again on every access from the ASCII bytes after the header, split on '\n';
        /// InstanceID, Method and Format each trigger a fresh parse.
        /// </summary>
        public Dictionary<string, string> ResponseInfo {
            get {
                return WeldalioHelper.ParseKeyValueString(Encoding.ASCII.GetString(this.pack.FullBytes, this.pack.HeadSize, this.ResponseInfoLength), true, new char[]{'\n'});
            }
        }

        private string Method {
            get {
                return this.ResponseInfo["method"];
            }
        }

        /// <summary>
        /// A missing "rettype" gives HqFile; an unknown value gives default(DataFormat), because
        /// TryGetValue overwrites the out variable on a miss.
        /// </summary>
        public DataFormat Format {
            get {
                string format_string;
                if (ResponseInfo.TryGetValue("rettype", out format_string)) {
                    DataFormat format = DataFormat.HqFile;
                    DataFormatExtension.Formats.TryGetValue(format_string, out format);
                    return format;
                }
                else {
                    return DataFormat.HqFile;
                }
            }
        }

        /// <summary>
        /// The +1 steps past the single byte that follows the info text.
        /// </summary>
        internal int DataStart {
            get {
                return this.ResponseInfoStart + this.ResponseInfoLength + 1;
            }
        }

        internal int DataLength {
            get {
                return this.pack.FullBytes.Length - this.DataStart;
            }
        }

        /// <summary>
        /// Each segment is a 4-byte native-order int length followed by that many bytes, and each
        /// recorded offset points at the length, not the payload.
        /// </summary>
        internal unsafe List<int> DataSegOffsets{
            get {
                fixed (byte* pStart = pack.FullBytes) {
                    List<int> offsets = new List<int>();
                    int pOffset = this.DataStart;
                    while (pOffset < pack.FullBytes.Length) {
                        // Stops when fewer than 4 bytes are left to hold a length.
                        if (pOffset > pack.FullBytes.Length - 4) {
                            break;
                        }
                        int* pSegLen = (int*)(pStart + pOffset);
                        int segLen = *pSegLen;
                        // A negative length, or one running past the end of the buffer, ends the
                        // scan; segments found before it are kept.
                        if (segLen < 0 || segLen > pack.FullBytes.Length - pOffset - 4) {
                            break;
                        }
                        offsets.Add(pOffset);
                        // Example: a 40-byte buffer with DataStart 20 and a length of 8 records 20
                        // and moves to 32; at 32 only a length of at most 4 is accepted.
                        pOffset += 4 + segLen;
                    }
                    return offsets;
                }
            }
        }

    }

    /// <summary>
    /// Joins request sending with response dispatch over the shared MainClient of the base session.
    /// </summary>
    public class QuoteSessionV3 : QuoteSession
    {
        public event RespondedEventHandler Responded;
        public event StartedEventHandler Started;
        /// <summary>
        /// Maps instance id to the request that was sent; locked on itself because sends and
        /// received packs may come from different threads. Lookups do not remove entries.
        /// </summary>
        private Dictionary<uint, QuoteRequestV3> SentRequests = new Dictionary<uint, QuoteRequestV3>();
        
        public QuoteSessionV3() {
            MainClient.PackReceived += this._HandleClientPackReceived;
        }

        /// <summary>
        /// There is no await here, so this completes synchronously once the pack is recorded and
        /// handed to the client. Dictionary.Add throws if the instance id is already registered.
        /// </summary>
        internal async Task SendRequest(QuoteRequestV3 quote_request) {
            //将他封装成请求包
            var req_pack = quote_request.ToRequestPack();
            //将此次请求添加到SentRequests集合中
            lock (SentRequests) {
                // Added before the pack is sent, so a response that arrives at once can already be
                // matched.
                SentRequests.Add(req_pack.InstanceID, quote_request);
            }
            //发送包请求
            MainClient.SendReqPackAsync(req_pack);
        }

        public async Task RequestStopTradeRiseFall(Market market, IEnumerable<Code> codes, IEnumerable<QuoteField> quote_fields, RespondedEventHandler handler) {

        }

        public async Task RequestSuperCash(Market market, IEnumerable<Code> codes, int LowerLimit, RespondedEventHandler handler)
        {
            // codelist has the form "OldID(code1,code2)"; an empty code sequence gives "OldID()".
            var param_map = new Dictionary<string, string>() {
                { "codelist", string.Format("{0}({1})", market.Info.OldID, string.Join(",", codes.Select(code => code))) },
                { "market", string.Format("{0}", market.Info.OldID) },
                { "period", string.Format("{0}", 7169) },//0x1c01 -> 7169
                { "money", string.Format("{0}", LowerLimit ) },
                { "rettype", "hqfile" }
            };            
            var req = new QuoteRequestV3(SessionMethod.BigDeal, param_map, handler);
            await this.SendRequest(req);
        }

        /// <summary>
        /// Returns null when the id was never registered here.
        /// </summary>
        private QuoteRequestV3 _GetSentRequest (uint instance_id) {
            QuoteRequestV3 req;
            lock (SentRequests) {
                SentRequests.TryGetValue(instance_id, out req);
            }
            return req;
        }

        private void _HandleClientPackReceived(Weldalio.New.Internals.PackClient.PackReceivedEventArgs e) {
            // 包的派发, 根据响应的instance_id寻找需要疏导的handler,新的包可以在这里直接根据包头的内容就分派好了
            //通过一个字典将弹出的ID与对应的｛回调函数,请求包｝对应起来            
            this._DispatchToRelativeHandler(e);

        }

        /// <summary>
        /// Holds the key/value pairs parsed from an auth response; ToString prints one "key =
        /// value" pair per line.
        /// </summary>
        internal class AuthResponseData
        {
            internal Dictionary<string,string> data_map = new Dictionary<string,string>();
            public override string ToString() {
                IEnumerable<string> kv_list = data_map.Select(kv => kv.Key + " = " + kv.Value.ToString());
                return string.Join(Environment.NewLine, kv_list);
            }
        }

        /// <summary>
        /// Exceptions from decoding, such as InstanceID throwing on an unexpected response type,
        /// are not caught here and leave the PackReceived handler.
        /// </summary>
        private void _DispatchToRelativeHandler(Weldalio.New.Internals.PackClient.PackReceivedEventArgs e) {            
            var decoded_pack = new DecodedPackV3(e.RspPack);//将响应包解包成为decoded_pack
            if (decoded_pack.pack.GetResponseType() == ResponseType.Auth) {
                AuthResponseData auth_response_info = new AuthResponseData();               
                // NUL separators in the GBK body become CRLF so the body can be split on '\r' and
                // '\n' into key/value pairs.
                string json_str = WeldalioHelper.GbkEncoding.GetString(e.RspPack.FullBytes, e.RspPack.BodyStartIndex, e.RspPack.BodySize).Replace("\0", "\r\n");
                auth_response_info.data_map = WeldalioHelper.ParseKeyValueString(json_str, true, new char[] { '\r', '\n' });
                string auto_response = "auto_response:   ";
                foreach (KeyValuePair<string,string>item in auth_response_info.data_map)
                {
                    auto_response += item.Key + "-" + item.Value + ";";
                }
                RuntimeMonitor.Current.OutPutLogger(auto_response);
                StartedEventArgs args = new StartedEventArgs();
                Started?.Invoke(args);
            }
            else
            {
                // A response whose instid matches no sent request is dropped without any event
                // being raised.
                QuoteRequestV3 sent_request = _GetSentRequest(decoded_pack.InstanceID);//根据响应包这个在SentRequest中找到这个包对应的请求
                if (sent_request != null)
                {
                    RespondedEventArgs args = new RespondedEventArgs() { decoded_pack = decoded_pack, OriginalRequest = sent_request };
                    // The request's own handler runs first, then the session-wide Responded event
                    // gets the same args object.
                    if (sent_request.handler != null){
                        sent_request.handler(args);
                    }
                    Responded?.Invoke(args);
                }
            }
        }

    }
}
