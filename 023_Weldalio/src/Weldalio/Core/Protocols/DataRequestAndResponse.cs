using System.Collections.Generic;
using System.Data;
using System.Threading;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols.Model;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// Records the response and the send times of one request.
    /// </summary>
    public class RequestStatus
    {
        /// <summary>
        /// 响应包
        /// </summary>
        public DataResponse Response { get; set; } = null;
        /// <summary>
        /// 发送之前
        /// </summary>
        public System.DateTime BeforeSendDateTime { get; set; }
        /// <summary>
        /// 发送之后
        /// </summary>
        public System.DateTime AfterSendDateTime { get; set; }
    }

    /// <summary>
    /// Base request. Each instance owns its own parameter maps, status and wait signal, so an
    /// instance serves one exchange at a time.
    /// </summary>
    public abstract class DataRequest : IRequest
    {
        /// <summary>
        /// 实例ID
        /// </summary>
        public virtual int InstanceID { get; set; } = 0;

        /// <summary>
        /// 请求关键字
        /// </summary>
        public virtual string RequestString { get; set; }
        /// <summary>
        /// json
        /// </summary>
        public virtual string JsonString { get; set; }

        /// <summary>
        /// Readonly map, so callers fill it in place. The property never returns a different
        /// instance.
        /// </summary>
        private readonly IDictionary<string, string> parameters = new Dictionary<string, string>();
        /// <summary>
        /// 参数集
        /// </summary>
        public virtual IDictionary<string, string> Parameters => parameters;

        /// <summary>
        /// 参数集
        /// </summary>
        public IDictionary<string, object> ApiParameters => api_parameters;

        /// <summary>
        /// 响应列表
        /// </summary>
        public RequestStatus Status => status;
        /// <summary>
        /// 等待回复事件
        /// </summary>
        public SemaphoreSlim ResponsedEvent => responsed_event;

        /// <summary>
        /// 序列化
        /// </summary>
        /// <returns></returns>
        public abstract IBinaryPack ToBinaryPack();

        private readonly IDictionary<string, object> api_parameters = new Dictionary<string, object>();
        private readonly RequestStatus status = new RequestStatus();
        /// <summary>
        /// Starts unsignalled with a maximum of one, so a waiter blocks until a single Release. A
        /// second Release before a Wait throws SemaphoreFullException.
        /// </summary>
        private readonly SemaphoreSlim responsed_event = new SemaphoreSlim(0, 1);
        /// <summary>
        /// 请求类型
        /// </summary>
        public virtual ProtocolType RequestType { get; set; }
    }

    /// <summary>
    /// Base response. Derived types supply parsing, export, reset and the table, XML and string
    /// views.
    /// </summary>
    public abstract class DataResponse : IDataResponse, Interfaces.Response.IResponse
    {
        /// <summary>
        /// 请求
        /// </summary>
        public DataRequest Request { get; set; }
        /// <summary>
        /// 是否请求成功
        /// </summary>
        public virtual bool IsBad { get; } = false;
        /// <summary>
        /// 实例ID
        /// </summary>
        public virtual int InstanceID { get; set; } = 0;
        /// <summary>
        /// 请求时间
        /// </summary>
        public System.DateTime ReceiveTime { get; set; } = System.DateTime.MinValue;
        /// <summary>
        /// 是否推送消息
        /// </summary>
        public virtual bool IsPushResponse { get; }

        /// <summary>
        /// 订阅推送key  bk0476+trans
        /// </summary>
        public virtual DataPushKey PushKey { get; }

        /// <summary>
        /// 是否被服务器超时杀掉请求
        /// <remarks>目前由序列化模块赋值，其它派生类不能再赋值，注意了</remarks>
        /// </summary>
        public bool IsTimeOutResponse { get; set; } = false;

        /// <summary>
        /// 响应数据（From服务器或其它源）转换为DataTable集合，一个元素一个DataTable，一般不太推荐使用，因为现有响应实现没有缓存，会反复解析，不如直接使用各自实现，一次解析，缓存数据
        /// </summary>
        /// <returns></returns>
        public abstract DataTable AsMergedSingleDataTable();

        /// <summary>
        /// 返回XML字符串
        /// </summary>
        /// <returns></returns>
        public abstract string ToXml();

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <returns></returns>
        public abstract void FromBinaryPack(IBinaryPack binary_pack);

        /// <summary>
        /// Counterpart of FromBinaryPack, used to get the pack back out of a response.
        /// </summary>
        public abstract IBinaryPack ExportBinaryPack();


        /// <summary>
        /// 重置response的值，后续可以用来自己回放
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Groups the quote fields changed by a push under each security they belong to.
        /// </summary>
        public abstract Dictionary<Security, List<QuoteField>> AsPushChanged();

        public abstract string AsString();

        /// <summary>
        /// 安证券到买卖价
        /// </summary>
        /// <returns></returns>
        public virtual List<StockOrderData> AsStockOrderDataList()
        {
            // The default is an empty list, never null. Only derived types that hold order data
            // override it.
            return new List<StockOrderData>();
        }

        /// <summary>
        /// 执行步骤耗时统计
        /// </summary>
        public HqStatisticTraceInfo TraceTimeInfo { get; set; }
    }
}
