/*
 * Picks the binary client for a session from its subscription tag string. A GmsBinaryPackClient is
 * the default. A quotation tag also runs the push handler preprocessor on that client and installs
 * the HDP logger adapter, while a standard GMS tag swaps it for an HdpBinaryPackClient.
 * PreOperations stores preprocessing objects by name and is not read here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Interfaces;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// 会话操作类
    /// </summary>
    public class HdpSessionOperation : Base.ISessionOperation
    {

        /// <summary>
        /// 前置对象dictionary集合
        /// </summary>
        private Dictionary<string, Base.IPreprocessingOperation> _preOperations = new Dictionary<string, Base.IPreprocessingOperation>();
        public Dictionary<string, Base.IPreprocessingOperation> PreOperations
        {
            get { return _preOperations; }
            set
            {
                _preOperations = value;
            }
        }

        /// <summary>
        /// 创建相应的通信客户端
        /// </summary>
        /// <param name="tagString">订阅参数</param>
        /// <returns></returns>
        public Base.IBinaryPackClient CreateBinaryClient(string tagString)
        {
            Base.IBinaryPackClient retVal = new GmsBinaryPackClient();//策略模式解耦会话与通信 ，在此修改通信方式 
            // The quotation name is checked first, so a tag containing both names takes the
            // quotation path; tagString must not be null.
            if (tagString.Contains(Util.SubscribeNameToString(Constant.ProtoGmsStandardQuotation)))
            {
                //GMS协议处理
                var gmspre = new global::DataProtocolHandlers.PushHandlerPreprocessor();
                gmspre.HandlePreprocessing(tagString, retVal);
                TalreVel.HdpLogger.instance.Logger = new global::App.Dispatchers.HdpLoggerAdapter();
            }
            else if (tagString.Contains(Util.SubscribeNameToString(Constant.ProtoGmsStandard)))//GMS交易网关
            {
                retVal = new HdpBinaryPackClient();
            }
             
            return retVal;
        }
    }
}
