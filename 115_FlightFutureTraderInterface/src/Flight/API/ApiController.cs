using System;
using System.Threading.Tasks;

namespace Flight.API
{
    /// <summary>
    /// 产品类型
    /// </summary>
    public enum ProductType
    {
        HQGP,
        Future,
        UnifiedTerminal,
        Smt,
    }

    /// <summary>
    /// 与宿主程序之间的消息通道：宿主通过 Notify 把消息送进来，交易区通过 ReceiveDllMsgAction 把消息送给宿主。
    /// </summary>
    public interface IDllMessageable
    {
        /// <summary>把消息送给宿主</summary>
        Action<int, string> ReceiveDllMsgAction { get; set; }

        /// <summary>宿主送来的消息</summary>
        event Action<int, string> DllMsgReceived;

        void NotifyReciveDllMsg(int msgType, string msg);

        void NotifyReciveDllMsgAsync(int msgType, string msg);
    }

    /// <summary>
    /// 交易接口的全局入口：启动参数、所在产品和宿主消息。
    /// </summary>
    public class ApiController : IDllMessageable
    {
        public static ApiController Instance { get; } = new ApiController();

        /// <summary>当前所在产品，Init 时设定</summary>
        public ProductType ProductType { get; private set; }

        /// <summary>启动参数</summary>
        public string[] Args { get; private set; } = new string[0];

        public void Init(string[] args, ProductType productType)
        {
            Args = args ?? new string[0];
            ProductType = productType;
        }

        public Action<int, string> ReceiveDllMsgAction { get; set; }

        public event Action<int, string> DllMsgReceived;

        public void NotifyReciveDllMsg(int msgType, string msg)
        {
            DllMsgReceived?.Invoke(msgType, msg);
        }

        public void NotifyReciveDllMsgAsync(int msgType, string msg)
        {
            Task.Run(() => NotifyReciveDllMsg(msgType, msg));
        }
    }
}
