/*
 * Keeps, per logged-in account, which securities are drawn over a main security on trend and
 * candle charts, and the automatic-overlay switches that are shared by a whole market, all inside
 * one XmlDocument saved as overlap.xml. Under Overlap/Trend or Overlap/Candle there is one node
 * per main security holding its overlaid list, and one node per market key holding the automatic
 * config; UpdateXmlDocument edits both nodes and saves, while ConvertToOverlapInfo merges them
 * into what should be drawn. RequestCounterpartSecuritiesAsync fills CounterpartSecurities (market
 * index, industry index, related B-share, Hong Kong and convertible-bond securities), and both of
 * those methods read that list as it stands, so their automatic results depend on the request for
 * the same security having finished. Colors come from a three-name palette and are tracked per
 * security in OverlapColorDic. The singleton's constructor first migrates the old ini file, then
 * loads or creates the XML.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

using Weldalio.Api.Quotes.Cache;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using static Weldalio.DataModel.Business.Blocks;
using Weldalio.Util;
using Weldalio.Core.DataModel;
using Logger = Weldalio.Core.Protocols.Logger;
#endregion

namespace Weldalio.Sdk
{
    /// <summary>
    /// 叠加品种管理
    /// </summary>
    public sealed class OverlapManager : IOverlapManager
    {
        /// <summary>
        /// 当前画线玩法等影响的已经叠加的证券;
        /// </summary>
        public List<OverlapSecuritiy> OverlappedSecurities { get; set; } = new List<OverlapSecuritiy>();

        /// <summary>
        /// 对应品种
        /// </summary>
        public List<OverlapSecuritiy> CounterpartSecurities { get; set; } = new List<OverlapSecuritiy>();

        /// <summary>
        /// 叠加品种Key-证券，Value-颜色字符串
        /// </summary>
        public Dictionary<Security, string> OverlapColorDic { get; set; } = new Dictionary<Security, string>();

        /// <summary>
        /// 请求CounterpartSecurities的Task
        /// </summary>
        public Task CounterpartSecuritiesTask { get; set; }

        /// <summary>
        /// Palette of color names; a new list is built on each access. A security's ColorIndex is
        /// an index into this list, and with three entries and MaxCount of 3, each overlay on one
        /// chart can hold a distinct color.
        /// </summary>
        public List<string> OverlapColorList => new List<string>() { "OverlapLineOne", "OverlapLineTwo", "OverlapLineThree" };

        /// <summary>
        /// In-memory copy of overlap.xml. CreateNewXmlFile replaces it outright. The public methods
        /// that read or write it do so while holding _xmlLock.
        /// </summary>
        private XmlDocument _xmlDocument = new XmlDocument();
        /// <summary>
        /// Serializes UpdateXmlDocument, ConvertToOverlapInfo and GetAutomaticOverlaped, so a read
        /// never sees a half-edited pair of nodes.
        /// </summary>
        private readonly object _xmlLock = new object();
        /// <summary>
        /// With _trendKey or _candleKey this gives element paths such as Overlap/Trend/&lt;encoded
        /// key&gt;.
        /// </summary>
        private readonly string _rootKey = "Overlap";
        private readonly string _trendKey = "Trend";
        private readonly string _candleKey = "Candle";
        /// <summary>
        /// Cache key for industry lookups, stored through CacheHelper as market -&gt; security
        /// -&gt; (industry index security, industry name).
        /// </summary>
        private const string INDUSTRY_CACHE_KEY = "INDUSTRY_CACHE_KEY"; // 获取同行业证券
        /// <summary>
        /// Security for which CounterpartSecuritiesTask was started. It starts as BadSecurity, so
        /// the first request for any other security starts a fetch.
        /// </summary>
        private Security LastRequestSecurity = Security.BadSecurity;

        /// <summary>
        /// Rebuilt from the current token's account on every access, so it follows whichever
        /// account is logged in at call time, while _oldFilePath is fixed once at construction.
        /// </summary>
        public string XmlFilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", NewProtocol.CurrentToken.Info.Account, "overlap.xml");

        /// <summary>
        /// 文件路径
        /// </summary>
        private readonly string _oldFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", NewProtocol.CurrentToken.Info.Account, "over_lap.ini");
        
        /// <summary>
        /// 容许最大叠加品种数目
        /// </summary>
        public int MaxCount => 3;

        /// <summary>
        /// 构造方法
        /// </summary>
        private OverlapManager()
        {
            // Runs once, when the singleton is created; both file paths read
            // NewProtocol.CurrentToken, so a logged-in token must already exist.
            Pretreatment();
        }

        /// <summary>
        /// 保存到XML文件，对应XML结构：用户-->overlap.xml-->Overlap-->(Trend/Candle)-->(StockMarket/Security)-->OverlapInfo
        /// </summary>
        public void UpdateXmlDocument(bool isTrend, Security curSecurity, OverlapOperation operation, Security overlapSecurity = null, string securityName = null, OverlapKind overlapKind = OverlapKind.CurrentStock)
        {
            // A null or bad main security changes nothing and saves nothing.
            if (Security.IsNullOrBad(curSecurity)) return;
            lock (_xmlLock)
            {
                // Makes sure the declaration and the Overlap root exist, so the node lookups and
                // GetSingleXmlNode below have a root to work under.
                ValidateXmlDocument();
                var nodePath = isTrend ? _trendKey : _candleKey;

                //一键清空全部，移除xml
                if (operation == OverlapOperation.ClearAll) 
                {
                    // ClearAll resets every color, then empties the whole Trend or Candle section,
                    // which covers every security node and every market node, and saves at once
                    // without the per-security steps below.
                    OverlapColorDic.Clear();
                    var strPath = string.Join("/", new List<string> { _rootKey, nodePath });
                    _xmlDocument.SelectSingleNode(strPath)?.RemoveAll();
                    WeldalioFileHelper.XmlSave(_xmlDocument, XmlFilePath);
                    return;
                }

                // Merges the main node for curSecurity with the market node for its market into
                // one object; the two halves are edited below and written back to separate nodes.
                OverlapInfo overlapInfo = GetXmlOverlapInfo(isTrend, curSecurity); //获取主图对应的xml对象
                // Market key for the automatic config; every security that maps to the same key
                // shares one automatic node.
                string stockMarket = GetStockMarket(curSecurity); //获取主图市场

                switch(operation)
                {
                    #region 主图
                    case OverlapOperation.Add:
                        // Adding a security that is already in the list does nothing, so its color
                        // and flags stay as they were.
                        if(!overlapInfo.OverlapedSecurities.Any(s => s.Security == overlapSecurity))
                        {
                            //根据证券叠加顺序获取颜色
                            int colorIndex = -1;
                            // -1 means no preferred color, so GetOverlapColor returns the color
                            // this security already holds or the first free one. Example: with
                            // OverlapLineOne taken, the new entry gets OverlapLineTwo and
                            // colorIndex 1.
                            GetOverlapColor(overlapSecurity, ref colorIndex);

                            overlapInfo.OverlapedSecurities.Add(new OverlapSecuritiy
                            {
                                SecurityString = overlapSecurity.ToString(),
                                SecurityName = securityName,
                                LineHide = false,
                                ColorIndex = colorIndex
                            });
                        }
                        break;
                    // Remove frees the color and drops the entry, then, if the security is a
                    // counterpart, turns its automatic switch off so ConvertToOverlapInfo does not
                    // bring it back.
                    case OverlapOperation.Remove:
                        OverlapColorDic.Remove(overlapSecurity);
                        overlapInfo.OverlapedSecurities.RemoveAll(s => s.Security == overlapSecurity);
                        UpdateCounterpartAutomaticConfig(curSecurity, overlapSecurity, overlapInfo.AutomaticConfig, false);
                        break;
                    // Clear nulls both halves, so the main node for this security and the market
                    // node are both removed below.
                    case OverlapOperation.Clear:
                        OverlapColorDic.Clear();
                        overlapInfo.OverlapedSecurities = null;
                        overlapInfo.AutomaticConfig = null;
                        break;
                    // Update re-labels an existing entry's Kind, then adjusts the market's
                    // automatic config to match the new choice.
                    case OverlapOperation.Update:
                        var updateOS = overlapInfo.OverlapedSecurities.FirstOrDefault(s => s.Security == overlapSecurity);
                        if(updateOS != null)
                        {
                            updateOS.Kind = overlapKind;
                        }
                        switch(overlapKind)
                        {
                            case OverlapKind.CurrentStock:
                                    // CurrentStock turns the automatic switch off for this
                                    // counterpart and drops its individual same-market entry.
                                    UpdateCounterpartAutomaticConfig(curSecurity, overlapSecurity, overlapInfo.AutomaticConfig, false);
                                    break;
                            case OverlapKind.SameMarket: //选中同市场
                                    // A false result means the security is not a known
                                    // counterpart, or the B/HK/bond group could not be kept as one
                                    // switch; in both cases it is stored as an individual
                                    // same-market entry stamped with server time.
                                    if(!UpdateCounterpartAutomaticConfig(curSecurity, overlapSecurity, overlapInfo.AutomaticConfig, true))
                                    {//UpdateCounterpartAutomaticConfig如果没有更新，那么这就是一个同市场叠加，需要新加一个xml节点
                                        overlapInfo.AutomaticConfig.SameMarketSecurities.Add(new OverlapSecuritiy
                                        {
                                            SecurityString = overlapSecurity.ToString(),
                                            SecurityName = securityName,
                                            AddedTime = DataCenter.Current.ServerTimeV2,
                                            Kind = overlapKind
                                        });
                                    }
                                    break;
                        }
                        break;
                    // HideLine and ShowLine only flip the visibility flag; a security that is not
                    // in the list is ignored.
                    case OverlapOperation.HideLine:
                        var hideOS = overlapInfo.OverlapedSecurities.FirstOrDefault(s => s.Security == overlapSecurity);
                        if(hideOS != null)
                        {
                            hideOS.LineHide = true;
                        }
                        break;
                    case OverlapOperation.ShowLine:
                        var showOS = overlapInfo.OverlapedSecurities.FirstOrDefault(s => s.Security == overlapSecurity);
                        if(showOS != null)
                        {
                            showOS.LineHide = false;
                        }
                        break;
                    #endregion

                    #region 副图
                    // The timestamp marks the market-index switch as on for the whole market; the
                    // matching counterparts are then put into the main list by AutomaticChecked.
                    case OverlapOperation.AddMarketIndex:
                        overlapInfo.AutomaticConfig.MarketIndexTime = DataCenter.Current.ServerTimeV2; //副图开启自动叠加大盘指数，更新副图的xml
                        var addMarketCounterpart = CounterpartSecurities.FindAll(c => c.Kind == OverlapKind.MarketIndex);
                        AutomaticChecked(overlapInfo, addMarketCounterpart);//更新主图xml
                        break;
                    case OverlapOperation.AddIndustryIndex:
                        overlapInfo.AutomaticConfig.IndustryIndexTime = DataCenter.Current.ServerTimeV2;
                        var addIndustryCounterpart = CounterpartSecurities.FindAll(c => c.Kind == OverlapKind.IndustryIndex);
                        AutomaticChecked(overlapInfo, addIndustryCounterpart);
                        break;
                    // B-shares, Hong Kong shares and convertible bonds share one switch and one
                    // timestamp.
                    case OverlapOperation.AddBHStockConvertibleBond:
                        overlapInfo.AutomaticConfig.BHStockConvertibleBondTime = DataCenter.Current.ServerTimeV2;
                        var addBHStockConvertibleBond = CounterpartSecurities.FindAll(c => c.Kind == OverlapKind.ConvertibleBond ||
                                                                                      c.Kind == OverlapKind.BStock || 
                                                                                      c.Kind == OverlapKind.HongKongStock);
                        AutomaticChecked(overlapInfo, addBHStockConvertibleBond);
                        break;
                    // Cancelling clears the switch and removes every counterpart of that kind from
                    // the main list, whatever its Kind, freeing their colors for later adds.
                    case OverlapOperation.CancelMarketIndex:
                        overlapInfo.AutomaticConfig.MarketIndexTime = null;
                        var cancelMarketCounterpart = CounterpartSecurities.FindAll(c => c.Kind == OverlapKind.MarketIndex);
                        overlapInfo.OverlapedSecurities.RemoveAll(s => cancelMarketCounterpart.Any(m => m.Security == s.Security));
                        RemoveOverlapColorDicItems(cancelMarketCounterpart);//重新分配颜色
                        break;
                    case OverlapOperation.CancelIndustryIndex:
                        overlapInfo.AutomaticConfig.IndustryIndexTime = null;
                        var cancelIndustryCounterpart = CounterpartSecurities.FindAll(c => c.Kind == OverlapKind.IndustryIndex);
                        overlapInfo.OverlapedSecurities.RemoveAll(s => cancelIndustryCounterpart.Any(m => m.Security == s.Security));
                        RemoveOverlapColorDicItems(cancelIndustryCounterpart);//重新分配颜色
                        break;
                    case OverlapOperation.CancelBHStockConvertibleBond:
                        overlapInfo.AutomaticConfig.BHStockConvertibleBondTime = null;
                        var cancelBHStockConvertibleBond = CounterpartSecurities.FindAll(c => c.Kind == OverlapKind.ConvertibleBond || 
                                                                                         c.Kind == OverlapKind.BStock  || 
                                                                                         c.Kind == OverlapKind.HongKongStock);
                        overlapInfo.OverlapedSecurities.RemoveAll(s => cancelBHStockConvertibleBond.Any(m => m.Security == s.Security));
                        RemoveOverlapColorDicItems(cancelBHStockConvertibleBond);//重新分配颜色
                        break;
                    #endregion
                }

                //*****主图xml
                if(overlapInfo.OverlapedSecurities != null && overlapInfo.OverlapedSecurities.Count > 0)
                {
                    //序列化
                    string innerXml = new OverlapInfo 
                    { 
                        AutomaticConfig = null, 
                        OverlapedSecurities = overlapInfo.OverlapedSecurities 
                    }.Serialize();
                    XmlUpdate(isTrend, curSecurity.ToString(), innerXml);
                }
                else
                {
                    RemoveNode(new List<string> { _rootKey, nodePath, GetValidXMLName(curSecurity.ToString()) });
                }

                //*****副图xml
                if(overlapInfo.AutomaticConfig != null && !overlapInfo.AutomaticConfig.IsEmpty())
                {
                    // Nulling the list makes the market node carry only the automatic config;
                    // overlapInfo is not used again after this.
                    overlapInfo.OverlapedSecurities = null;
                    string innerXml = overlapInfo.Serialize();
                    XmlUpdate(isTrend, stockMarket, innerXml);
                }
                else
                {
                    RemoveNode(new List<string> { _rootKey, nodePath, GetValidXMLName(stockMarket) });
                }

                // Each operation other than ClearAll saves the whole document once, after both
                // nodes are updated.
                WeldalioFileHelper.XmlSave(_xmlDocument, XmlFilePath);
            }
        }

        /// <summary>
        /// 自动叠加证券(更新主图)
        /// </summary>
        private void AutomaticChecked(OverlapInfo overlapInfo, List<OverlapSecuritiy> counterpartSecs)
        {
            // For each counterpart: an entry already in the list is re-labeled SameMarket and
            // keeps its color; a new one is added with a color while the list is under MaxCount.
            // The loop stops at the first one that does not fit. Example: 2 entries, counterparts
            // [A, B]: A is added as the third and B ends the loop.
            foreach(var item in counterpartSecs)
            {
                var existedOS = overlapInfo.OverlapedSecurities.FirstOrDefault(f => f.Security == item.Security);
                if(existedOS != null)
                {
                    existedOS.Kind = OverlapKind.SameMarket;
                    continue;
                }

                if(overlapInfo.OverlapedSecurities.Count >= MaxCount)
                {
                    break;
                }

                //根据证券叠加顺序获取颜色
                int colorIndex = -1;
                GetOverlapColor(item.Security, ref colorIndex);

                overlapInfo.OverlapedSecurities.Add(new OverlapSecuritiy
                {
                    SecurityString = item.SecurityString,
                    SecurityName = item.SecurityName,
                    LineHide = false,
                    ColorIndex = colorIndex,
                    Kind = OverlapKind.SameMarket
                });
            }

            //如果当前副图叠加品种相关的自动叠加品种都改变，则清空上次自动叠加的品种
            overlapInfo.AutomaticConfig.SameMarketSecurities.RemoveAll(s => counterpartSecs.Any(m => m.Security == s.Security));
        }

        /// <summary>
        /// 更新副图
        /// </summary>
        private bool UpdateCounterpartAutomaticConfig(Security curSecurity, Security overlapSecurity, AutomaticOverlapDetail automaticConfig, bool sameMarket)
        {
            // Returns false without changes when either security is null or bad or there is no
            // automatic config.
            if (Security.IsNullOrBad(curSecurity) || Security.IsNullOrBad(overlapSecurity) || automaticConfig == null) return false;

            bool hasUpdate = false; //更新副图xml是否成功
            var kind = OverlapKind.CurrentStock;
            // The kind comes from CounterpartSecurities; a security not found there keeps
            // CurrentStock, matches no case, and leaves hasUpdate false.
            var os = CounterpartSecurities.FirstOrDefault(c => c.Security == overlapSecurity);
            if(os != null)
            {
                kind = os.Kind;
            }
            switch(kind)
            {
                case OverlapKind.MarketIndex:
                    // Turning on keeps an existing timestamp, so the overlay keeps its place in
                    // AddedTime order; turning off clears it.
                    automaticConfig.MarketIndexTime = UpdateTime(automaticConfig.MarketIndexTime, sameMarket);
                    hasUpdate = true;
                    break;
                case OverlapKind.IndustryIndex:
                    automaticConfig.IndustryIndexTime = UpdateTime(automaticConfig.IndustryIndexTime, sameMarket);
                    hasUpdate = true;
                    break;
                // One switch covers several securities here, so changing one member must keep the
                // others as they appear. other holds the group members other than os.
                case OverlapKind.ConvertibleBond:
                case OverlapKind.BStock:
                case OverlapKind.HongKongStock:
                    bool flag = true;
                    var counterparts = CounterpartSecurities.FindAll(f => f.Kind == OverlapKind.BStock || 
                                                                        f.Kind == OverlapKind.HongKongStock || 
                                                                        f.Kind == OverlapKind.ConvertibleBond);
                    var other = counterparts.Except(new List<OverlapSecuritiy> { os }).ToList();
                    if(other.Count > 0)
                    {
                        // While the switch is on, the other members are copied into
                        // SameMarketSecurities with the switch's time, so they stay overlaid one
                        // by one once the switch changes.
                        if(automaticConfig.BHStockConvertibleBondTime != null)
                        {
                            foreach(var item in other)
                            {
                                if(!automaticConfig.SameMarketSecurities.Any(f => f.Security == item.Security))
                                {
                                    automaticConfig.SameMarketSecurities.Add(new OverlapSecuritiy
                                    {
                                        SecurityString = item.SecurityString,
                                        SecurityName = item.SecurityName,
                                        AddedTime = automaticConfig.BHStockConvertibleBondTime.Value,
                                        Kind = OverlapKind.SameMarket
                                    });
                                }
                            }
                        }
                        else if(other.All(x => automaticConfig.SameMarketSecurities.Any(y => y.Security == x.Security)))
                        {
                            automaticConfig.SameMarketSecurities.RemoveAll(x => counterparts.Any(y => y.Security == x.Security));
                        }
                        else
                        {
                            // Otherwise the switch cannot express the selection, so it stays off
                            // and the method returns false, letting the caller add one individual
                            // entry.
                            flag = false;
                        }
                    }
                    // When sameMarket is false the switch is always cleared; when true it is set
                    // only if flag held.
                    automaticConfig.BHStockConvertibleBondTime = UpdateTime(automaticConfig.BHStockConvertibleBondTime, sameMarket && flag);
                    hasUpdate = flag;
                    break;
            }

            //将副图自动叠加配置里的当前证券删除
            if((sameMarket && hasUpdate) || !sameMarket)
            {
                automaticConfig.SameMarketSecurities.RemoveAll(s => s.Security == overlapSecurity);
            }
            return hasUpdate;
        }

        /// <summary>
        /// Returns the old value or server time when update is true, and null when it is false.
        /// </summary>
        private DateTime? UpdateTime(DateTime? dateTime, bool update)
        {
            if (update)
            {
                if (dateTime == null)
                {
                    dateTime = DataCenter.Current.ServerTimeV2;
                }
            }
            else
            {
                dateTime = null;
            }

            return dateTime;
        }

        /// <summary>
        /// 获取证券市场
        /// </summary>
        public string GetStockMarket(Security sec)
        {
            var stockMarket = string.Empty;
            // Science-and-technology and ChiNext board securities get their own key (prefix plus
            // block id), so their automatic config is kept apart from the rest of their exchange;
            // others use the Market's string form.
            if (SecurityToBlock.instance.IsKCBSecurity(sec))
            {
                stockMarket = string.Format("KCB{0}", KCB.id);
            }
            else if (SecurityToBlock.instance.IsCYBSecurity(sec))
            {
                stockMarket = string.Format("CYB{0}", cyb.id);
            }
            else
            {
                stockMarket = string.Format("{0}", sec.Market);
            }
            if (string.IsNullOrEmpty(stockMarket))
            {
                // An empty key becomes "--" and is logged, so the XML path still has a name.
                stockMarket = "--";
                Logger.Error("获取股票市场失败");
            }
           
            return stockMarket;
        }

        /// <summary>
        /// 通过传入的参数取得单支证券的叠加配置信息
        /// </summary>
        public OverlapInfo ConvertToOverlapInfo(bool isTrend, Security curSecurity, bool getAutimaticInfo = true)
        {
            // Read path for drawing: under the lock it loads both nodes, refreshes
            // SameMarketSecurities from the counterparts whose switch is on, drops automatic
            // entries no longer backed there, fills up to MaxCount oldest first, and writes the
            // main node back if it changed. Errors are logged and whatever overlapInfo holds at
            // that point is returned.
            lock(_xmlLock)
            {
                // Returned as is if GetXmlOverlapInfo throws.
                OverlapInfo overlapInfo = new OverlapInfo { Security = curSecurity };
                try
                {
                    overlapInfo = GetXmlOverlapInfo(isTrend, curSecurity);

                    // With getAutimaticInfo false the stored XML is returned unchanged and
                    // ActuralOverlapedSecurities is not set.
                    if(getAutimaticInfo)
                    {
                        foreach (var item in this.CounterpartSecurities)
                    {
                        switch (item.Kind)
                        {
                            case OverlapKind.MarketIndex:
                                if (overlapInfo.AutomaticConfig.MarketIndexTime != null)
                                {
                                    UpdateAutomaticConfig(overlapInfo, item, overlapInfo.AutomaticConfig.MarketIndexTime.Value);
                                }
                                break;
                            case OverlapKind.IndustryIndex:
                                if (overlapInfo.AutomaticConfig.IndustryIndexTime != null)
                                {
                                    UpdateAutomaticConfig(overlapInfo, item, overlapInfo.AutomaticConfig.IndustryIndexTime.Value);
                                }
                                break;
                            case OverlapKind.ConvertibleBond:
                            case OverlapKind.BStock:
                            case OverlapKind.HongKongStock:
                                //需要给B股、港股、可转债更新时间来确定它们的顺序，保证美观
                                if (overlapInfo.AutomaticConfig.BHStockConvertibleBondTime != null)
                                {
                                    // Adding the Kind's integer value in milliseconds gives
                                    // members that share one switch distinct AddedTime values, so
                                    // the sort below orders them by kind. Example: switch at
                                    // 10:00:00.000, a member with Kind value n gets 10:00:00.00n.
                                    UpdateAutomaticConfig(overlapInfo, item, overlapInfo.AutomaticConfig.BHStockConvertibleBondTime.Value.AddMilliseconds((int)item.Kind));
                                }
                                break;
                        }
                    }

                    bool isNeedSave = false;
                    //不符合预定的显示品种，需要移除掉
                    isNeedSave = overlapInfo.OverlapedSecurities.RemoveAll(a => a.Kind != OverlapKind.CurrentStock && !overlapInfo.AutomaticConfig.SameMarketSecurities.Any(b => b.Security == a.Security)) > 0;//更新后的副图不含主图的话，删除主图的常规叠加和同市场叠加
                    //取最新的相关证券
                    foreach (var orderItem in overlapInfo.AutomaticConfig.SameMarketSecurities.OrderBy(s => s.AddedTime))
                    {
                        if (overlapInfo.OverlapedSecurities.Count >= MaxCount)
                        {
                            break;
                        }

                        //如果该证券已存在，则不更新
                        if (!overlapInfo.OverlapedSecurities.Any(b => b.Security == orderItem.Security))
                        {
                            overlapInfo.OverlapedSecurities.Add(orderItem);
                            isNeedSave = true;
                        }
                    }

                    // A copy, so later edits to OverlapedSecurities do not change what the caller
                    // draws.
                    overlapInfo.ActuralOverlapedSecurities = overlapInfo.OverlapedSecurities.ToList();//实际的相关证券

                    if (isNeedSave)
                    {
                        // Only the main node is rewritten; the refreshed automatic config stays in
                        // memory and is not saved here.
                        string innerXml = new OverlapInfo { AutomaticConfig = null, OverlapedSecurities = overlapInfo.OverlapedSecurities.Count > 0 ? overlapInfo.OverlapedSecurities : null }.Serialize();
                        XmlUpdate(isTrend, curSecurity.ToString(), innerXml);
                        _xmlDocument.Save(XmlFilePath);
                    }
                    }
                }
                catch(Exception ex)
                {
                    Logger.Error("获取叠加品种配置信息出错" + System.Environment.NewLine + ex.ToString());
                }

                return overlapInfo;
            }
        }

        /// <summary>
        /// Takes no lock itself; every caller holds _xmlLock. A missing node leaves that half at
        /// the defaults of a new OverlapInfo.
        /// </summary>
        private OverlapInfo GetXmlOverlapInfo(bool isTrend, Security curSecurity)
        {
            OverlapInfo overlapInfo = new OverlapInfo {Security = curSecurity};
            // The key is encoded the same way as in XmlUpdate and RemoveNode, so the three paths
            // always match.
            string path = string.Join("/", new List<string> { _rootKey, (isTrend ? _trendKey : _candleKey), GetValidXMLName(curSecurity.ToString()) });
            var overlapInfoMain1 = _xmlDocument.SelectSingleNode(path).Deserialize<OverlapInfo>();//主图叠加配置(主图是curSecurity)
            if (overlapInfoMain1 != null && overlapInfoMain1.OverlapedSecurities != null)//主图叠加配置, 从xml中获取主图的叠加配置
            {
                overlapInfo.OverlapedSecurities = overlapInfoMain1.OverlapedSecurities;
                // Names are refreshed from live quote data, so the stored names are used only when
                // no non-blank quote name is available.
                HandleSecurityName(overlapInfo.OverlapedSecurities);
            }

            string stockMarket = GetStockMarket(curSecurity); //副图叠加配置（主图是curSecurity）
            path = string.Join("/", new List<string> { _rootKey, (isTrend ? _trendKey : _candleKey), GetValidXMLName(stockMarket) });
            var overlapInfoCounterpart = _xmlDocument.SelectSingleNode(path).Deserialize<OverlapInfo>();//副图叠加配置
            if (overlapInfoCounterpart != null && overlapInfoCounterpart.AutomaticConfig != null)//自动更新配置，从xml中获取副图的叠加配置
            {
                overlapInfo.AutomaticConfig = overlapInfoCounterpart.AutomaticConfig;//获取副图的叠加配置
                HandleSecurityName(overlapInfo.AutomaticConfig.SameMarketSecurities);
            }

            return overlapInfo;
        }

        /// <summary>
        /// 自定义xml节点名称
        /// </summary>
        private string GetValidXMLName(string name)
        {
            // XmlConvert.EncodeName escapes characters not allowed in an element name as _xHHHH_,
            // including a leading digit, so "02303" becomes "_x0030_2303".
            return XmlConvert.EncodeName(name);
        }

        private void HandleSecurityName(List<OverlapSecuritiy> list)
        {
            // A null list is skipped.
            list?.ForEach(item =>
            {
                string securityName = DataPool.GetValue(item.Security, QuoteFields.security_name)?.ToString();
                if(!String.IsNullOrWhiteSpace(securityName))
                {
                    item.SecurityName = securityName;
                }
            });
        }

        /// <summary>
        /// 获取对应品种（异步）
        /// </summary>
        private async Task GetCounterpartSecuritiesAsync(Security curSecurity)
        {
            //curSecurity：主图的证券
            CounterpartSecurities.Clear();
            // Index securities and bad securities get no counterparts.
            if(IsMaketIndex(curSecurity) || Security.IsNullOrBad(curSecurity))
            {
                return;//为指数，叠加品种为空
            }

            bool isHSJStockA = IsHSJStockA(curSecurity);//主图是股票
            var resultList = new List<OverlapSecuritiy>();
            try
            {
                var taskList = new List<Task>();
                // Only for A-share or USTM main securities are industry and related securities
                // looked up; the two lookups run in parallel and add to resultList under a lock.
                if (isHSJStockA)
                {
                    //获取副图对应行业指数Security的任务
                    var getIndustryTask = Task.Run(async () =>
                    {
                        var industry = await GetCounterpartIndustryAsync(curSecurity);//行业指数：szbk888560
                        if(!Security.IsNullOrBad(industry.Key))
                        {
                            lock (resultList) resultList.Add(new OverlapSecuritiy 
                            { 
                                SecurityString = industry.Key.ToString(), 
                                SecurityName = industry.Value, 
                                Kind = OverlapKind.IndustryIndex
                            });
                        }
                    });
                    taskList.Add(getIndustryTask);

                    //获取相关港B或者可转债的任务
                    var getBHBondTask = Task.Run(async () =>
                    {                        
                        // Related securities from the graph are split into three kinds; one that
                        // matched more than one test would be listed once per kind.
                        var gSet = NewUndirectedGraph.Instance.Query(curSecurity); //B股：szb200018, 可转债：sh113011, 港股：02303
                        if (gSet != null && gSet.Any())
                        {
                            var bhBondList = new List<OverlapSecuritiy>();
                            gSet.Where(s => SecurityToBlock.instance.IsKZZSecurity(s)).ToList().ForEach(sec => 
                            { 
                                bhBondList.Add(new OverlapSecuritiy 
                                    { 
                                        SecurityString = sec.ToString(), 
                                        Kind = OverlapKind.ConvertibleBond 
                                    }); 
                            });
                            gSet.Where(s => s.Market.IsOneOfStockB()).ToList().ForEach(sec => 
                            { 
                                bhBondList.Add(new OverlapSecuritiy 
                                    { 
                                        SecurityString = sec.ToString(), 
                                        Kind = OverlapKind.BStock 
                                    }); 
                            });
                            gSet.Where(s => s.Market.IsOneOfHongkong()).ToList().ForEach(sec => 
                            { 
                                bhBondList.Add(new OverlapSecuritiy 
                                    { 
                                        SecurityString = sec.ToString(), 
                                        Kind = OverlapKind.HongKongStock 
                                    }); 
                            });

                            if (bhBondList.Any())
                            {
                                // Names are fetched in one request; entries that come back without
                                // a name are left out, so they are never offered as counterparts.
                                var nameDic = await RequestMultipleSecurityNameAsync(bhBondList.Select(s => s.Security));//请求相关B股、港股、可转债名称
                                foreach (var item in bhBondList)
                                {
                                    if (nameDic.TryGetValue(item.Security, out var securityName))
                                    {
                                        item.SecurityName = securityName;
                                    }
                                }
                                lock (resultList) resultList.AddRange(bhBondList.FindAll(f => !string.IsNullOrEmpty(f.SecurityName)));
                            }
                        }
                    });
                    taskList.Add(getBHBondTask);
                }

                // The market index is looked up for every non-index security, not only A-shares.
                var marketIndex = releted_security_manager.get_releated_security(curSecurity); //获取副图对应大盘指数的Security
                var marketindexName = releted_security_manager.get_releated_security_name(curSecurity);
                if (!Security.IsNullOrBad(marketIndex))
                {
                    lock (resultList) resultList.Add(new OverlapSecuritiy { SecurityString = marketIndex.ToString(), SecurityName = marketindexName, Kind = OverlapKind.MarketIndex });
                }

                if (taskList.Count > 0)
                {
                    // The list is published only after all lookups finish; a failure in any task
                    // reaches the catch below and nothing is published.
                    await Task.WhenAll(taskList.ToArray());//需要获取行业指数、B股等才能完成GetCounterpartSecuritiesAsync!
                }
                // Replaces the reference instead of filling the cleared list, so readers see
                // either the empty list or the complete new one.
                this.CounterpartSecurities = resultList;
            }
            catch(Exception ex)
            {
                Logger.Error("获取对应品种失败" + System.Environment.NewLine + ex.ToString());
            }
        }

        /// <summary>
        /// 更新自动叠加配置
        /// </summary>
        private void UpdateAutomaticConfig(OverlapInfo overlapInfo, OverlapSecuritiy overlapSecuritiy, DateTime addTime)
        {
            // Counterparts with a null or bad security are skipped.
            if (Security.IsNullOrBad(overlapSecuritiy.Security))
            {
                return;
            }
            // An existing entry takes the latest name and kind and is shown again; its AddedTime
            // only moves earlier. Example: stored 10:05, switch 10:00 gives 10:00; stored 09:50
            // stays 09:50.
            var existedOS = overlapInfo.AutomaticConfig.SameMarketSecurities.FirstOrDefault(s => s.Security == overlapSecuritiy.Security);
            if (existedOS != null)
            {
                existedOS.SecurityName = overlapSecuritiy.SecurityName;
                existedOS.LineHide = false;
                existedOS.Kind = overlapSecuritiy.Kind;
                if (existedOS.AddedTime > addTime)
                {
                    existedOS.AddedTime = addTime;
                }
            }
            else
            {
                overlapInfo.AutomaticConfig.SameMarketSecurities.Add(new OverlapSecuritiy
                {
                    SecurityString = overlapSecuritiy.SecurityString,
                    SecurityName = overlapSecuritiy.SecurityName,
                    AddedTime = addTime,
                    LineHide = false,
                    Kind = overlapSecuritiy.Kind
                });
            }
        }

        /// <summary>
        /// 据Security请求对应Security的名称
        /// </summary>
        public async Task<string> RequestSingleSecurityNameAsync(Security sec)
        {
            // A bad security yields an empty string. If no name comes back, the indexer throws
            // KeyNotFoundException, which is logged, and an empty string is returned.
            try
            {
                if (Security.IsNullOrBad(sec))
                {
                    return string.Empty;
                }

                var dic = await RequestMultipleSecurityNameAsync(new List<Security> { sec });
                return dic[sec];
            }
            catch(Exception ex)
            {
                Logger.Error("获取Security名称失败" + System.Environment.NewLine + ex.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// 据Security请求对应Security的名称
        /// </summary>
        public async Task<Dictionary<Security, string>> RequestMultipleSecurityNameAsync(IEnumerable<Security> securities)
        {
            // Returns an empty dictionary for null or empty input or on any failure; securities
            // missing from the reply are absent from the result.
            var dic = new Dictionary<Security, string>();
            try
            {
                if (securities != null && securities.Any())
                {
                    var response = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, new List<QuoteField> { QuoteFields.security_name });
                    RealtimeReplyDataWithCache data = new RealtimeReplyDataWithCache(response, new List<QuoteField> { QuoteFields.security_name });
                    foreach (var item in data.Data)
                    {
                        string str = item.Value[QuoteFields.security_name].ToString();
                        dic[item.Key] = str;
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Error("获取Security名称失败" + System.Environment.NewLine + ex.ToString());
            }

            return dic;
        }

        /// <summary>
        /// 获取对应Security的行业
        /// </summary>
        public async Task<KeyValuePair<Security, string>> GetCounterpartIndustryAsync(Security sec)
        {
            if (Security.IsNullOrBad(sec))
            {
                return default(KeyValuePair<Security, string>);
            }
            #region cache
            // Per-market, per-security cache of industry lookups. Only successful lookups are
            // stored, so a failed one is requested again next time.
            Dictionary<Market, Dictionary<Security, KeyValuePair<Security, string>>> cacheDic = CacheHelper.GetCache<Dictionary<Market, Dictionary<Security, KeyValuePair<Security, string>>>>(INDUSTRY_CACHE_KEY);

            if (cacheDic == null)
            {
                cacheDic = new Dictionary<Market, Dictionary<Security, KeyValuePair<Security, string>>>();
                CacheHelper.SetCache(INDUSTRY_CACHE_KEY, cacheDic);
            }
            if (!cacheDic.ContainsKey(sec.Market))
            {
                cacheDic.Add(sec.Market, new Dictionary<Security, KeyValuePair<Security, string>>());
            }
            if (cacheDic[sec.Market].TryGetValue(sec, out KeyValuePair<Security, string> tmpKeyValuePair))
            {
                return tmpKeyValuePair;
            }
            #endregion

            DataResponse dataResponse = await NewProtocol.DataCenter.RequestIndustryNameV2(new[] { sec });
            // The reply is read as comma-separated text with newlines removed: field 1 is the
            // industry name and field 2 the index security. With fewer than three fields, or a bad
            // security or empty name, the default pair is returned, and callers test its Key with
            // IsNullOrBad.
            string[] arraydata = dataResponse.AsString().Replace("\n", "").Split(',');
            if (arraydata.Length > 2)
            {
                string industry = arraydata[1];
                Security securityTemp = Security.FromString(arraydata[2]);
                if (!Security.IsNullOrBad(securityTemp) && !string.IsNullOrEmpty(industry))
                {
                    #region cache
                    cacheDic[sec.Market][sec] = new KeyValuePair<Security, string>(securityTemp, industry);
                    #endregion

                    return cacheDic[sec.Market][sec];
                }
            }
            return default(KeyValuePair<Security, string>);
        }

        /// <summary>
        /// 玩法是主图为A股或者港股
        /// </summary>
        public bool IsHSJStockA(Security security)
        {
            if(Security.IsNullOrBad(security))
            {
                return false;
            }
            // Shanghai/Shenzhen A-share markets and USTM count as stocks here.
            return security.Market.IsOneOfShanghaiShenzhenStockA() || security.Market.IsOneOf(Markets.USTM); // STM美股
        }

        /// <summary>
        /// 玩法是主图为指数类
        /// </summary>
        public bool IsMaketIndex(Security security)
        {
            if(Security.IsNullOrBad(security))
            {
                return false;
            }
            // Markets treated as indexes; a main security from any of them gets no counterparts.
            return security.Market.IsOneOf(
                        Markets.HongkongIndex,    // 恒生指数
                        Markets.ShanghaiIndex,    // 上证指数
                        Markets.ShenzhenIndex,    // 深证指数
                        Markets.JalsavanIndex,
                        Markets.UsaIndex,         // 美国指数
                        Markets.JalsavanTreeIndustry,
                        Markets.USKI,             // 美股板块
                        Markets.UZKI,             // 中概
                        Markets.UZZI,             // 中国指数
                        Markets.NewThreeBoardIndex// 新三板
                        );
        }

        /// <summary>
        /// 重置叠加列表
        /// </summary>
        public void ReSet()
        {
            // Clears only the in-memory lists and colors; the XML and its file are untouched.
            OverlappedSecurities.Clear();
            OverlapColorDic.Clear();
        }

        /// <summary>
        /// 清理遗留问题
        /// </summary>
        private void Pretreatment()
        {
            // Migration runs before loading, so converted content is already in the file when it
            // is read.
            if (File.Exists(_oldFilePath))
            {
                HandleOldConfigFile();
            }
            LoadOrCreateXmlFile();
        }

        /// <summary>
        /// 读取Xml文件，Xml文件不存在或有问题则创建新Xml
        /// </summary>
        private void LoadOrCreateXmlFile()
        {
            try
            {
                if (File.Exists(XmlFilePath))
                {
                    // If the file cannot be loaded, the catch replaces it with a fresh document
                    // saved over it, and the old content is lost.
                    _xmlDocument.Load(XmlFilePath);
                }
                else
                {
                    CreateNewXmlFile();
                }
            }
            catch(Exception ex)
            {
                CreateNewXmlFile();
                Logger.Error(string.Format("叠加品种xml配置文件读取失败，新建xml文件成功{0}{1}", Environment.NewLine, ex));
            }
        }

        /// <summary>
        /// 新建xml文件
        /// </summary>
        private void CreateNewXmlFile()
        {
            // A new document, so a partly loaded one is not reused.
            _xmlDocument = new XmlDocument();
            ValidateXmlDocument();
            WeldalioFileHelper.XmlSave(_xmlDocument, XmlFilePath);
        }

        /// <summary>
        /// 处理旧的叠加品种配置文件
        /// </summary>
        private void HandleOldConfigFile()
        {
            try
            {
                // Converts only when the new file does not exist yet. The old file is deleted only
                // after the new one is saved; an empty ini returns early and leaves it in place.
                if (!File.Exists(XmlFilePath))
                {
                    ValidateXmlDocument();
                    IniDictionary dic = WeldalioHelper.ParseIniFile(_oldFilePath);
                    if (dic == null || dic.Count == 0)
                    {
                        return;
                    }
                    // Both sections become main-security nodes only; the migrated data carries no
                    // automatic config.
                    HandleOldConfigFileDic(true, dic);
                    HandleOldConfigFileDic(false, dic);
                    _xmlDocument.Save(XmlFilePath);
                    File.Delete(_oldFilePath);
                }
            }
            catch (Exception ex)
            {
                // On failure a fresh file is written; the old ini stays, but since the new file
                // now exists it is not converted again.
                CreateNewXmlFile();
                Logger.Error(string.Format("叠加品种旧配置文件转化失败，新建xml文件成功{0}{1}", Environment.NewLine, ex));
            }
        }

        /// <summary>
        /// 处理旧的叠加品种字典
        /// </summary>
        private void HandleOldConfigFileDic(bool isTrend, IniDictionary dic)
        {
            string headName = isTrend ? _trendKey : _candleKey;
            if (dic == null || dic.Count == 0 || string.IsNullOrWhiteSpace(headName))
            {
                return;
            }
            if (dic.ContainsKey(headName))
            {
                foreach (var item in dic[headName])
                {
                    if (!String.IsNullOrWhiteSpace(item.Value))
                    {
                        var innerXml = GetOverlapInfoInOldConfig(item.Value).Serialize();
                        XmlUpdate(isTrend, item.Key, innerXml);
                    }
                }
            }
        }

        /// <summary>
        /// 根据旧文件构造OverlapInfo
        /// </summary>
        /// <param name="itemValue">叠加品种Value</param>
        private OverlapInfo GetOverlapInfoInOldConfig(string itemValue)
        {
            // Old format: entries separated by ';', each 'security&name&color' with at least three
            // fields and a 1-based color. Example "A&B&2" gives ColorIndex 1; an unparsable color
            // gives -1. Shorter entries are skipped.
            if (string.IsNullOrEmpty(itemValue))
            {
                return null;
            }
            OverlapInfo info = new OverlapInfo { AutomaticConfig = null };
            foreach (var sub in itemValue.Split(';').ToList())
            {
                if (!string.IsNullOrEmpty(sub))
                {
                    var subArray = sub.Split('&');
                    if (subArray.Length >= 3)
                    {
                        OverlapSecuritiy overlapSecurity = new OverlapSecuritiy
                        {
                            SecurityString = subArray[0],
                            SecurityName = subArray[1],
                            ColorIndex = -1
                        };
                        if (int.TryParse(subArray[2], out var colorIndex))
                        {
                            overlapSecurity.ColorIndex = colorIndex - 1;
                        }
                        overlapSecurity.LineHide = false;
                        info.OverlapedSecurities.Add(overlapSecurity);
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// 验证XmlDocument对象
        /// </summary>
        private void ValidateXmlDocument()
        {
            // Acts only on an empty document; a loaded one is left as it is.
            if (!_xmlDocument.HasChildNodes)
            {
                XmlDeclaration xmldecl = _xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
                _xmlDocument.AppendChild(xmldecl);
                XmlElement rootNode = _xmlDocument.CreateElement(_rootKey);
                _xmlDocument.AppendChild(rootNode);
            }
        }

        /// <summary>
        /// 根据字符串集合移除XmlNode
        /// </summary>
        /// <param name="nameList">字符串集合</param>
        private void RemoveNode(List<string> nameList)
        {
            // The path is relative to the document; a missing node leaves the document unchanged.
            string path = string.Join("/", nameList);
            XmlNode node = _xmlDocument.SelectSingleNode(path);
            if (node != null)
            {
                if (node.ParentNode != null)
                {
                    node.ParentNode.RemoveChild(node);
                }
                else if (node != null)
                {
                    node.RemoveAll();
                }
                node = null;
            }
        }

        /// <summary>
        /// 获取XmlNode
        /// </summary>
        /// <param name="pathList">路径集合(有序集合)</param>
        /// <returns></returns>
        private XmlNode GetSingleXmlNode(List<string> pathList)
        {
            // Walks each prefix of the path, creating a missing element under the previous one,
            // and returns the last. Example [Overlap, Trend, X]: Overlap and Trend are found, X is
            // created under Trend; SelectSingleNode finds the first match, so no duplicate is
            // made.
            XmlNode rootNode = _xmlDocument;
            for(int i = 0; i < pathList.Count; i++)
            {
                var tmpPathList = pathList.Take(i + 1).ToList();
                var nodeName = tmpPathList.Last();
                var singlePath = string.Join("/", tmpPathList);
                var tmpNode = _xmlDocument.SelectSingleNode(singlePath);
                if (tmpNode == null)
                {
                    tmpNode = _xmlDocument.CreateElement(nodeName);
                    rootNode.AppendChild(tmpNode);
                }
                rootNode = tmpNode;
            }
            return rootNode;
        }

        /// <summary>
        /// 为XmlNode赋值
        /// </summary>
        /// <param name="isTrend">是否分时图</param>
        /// <param name="key">证券</param>
        /// <param name="innerXml">XML节点中的数据</param>
        private void XmlUpdate(bool isTrend, string key, string innerXml)
        {
            // A blank key or blank content leaves any existing node unchanged.
            if (string.IsNullOrWhiteSpace(key) || String.IsNullOrWhiteSpace(innerXml))
            {
                return;
            }
            List<string> pathList = new List<string> { _rootKey, isTrend ? _trendKey : _candleKey, GetValidXMLName(key) };
            var node = GetSingleXmlNode(pathList);
            // Old children and attributes are dropped before the new content is parsed in; content
            // that is not well-formed makes the InnerXml assignment throw.
            node.RemoveAll();
            node.InnerXml = innerXml;
        }

        /// <summary>
        /// 获取指定证券的叠加颜色
        /// </summary>
        public string GetOverlapColor(Security security, ref int colorIndex)
        {
            var colorName = string.Empty;
            if(!OverlapColorDic.ContainsKey(security))
            {
                //如果上次使用的颜色可用，则继续使用
                if (colorIndex > -1 && colorIndex < OverlapColorList.Count && !OverlapColorDic.Values.Contains(OverlapColorList[colorIndex]))
                {
                    colorName = OverlapColorList[colorIndex];
                }
                else//否则重新分配颜色
                {
                    foreach(var color in OverlapColorList)
                    {
                        if(!OverlapColorDic.Values.Contains(color))
                        {
                            colorName = color;
                            colorIndex = OverlapColorList.IndexOf(color);
                            break;
                        }
                    }
                }

                OverlapColorDic[security] = colorName;
            }
            else
            {
                colorName = OverlapColorDic[security];
                colorIndex = OverlapColorList.IndexOf(colorName);
            }

            return colorName;
        }

        /// <summary>
        /// 移除叠加颜色列表项
        /// </summary>
        private void RemoveOverlapColorDicItems(List<OverlapSecuritiy> counterpartSecs)
        {
            // Only frees the colors; entries still listed keep their own until the next call to
            // GetOverlapColor.
            counterpartSecs?.ForEach(item =>
            {
                OverlapColorDic.Remove(item.Security);
            });
        }

        /// <summary>
        /// 判定指标叠加设置的自动更新项是否为开启状态,如果叠加设置里有一个开着，则指标自动叠加按钮为选中状态
        /// </summary>
        public bool GetAutomaticOverlaped(bool isTrend, Security curSecurity)
        {
            // Reads only the stored market node: true when any of the three switches has a
            // timestamp.
            lock(_xmlLock)
            {
                var overlapInfo = GetXmlOverlapInfo(isTrend, curSecurity);
                return overlapInfo.AutomaticConfig.MarketIndexTime != null || 
                       overlapInfo.AutomaticConfig.IndustryIndexTime != null ||
                       overlapInfo.AutomaticConfig.BHStockConvertibleBondTime != null;
            }
        }

        public async Task RequestCounterpartSecuritiesAsync(Security curSecurity)
        {
            // Repeated calls for the same security share one fetch; a different security starts a
            // new one. GetCounterpartSecuritiesAsync catches its own errors, so the awaited task
            // ends without throwing.
            if (CounterpartSecuritiesTask == null || LastRequestSecurity != curSecurity)
            {
                CounterpartSecuritiesTask = GetCounterpartSecuritiesAsync(curSecurity);
                LastRequestSecurity = curSecurity;
            }
            if (CounterpartSecuritiesTask.Status != TaskStatus.RanToCompletion)
            {
                await CounterpartSecuritiesTask;
            }
        }

        /// <summary>
        /// 叠加品种管理单例
        /// </summary>
        public static OverlapManager Instance { get; } = new OverlapManager();
    }
}
