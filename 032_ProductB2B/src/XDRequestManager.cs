/*
 * Correlates XML requests sent through the trade command channel with their asynchronous replies.
 * Each request gets a fresh query id and a RequestAsync waiter in a concurrent map, then is sent
 * and awaited for up to ten seconds. Replies come in through Receive, which parses the XML and
 * reads the query id under its local element. It hands the data element to the matching waiter.
 * The entry is removed after the wait, so a reply arriving later finds no waiter and is dropped.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Product.B2B
{
    public class XDRequestManager
    {
        /// <summary>
        /// Counter for query ids, raised only through Interlocked.Increment, so the first request
        /// gets id 1.
        /// </summary>
        private volatile int _queryId;
        private static XDRequestManager _instance;
        private static object _lock = new object();
        /// <summary>
        /// Double-checked locking builds the single instance once, even when several threads ask at
        /// the same time.
        /// </summary>
        public static XDRequestManager Instance
        {
            get
            {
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

        ConcurrentDictionary<int, RequestAsync<XmlNode>> _reqeustDic = new ConcurrentDictionary<int, RequestAsync<XmlNode>>();
        private XDRequestManager()
        {
        }


        /// <summary>
        /// 请求单个数据(forever模式或非forever模式均可)
        /// </summary>
        public async Task<XmlNode> RequestXml<T>(T xdRequest) where T : XDRequest
        {
            XmlNode xmlNode = null;
            RequestAsync<XmlNode> requestAsync = new RequestAsync<XmlNode>();
            int qId = Interlocked.Increment(ref _queryId);
            // The waiter is registered before sending, so a fast reply always finds it; if the id
            // is already taken, null is returned without sending.
            if (!_reqeustDic.TryAdd(qId, requestAsync))
            {
                return xmlNode;
            }
            xdRequest.Local.QueryId = qId;
            var sRequest = xdRequest.Serialize<T>(); ;
            (trade_commands.instance as TradeCommandsB2B).RequestClearanceStockReivew(sRequest);
            // Waits 10000 ms; on timeout the result is null. An error set on the waiter would be
            // thrown here.
            xmlNode = await requestAsync.Request(10000);
            // Removal follows the wait whether it succeeded or timed out; an exception thrown by
            // the wait skips it.
            _reqeustDic.TryRemove(qId, out _);

            return xmlNode;
        }


        /// <summary>
        /// An XML reply of the order client (<c>&lt;reply&gt;&lt;local&gt;&lt;query_id&gt;…&lt;/local&gt;&lt;data&gt;…&lt;/data&gt;&lt;/reply&gt;</c>):
        /// its data goes to the request with its query id; text that is not XML is logged and dropped.
        /// </summary>
        public void Receive(string xml)
        {
            var document = new XmlDocument();
            try
            {
                document.LoadXml(xml);
            }
            catch (XmlException ex)
            {
                Weldalio.Core.Protocols.Logger.Error("XDRequestManager.Receive: " + ex.Message, true);
                return;
            }
            // Both "local" and "data" are looked up as direct children of the root; a missing data
            // element is passed on as null.
            XmlNode local = document.DocumentElement?.SelectSingleNode(XDRequestConst.LOCAL);
            if (local != null)
            {
                CallReceiveData(local, document.DocumentElement.SelectSingleNode(XDRequestConst.DATA));
            }
        }

        /// <summary>
        /// 当收到数据
        /// </summary>
        public void CallReceiveData(XmlNode localXmlNode, XmlNode dataXmlNode)
        {
            XmlNode queryIdNode = localXmlNode.SelectSingleNode(XDRequestConst.QUERY_ID);
            if (queryIdNode == null)
            {
                return;
            }

            // Replies whose id is not numeric or has no waiter left, because it timed out or was
            // never sent, are ignored.
            if (int.TryParse(queryIdNode.InnerText, out int queryId) && _reqeustDic.TryGetValue(queryId, out var requestAsync))
            {
                requestAsync.SetResult(dataXmlNode);
            }
        }
    }
}
