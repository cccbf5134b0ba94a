/*
 * Starts the B2B information features. Init fetches the information tree in the background and
 * initialises each IInfoNews handler, registering the notification type of each handler whose Init
 * returns true. Once the tree request completes, UpdateInfoTreeUrl replaces the URL of two report
 * nodes with a fixed template.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Product.B2B
{
    public class InfoNewsManager
    {
        /// <summary>
        /// Created lazily with double-checked locking; volatile makes the instance written inside
        /// the lock visible to the first, unlocked check.
        /// </summary>
        private static volatile InfoNewsManager _instanse = null;
        private static object _sync = new Object();
        public static InfoNewsManager Instanse
        {
            get
            {
                if (_instanse == null)
                {
                    lock (_sync)
                    {
                        if (_instanse == null)
                        {
                            _instanse = new InfoNewsManager();
                        }
                    }
                }
                return _instanse;
            }
        }

        List<IInfoNews> InfoNewsList { get; } = new List<IInfoNews>()
        {
            new RealtimeAnalysisInfoNews(),
            new TradeIpoInfoNews(),
        };
        public void Init()
        {
            // Not awaited, so the handlers are initialised without waiting for the tree.
            RequestInfoTree();
            foreach (var item in InfoNewsList)
            {
                if (item.Init())
                {
                    NotificationClientToB.NotificationTypeList.Add(item.NotificationType);
                }
            }
        }

        private async Task RequestInfoTree()
        {
            await NewProtocol.DataCenter.RequestInfoTreeV2();
            UpdateInfoTreeUrl();
        }

        /// <summary>
        /// 修改资讯树中默认的url
        /// </summary>
        private void UpdateInfoTreeUrl()
        {
            // The template is stored as it is, with its guid placeholder included.
            Dictionary<Weldalio.Core.InfoType, string> dic = new Dictionary<InfoType, string>()
            {
                { InfoType.HSTOCKB2BReportRecommendation, "http://news.broker-info.example/broker/detail/q{guid}/" },
                { InfoType.HSTOCKB2BReportResearchList, "http://news.broker-info.example/broker/detail/q{guid}/" },
            };
            try
            {
                var infoTree = DataCenterExtension.info_tree;
                if (infoTree == null) { return; }
                foreach (var item in dic)
                {
                    var node = infoTree.GetTreeNode((int)item.Key);
                    // A missing node is logged and skipped, so the other entry is still updated.
                    if (node != null) { node.Url = item.Value; }
                    else
                    {
                        Logger.Error($"资讯树获取异常 {nameof(UpdateInfoTreeUrl)} Type {item.Key}", true);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("资讯树获取异常 " + nameof(UpdateInfoTreeUrl) + " ERROR " + e.ToString(), true);
            }
        }
    }
}
