/*
 * Turns one captured request or response into the fields of a network monitor row. Assigning
 * Request or Response runs the matching Init method. That method picks a branch by protocol type
 * (V2, V3, slot or V1) and fills the instance and request ids, type, label, status, latency, size
 * and data style. Request should be assigned before Response, because latency is measured only
 * when a request is already present. InitBratenorData fills a behaviour-data row without any
 * request object. The static helpers format byte sizes and decode compressed behaviour payloads.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Core = Weldalio.Core;

namespace WelmeVan
{
    class NetworkPackage
    {
        public DataRequest Request
        {
            get { return _Request; }
            set
            {
                _Request = value;
                // Runs on every assignment, so a new request overwrites the fields that the
                // previous one filled.
                InitRequest(_Request);
            }
        }

        public DataResponse Response
        {
            get { return _Response; }
            set
            {
                _Response = value;
                // InitResponse reads this.Request, so only a request assigned earlier lets it take
                // the latency branch.
                InitResponse(_Response);
            }
        }

        /// <summary>
        /// Caches the size once it is positive. A bad response, or one that is neither V2 nor V3,
        /// leaves it at 0, so the lookup repeats on every read.
        /// </summary>
        public double DataNumberSize
        {
            get
            {
                if (_DataNumberSize > 0)
                {
                    return _DataNumberSize;
                }

                if (Response is DataResponseV2)
                {
                    DataResponseV2 dataResponseV2 = Response as DataResponseV2;
                    if (dataResponseV2.IsBad == false)
                    {
                        _DataNumberSize = dataResponseV2.Size;
                    }
                }
                else if (Response is DataResponseV3)
                {
                    DataResponseV3 dataResponseV3 = Response as DataResponseV3;
                    if (dataResponseV3.IsBad == false)
                    {
                        _DataNumberSize = dataResponseV3.Size;
                    }                   
                }

                return _DataNumberSize;
            }            
        }

        DataRequest _Request = null;
        DataResponse _Response = null;

        public int InstanceID { get; private set; } = 0;
        public int RequestId { get; private set; } = 0;
        /// <summary>
        /// Type and MarkName keep these defaults when a request matches no branch in InitRequest.
        /// </summary>
        public string Type { get; private set; } = "发送";
        public string MarkName { get; private set; } = "XXX";
        double _DataNumberSize = 0;


        /// <summary>
        /// Status starts as Pending. InitRequest sets it to OK for subscriptions, and InitResponse
        /// sets it from the reply.
        /// </summary>
        public string Status = "Pending";
        public string DataStyle = "--";
        public string DataSize = "--";
        public string time = "--";

        /// <summary>
        /// InitBratenorData is the only member here that changes these from their defaults.
        /// </summary>
        public int BratenorId = -1;
        public string BratenorValue = string.Empty;

        public NetworkPackage()
        { }
        public void InitBratenorData(int bratenorId, int requestId, string Value)
        {
            this.RequestId = requestId;
            this.InstanceID = 0;
            this.Type = "Bratenor";
            this.MarkName = "行为数据采集";
            this.Status = "Pending";
            BratenorId = bratenorId;
            // E.g. bratenorId 26, requestId 1501, Value "a=1" gives "id=1501&a=1>>>>BratenorId=0x001A".
            BratenorValue = $"id={requestId}&{Value}>>>>BratenorId=0x{bratenorId.ToString("x4").ToUpper()}";
        }
        /// <summary>
        /// The first matching type check wins. The V2 branch reads instance and id from Parameters,
        /// and Convert.ToInt32 throws on non-numeric text, which is not caught here, so the Request
        /// setter throws as well.
        /// </summary>
        void InitRequest(DataRequest request)
        {
            if (request is DataRequestV2)
            {
                this.InstanceID = System.Convert.ToInt32(request.Parameters["instance"]);
                int d = System.Convert.ToInt32(request.Parameters["id"]);
                RequestId = d;

                DataRequestV2 DataRequestV2 = request as DataRequestV2;
                MarkName = DataRequestV2.RequestType.Info.Remarks;
                // A subscription is marked OK as soon as its request is seen, without waiting for
                // a response.
                if (DataRequestV2.RequestType.Info.IsSubscription)
                {
                    Type = "注册";
                    Status = "OK";
                }
                else
                    Type = "请求";

                // Ids 1500 to 1508 are behaviour actions. Their data parameter is replaced, inside
                // the request object itself, by the decoded text, and Type is overridden after the
                // subscription check.
                if (IsBratenorAction(d))
                {
                    if (request.Parameters.ContainsKey("data") && request.Parameters.ContainsKey("id"))
                    {
                        request.Parameters["data"] = BratenorDecoding(request.Parameters["data"], request.Parameters["id"]);
                    }
                    Type = "BRATENOR";
                }
            }
            else if (request is Weldalio.Core.Protocols.V3.DataRequestV3)
            {
                this.InstanceID = System.Convert.ToInt32(request.Parameters["instid"]);
                MarkName = (request as Core.Protocols.V3.DataRequestV3).method_name;
                Type = "请求";
            }
            else if (request as DataRequestSlot is DataRequestSlot dataRequestSlot)
            {
                InstanceID = dataRequestSlot.InstanceID;
                MarkName = GetGMSName(dataRequestSlot);
                Type = "请求";
            }
            else if (request is DataRequestV1)
            {
                this.InstanceID = (request as DataRequestV1).InstanceID;
                MarkName = (request as DataRequestV1).method_name;
                Type = "请求";
            }
        }

        /// <summary>
        /// Looks up RequestID in ApiParameters first, then in Parameters, and gives an empty string
        /// if neither has it. The value 1000 becomes a fixed GMS channel label; any other id is
        /// returned as text.
        /// </summary>
        string GetGMSName(DataRequestSlot req)
        {
            string key = "RequestID";
            string value = string.Empty;
            object v;
            if (req.ApiParameters.TryGetValue(key, out v))
            {
                value = v.ToString();
            }
            else
            if (req.Parameters.TryGetValue(key, out string sv))
            {
                value = sv.ToString();
            }
            if (value == "1000")
            {
                return "GMS通道";
            }
            else
                return value;
        }
        /// <summary>
        /// The catch discards any exception, so a failure part-way leaves the fields as they were
        /// set up to that point.
        /// </summary>
        void InitResponse(DataResponse response)
        {
            try
            {
                // A present request with a good response always takes this branch. The protocol
                // branches below therefore run only when there is no request or the reply is bad.
                if (this.Request is not null && !response.IsBad)
                {
                    // The latency is receive time minus the request's after-send time; a negative
                    // span is reported as 0 ms.
                    var t = response.ReceiveTime - response.Request.Status.AfterSendDateTime;//相应耗时
                    ulong ms = (ulong)t.TotalMilliseconds;
                    if (t.TotalMilliseconds < 0)
                    {
                        ms = 0;
                    }
                    Status = "OK";
                    time = $"{ms} ms";
                }
                else if (response is DataResponseV2)
                {
                    var dataResponseV2 = response as DataResponseV2;
                    if (dataResponseV2.IsBad)
                    {
                        // A bad V2 reply that is not a behaviour action is marked empty and
                        // returns early, skipping size and style. A bad behaviour reply falls
                        // through with Status unchanged.
                        if (!IsBratenorAction(RequestId))
                        {
                            Status = "空包";
                            return;
                        }
                    }
                    else
                    {
                        MarkName = dataResponseV2.PushKey.Remarks;
                        Type = "推送";
                        Status = "OK";
                    }
                }
                else if (response is DataResponseV3 dataResponseV3)
                {
                    // V3 replies that are not pushes are labelled as empty requests; pushes get a
                    // fixed V3 label.
                    if (!dataResponseV3.IsPushResponse)
                    {
                        MarkName = dataResponseV3.PushKey.Remarks;
                        Type = "请求";
                        Status = "空包";
                    }
                    else
                    {
                        MarkName = "V3推送";
                        Type = "推送";
                        Status = "Ok";
                    }
                }
                else if (response as DataResponseSlot is DataResponseSlot)
                {
                    if (response.IsBad)
                    {
                        MarkName = response.PushKey.Remarks;
                        Type = "请求";
                        Status = "空包";
                    }
                    else
                    {
                        // Example: SharedKey K with SubShareKey A and B gives "K:A:B".
                        MarkName = $"{response.PushKey.SharedKey}:{string.Join(":", response.PushKey.SubShareKey)}";
                        Type = "推送";
                        Status = "Ok";
                    }
                }
                else if (response is DataResponseV1)
                {
                    var dataResponseV1 = response as DataResponseV1;
                    if (dataResponseV1.IsBad)
                    {
                        if (!IsBratenorAction(RequestId))
                        {
                            Status = "空包";
                            return;
                        }
                    }
                    else
                    {
                        MarkName = dataResponseV1.PushKey.Remarks;
                        Type = "推送";
                        Status = "OK";
                    }
                }
                // Reached by every response that did not return early above, including those that
                // took the latency branch.
                DataSize = GetSize(DataNumberSize);
                DataStyle = GetDataStyle(response);
            }
            catch (System.Exception)
            {
            }
        }

      
        /// <summary>
        /// Steps in powers of 1024 and shows two decimals above bytes: 500 gives "500 B", 1536
        /// gives "1.50 KB", and 3145728 gives "3.00MB".
        /// </summary>
        public static string GetSize(double size)  //单位转换
        {
            if (size < 1024)
            {
                return size.ToString() + " B";
            }
            else if (size >= 1024 && size < 1048576)
            {
                return (size / 1024).ToString("F2") + " KB";
            }
            else if (size >= 1048576 && size < 1073741824)
            {
                return (size / 1048576).ToString("F2") + "MB";
            }
            else
            {
                return (size / 1073741824).ToString("F2") + " GB";
            }
        }
        /// <summary>
        /// Labels only good V2 and V1 replies. For V2, it checks the string, table and binary flags
        /// in that order and the first one set wins. Everything else, V3 and slot replies included,
        /// gets "--".
        /// </summary>
        static string GetDataStyle(DataResponse response)
        {
            if (response is DataResponseV2)
            {
                var dataResponseV2 = response as DataResponseV2;
                if (!dataResponseV2.IsBad)
                {
                    if (dataResponseV2.IsString)
                    {
                        return "字符串";
                    }
                    else if (dataResponseV2.IsHxFile)
                    {
                        return "表结构";
                    }
                    else if (dataResponseV2.IsBinary)
                    {
                        return "二进制";
                    }
                    else
                        return "未知";
                }
            }
            if (response is DataResponseV1)
            {
                var dataResponseV1 = response as DataResponseV1;
                if (!dataResponseV1.IsBad)
                {
                    return "字符串";
                }
            }
            return "--";
        }

        /// <summary>
        /// A null response gives 0.
        /// </summary>
        public static int GetInstanceID(DataResponse Response)
        {
            return Response is null ? 0 : Response.InstanceID;
        }


        /// <summary>
        /// Nine behaviour ids, 1500 to 1508 inclusive.
        /// </summary>
        public static bool IsBratenorAction(int id) => id >= 1500 && id <= 1508;

        /// <summary>
        /// Id 1504, or no available compressor, returns the data untouched. Otherwise the text is
        /// read as Base64, gunzipped through the application's compressor and turned back into a
        /// string with GbkEncoding. Invalid Base64 makes FromBase64String throw.
        /// </summary>
        static string BratenorDecoding(string data, string id)
        {
            if (id == "1504" || AppAbilityControler.ApplicationAbility?.Compressor == null)
            {
                return data;
            }
            else
            {
                var result = System.Convert.FromBase64String(data);

                var p = new Core.Interfaces.CompressFlow();
                p.SourceBytes = result;
                p.Count = result.Length;
                var returnResult = AppAbilityControler.ApplicationAbility?.Compressor.Run(new Core.Interfaces.CompressParam(Core.Interfaces.CompressAction.Decompress, Core.Interfaces.CompressType.Gzip, p));
                var bytes = returnResult;
                return WeldalioHelper.GbkEncoding.GetString(bytes);
            }
        }
    }
}
