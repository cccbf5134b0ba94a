/*
 * Matches asynchronous XML replies to the requests that caused them, using a numeric query id.
 * RequestXml gives each request a new id, stores a pending RequestAsync under it, sends the
 * serialized request through the B2B trade commands, and waits up to 10 seconds. CallReceiveData
 * reads the id back from the reply's local node and completes the matching pending request. The id
 * is removed after the wait ends, so a reply that arrives after the timeout finds no entry and is
 * dropped.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Weldalio.Sdk;

namespace Product.B2B
{
    //通达信双端返回数据的管理者
    public class XDRequestManager
    {
        /// <summary>
        /// Incremented only through Interlocked, so concurrent requests each get a distinct id.
        /// </summary>
        private volatile int _queryId;
        private static object _lock = new object();

        /// <summary>
        /// Pending requests keyed by query id; entries live only from send until the wait in
        /// RequestXml ends.
        /// </summary>
        private ConcurrentDictionary<int, RequestAsync<XmlNode>> _reqeustDic = new ConcurrentDictionary<int, RequestAsync<XmlNode>>();
        private static XDRequestManager _instance;

        public static XDRequestManager Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while the instance is still null,
                // and the inner check keeps two threads from both creating one.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new XDRequestManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private XDRequestManager()
        {

        }

        public async Task<XmlNode> RequestXml<T>(T xdRequest) where T : XDRequest
        {
            XmlNode ret = null;

            RequestAsync<XmlNode> requestAsync = new RequestAsync<XmlNode>();
            int qId = Interlocked.Increment(ref _queryId);
            // A duplicate id would only follow a wraparound of the counter onto an id that is
            // still pending; in that case the request is not sent and null is returned.
            if (!_reqeustDic.TryAdd(qId, requestAsync))
            {
                return ret;
            }

            // The id must be written into the request before serializing, because the reply
            // carries it back in its local node.
            xdRequest.Local.QueryId = qId;
            string xmlContent = xdRequest.Serialize();
            (trade_commands.instance as TradeCommandsB2B).RequestClearanceStockReivew(xmlContent); //回调触发 CallReceiveData

            // On timeout this yields null, since RequestAsync returns its default result.
            ret = await requestAsync.Request(10 * 1000); //等待数据回传的最长等待时间为10s
            _reqeustDic.TryRemove(qId, out _);

            return ret;
        }

        /// <summary>
        /// 接收通达信返回的数据
        /// </summary>
        public void CallReceiveData(XmlNode localXmlNode, XmlNode dataXmlNode)
        {
            // Replies without a query-id node cannot be matched and are ignored.
            XmlNode selectSingleNode = localXmlNode.SelectSingleNode(XDRequestConst.QUERY_ID);
            if (selectSingleNode == null)
            {
                return;
            }
            // Completes only a request still waiting under that id; a non-numeric id or one
            // already removed after its timeout is dropped.
            if (int.TryParse(selectSingleNode.InnerText, out int qId) && _reqeustDic.TryGetValue(qId, out RequestAsync<XmlNode> requestAsync))
            {
                requestAsync.SetResult(dataXmlNode);
            }
        }
    }
}
