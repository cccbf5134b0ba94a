/*
 * Abstract base for one data subscription, with subclasses implementing ToBinaryPack to turn the
 * fields held here into a binary pack. The fields cover the session InstanceID and the protocol
 * message, either as an ISubscribe object or as a string with its type. They also cover where
 * pushes go (PushKey, PushJob), loose request parameters, HDP header parameters and the protocol
 * type. Every property except PushKey and ParameterDictionary has a public setter.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Protocols.Model;
using Newtonsoft.Json;
namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// （通信服务层）数据订阅对象，由P层传入*Subscription对象，经Pacek层，传给dll层
    /// </summary>
    public abstract class DataSubscription
    {
        private int _instanceID;
        /// <summary>
        /// 会话唯一标识
        /// 1 在DataResponse中返回此标识（用于前置及回调函数）
        /// 2 在推送信息中作为Packet的会话名称
        /// </summary>
        public virtual int InstanceID
        {
            get { return _instanceID; }
            set { _instanceID = value; }
        }
        /// <summary>
        /// 协议订阅消息（其中包含目标消息id，以及其它消息内容）
        /// </summary>
        public ISubscribe Subscribe { get; set; }

        private string _subscriptionString;
        /// <summary>
        /// 字符串形式的（json等）数据订阅消息
        /// </summary>
        public virtual string SubscriptionString
        {
            get { return _subscriptionString; }
            set { _subscriptionString = value; }
        }

        private string _subscriptionType;
        /// <summary>
        /// 订阅类型，对对应到协议的消息类型（即某个数字标识的消息）
        /// </summary>
        public virtual string SubscriptionType
        {
            get { return _subscriptionType; }
            set { _subscriptionType = value; }
        }
        /// <summary>
        /// 推送到哪的键
        /// </summary>
        readonly DataPushKey _pushKey = new DataPushKey();
        /// <summary>
        /// 推送消息的体
        /// </summary>
        public virtual DataPushKey PushKey
        {
            // Returns the same DataPushKey object for the instance's whole lifetime; with no
            // setter, callers fill in this object rather than replace it.
            get { return _pushKey; }
        }
        /// <summary>
        /// 如果只有单向推送job的用户，则job设置以后，后面的推送消息会获得设置此job的mac author
        /// </summary>
        public virtual DataPushJob PushJob { get; set; }

        private IDictionary<string, string> _parameterDictionary;
        /// <summary>
        /// 非标准协议形式的消息体（实质就是用于请求的参数集合）
        /// </summary>
        public virtual IDictionary<string, string> ParameterDictionary
        {
            get { return _parameterDictionary; }
            // Null until a subclass assigns it; the protected setter leaves outside callers able
            // only to read the dictionary or change its entries.
            protected set { _parameterDictionary = value; }
        }

        /// <summary>
        /// HDP订阅请求参数dictionary集合
        /// </summary>
        public virtual Dictionary<string, object> HeaderParams { get; set; }

        /// <summary>
        /// 订阅类型，标准协议时有效
        /// </summary>
        public virtual ProtocolType SubscribeType { get; set; }

        /// <summary>
        /// 将数据订阅转换成协议字节包
        /// </summary>
        /// <returns></returns>
        public abstract IBinaryPack ToBinaryPack();
    }
}
