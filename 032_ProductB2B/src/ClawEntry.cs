/*
 * Builds the navigation entries for the main widget from two configured page-name lists and routes
 * navigation requests to them. Each page name maps to a string-resource key through a fixed table,
 * and the product config's replacement map may swap that key before the text is read from
 * Theme.Strings. The top-level list is built once and cached, and the expand page carries the
 * expandable pages as sub-entries. Navigating to an expandable page first publishes an event
 * naming the sub-page, then opens the expand page.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Context.Misc;

namespace Product.B2B
{
    public sealed class ClawEntry : IClawEntryService
    {
        /// <summary>
        /// Top-level page names in display order; must be set before GetCurrentEntries or GoToPage,
        /// which read it without a null check.
        /// </summary>
        public List<string> EnablePages { get; set; }        
        /// <summary>
        /// Pages shown inside the expand page; its first item is the one opened when the expand
        /// page itself is requested.
        /// </summary>
        public List<string> EnableExpandPages { get; set; }

        /// <summary>
        /// Stays null until the first GetCurrentEntries call and is never rebuilt, so later edits
        /// to EnablePages do not reach it.
        /// </summary>
        private List<EntryNode> _currentEntryDirectory;

        /// <summary>
        /// Default resource key for each known page name; pages missing here get no key of their
        /// own.
        /// </summary>
        private readonly Dictionary<string, string> _defaultPageKey = new Dictionary<string, string>()
        {
            {PageNames.FavouritesPage,"TitleTag.SelfStock"},
            {PageNames.QuotationPage,"TitleTag.StockDetail"},
            {PageNames.ChineseMarketPage,"TitleTag.ShanghaiShenzhen"},
            {PageNames.HkPage,"TitleTag.HKStock"},
            {PageNames.UsaPage,"TitleTag.UsaStock"},
            {PageNames.UkPage,"TitleTag.UKStock"},
            {PageNames.ExpandPage,"TitleTag.ExPand"},
            {PageNames.GlobalMarketPage,"TitleTag.GlobalMarket"},
            {PageNames.NewThreeBoardPage, "TitleTag.NewThreeBoard"},
            {PageNames.FuturesPage,"TitleTag.Futures"},
            {PageNames.ShangHaiGoldPage,"TitleTag.ShangHaiGold"},
            {PageNames.BondsPage,"TitleTag.Bonds"},
            {PageNames.OptionPage,"Product.Option"},
            {PageNames.ForeignExchangePage,"TitleTag.ForeignExchange"},
            {PageNames.IwencaiPage,"TitleTag.Iwencai"},
            {PageNames.InfoPage,"TitleTag.Infomation"},
            {PageNames.DiscoveryPage, "TitleTag.Discovery"},
            {PageNames.NetHallPage,"TitleTag.NetHall"},
            {PageNames.FinancingPage,"TitleTag.Financing"},
            {PageNames.CustomerServicePage,"TitleTag.CustomerService"},
            {PageNames.EtfZonePage,"TitleTag.ETFZone"},
            {PageNames.BusinessPage,"TitleTag.BusinessPage"},
            {PageNames.SubscribeLevel2, "TitleTag.SubscribeLevel2" },
            {PageNames.AIMEPage, "TitleTag.AIME" },          
        };
                
        public List<EntryNode> GetCurrentEntries()
        {
            if (_currentEntryDirectory == null)
            {
                _currentEntryDirectory = new List<EntryNode>();

                foreach (var entryId in EnablePages)
                {
                    // The expand page is the only entry given children, built from
                    // EnableExpandPages in their configured order.
                    if (entryId == PageNames.ExpandPage)
                    {
                        var entryNode = BuildEntryNode(PageNames.ExpandPage);
                        entryNode.SubEntries = GetExpandSubEntries();
                        _currentEntryDirectory.Add(entryNode);
                        continue;
                    }
                    _currentEntryDirectory.Add(BuildEntryNode(entryId));
                }

            }
            return _currentEntryDirectory;
        }


        public Dictionary<string, bool> GetExpandEntry()
        {
            // Rebuilt on every call and keyed by page name, so a page listed twice in
            // EnableExpandPages makes ToDictionary throw.
            return GetExpandSubEntries().ToDictionary(item => item.UniqueId, item => item.IsVisible);
        }

        /// <summary>
        /// 根据页面名获取页面默认展示的文字对应的资源Key
        /// </summary>
        public bool TryGetPageResourceKey(string pageName, out string key)
        {
            // Example: HkPage gives "TitleTag.HKStock"; if the replacement map holds that key, its
            // mapped value is returned instead, and true is returned either way.
            if (_defaultPageKey.TryGetValue(pageName, out var outKey))
            {
                if (B2BProduct.Config.ReplaceResourcereMap.TryGetValue(outKey, out var newKey))
                {
                    key = newKey;
                }
                else
                {
                    key = outKey;
                }
                return true;
            }

            key = string.Empty;
            return false;
        }

        /// <summary>
        /// Applies the same replacement to any key; a key with no replacement comes back unchanged.
        /// </summary>
        public string ResolveResourceKey(string key)
        {
            if (B2BProduct.Config.ReplaceResourcereMap.TryGetValue(key, out var newKey))
            {
                return newKey;
            }
            return key;
        }

        public bool GoToPage(string pageName, object args = null)
        {
            // Any argument that is not a keyboard result becomes null before it reaches the main
            // widget.
            KeyboardElfResultCastArgs keyboardArgs = args as KeyboardElfResultCastArgs;

            // Branch order decides the target: the expand page with a non-empty sub-list opens its
            // first sub-page, then top-level pages win over expandable pages of the same name.
            if (PageNames.ExpandPage == pageName && EnableExpandPages.Count > 0)
            {
                // Published before navigating, so the expand page learns which sub-page to show.
                AggregatorInstance.EventAggregator.Publisher(new ExpandPageEvent() { PageName = EnableExpandPages.First() });

                ModuleHost.Product.MainWidget.GotoPage(PageNames.ExpandPage, keyboardArgs);
            }
            else if (EnablePages.Contains(pageName))
            {
                ModuleHost.Product.MainWidget.GotoPage(pageName, keyboardArgs);
            }
            else if (EnableExpandPages.Contains(pageName))
            {
                AggregatorInstance.EventAggregator.Publisher(new ExpandPageEvent() { PageName = pageName });

                ModuleHost.Product.MainWidget.GotoPage(PageNames.ExpandPage, keyboardArgs);
            }
            else
            {
                // Pages in neither list are not navigated to, and the caller learns this from the
                // false result.
                return false;
            }
            return true;
        }

        private EntryNode BuildEntryNode(string pageName)
        {
            // The bool result is ignored, so a page missing from the table still produces a node.
            TryGetPageResourceKey(pageName, out var key);
            return new EntryNode()
            {
                UniqueId = pageName,
                Key = Theme.Strings[key]
            };
        }

        private List<EntryNode> GetExpandSubEntries()
        {
            return EnableExpandPages.Select(entry => BuildEntryNode(entry)).ToList();
        }
    }
}
