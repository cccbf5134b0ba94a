/*
 * Defines the base set of product settings that a concrete product configuration overrides:
 * feature switches, timing values, default pages and watch-list options, most of them as virtual
 * getters returning fixed defaults. A few values are computed once and cached in private fields:
 * the maximum watch-list size, whether watch-list field version 3 is on, the trade command
 * configuration and the map of function switches stored as "True"/"False" strings. Initialize
 * folds the resource replacement map and the hidden and unsupported grid columns into that map as
 * "|"-joined strings. It then registers the bid/ask board menu items that are turned off.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using PageNames = Weldalio.Context.Misc.PageNames;
using Product.B2B;
using System;
using System.Windows;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace Product.B2B
{
    using Weldalio.Core;
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Abstract: a subclass must supply QSID and may override any virtual member. MaxStockCount,
    /// TradeCommands and SpecialConfigMap are not virtual, so their caching stays fixed and only
    /// the values they draw on can change.
    /// </summary>
    public abstract class IConfig
    {
        private TradeCommandsConfig tradeCommands;
        /// <summary>
        /// int.MinValue marks the value as not yet computed; MaxStockCount replaces it on first
        /// read.
        /// </summary>
        private int _maxStockCount = int.MinValue;
        /// <summary>
        /// Null until SpecialConfigMap is first read; afterwards the same dictionary is returned
        /// and edited in place.
        /// </summary>
        private Dictionary<Functions, string> _specialConfigMap;
        /// <summary>
        /// Null means not yet computed; the first read of IsWatchListV3_FieldVersion fixes the
        /// answer for the life of the object.
        /// </summary>
        private bool? isWatchListV3_FieldVersion;

        /// <summary>
        /// 软件ID
        /// </summary>
        public abstract string QSID { get; }

        /// <summary>
        /// 程序文件夹名称
        /// </summary>
        public virtual string OldPragramName { get; }

        public virtual string DefaultPage
        {
            get
            {
                return PageNames.FavouritesPage;
            }
        }

        public virtual string CachePath
        {
            get
            {
                // AppDomain's BaseDirectory normally ends with a separator, so this gives a Cache
                // folder beside the program, with a trailing backslash ready for file names.
                return AppDomain.CurrentDomain.BaseDirectory + @"Cache\";
            }
        }

        public virtual bool EnableOperationServer
        {
            get
            {
                return true;
            }
        }

        public virtual bool EnableShowBindPhoneEntry
        {
            get
            {
                return false;
            }
        }

        public virtual bool EnableShowBindPhoneInFavorite
        {
            get
            {
                return false;
            }
        }

        public virtual bool EnableNotificationServer
        {
            get
            {
                return true;
            }
        }

        public virtual bool EnableMiddleServerNews
        {
            get { return false; }
        }

        public virtual bool EnableAnnouncement
        {
            get { return false; }
        }

        public virtual bool EnableTradePreLoad
        {
            get { return false; }
        }

        public virtual int AutoCheckInterval
        {
            get
            {
                return 120000;
            }
        }

        public virtual bool EnableSafetyNofificationCenter
        {
            get { return false; }
        }

        public virtual bool L2UsingB2BPassportServer
        {
            get { return false; }
        }

        public virtual bool EnableUnifiedAuth
        {
            get { return false; }
        }

        public virtual bool EnableCheckFilesIntegrity
        {
            get { return false; }
        }

        public virtual bool EnableReltimeHongkong
        {
            get { return false; }
        }

        public virtual bool EnableApmReport
        {
            get { return false; }
        }

        public virtual bool DisableCefGpu
        {
            get { return false; }
        }

        public virtual WatchListVersion WatchListVersion
        {
            get { return WatchListVersion.OnlyLocal;}
        }

        public virtual bool IsWatchListV3_FieldVersion
        {
            get
            {
                // Decided on first read only. With the default empty ConfigUserSecurityFieldTypes
                // it becomes false, and a subclass that returns one or more field types makes it
                // true; later changes to that list are not seen.
                if (this.isWatchListV3_FieldVersion == null)
                {
                    this.isWatchListV3_FieldVersion = ConfigUserSecurityFieldTypes.Count > 0;
                }
                return (bool)this.isWatchListV3_FieldVersion;
            }
        }

        public virtual List<UserSecurityFieldType> ConfigUserSecurityFieldTypes
        {
            get
            {
                // A new empty list on every read, so adding to the returned list has no effect on
                // later reads.
                var ret = new List<UserSecurityFieldType>();
                return ret;
            }
        }

        public virtual bool EnableShowImportButtonInFavouritePage
        {
            get
            {
                return true;
            }
        }

        public virtual Security[] FavouriteDefaltSecurity
        {
            get
            {
                // A new array on each read, so callers may change it without touching the
                // defaults.
                return new Security[] {new Security("USHI1A0001"), new Security("USZI399001"),
                    new Security("USZI399006"),};
            }
        }

        public int MaxStockCount
        {
            get
            {
                // Computed once. SelfStockMaxCount "800" gives 800, while "0", "-5", non-numeric
                // text or null fall back to NormalMaxStockCount, which is 600 by default. Later
                // changes to the product info are not picked up.
                if (this._maxStockCount == int.MinValue)
                {
                    int outCount;
                    if (int.TryParse(ProductInfo.Current.SelfStockMaxCount, out outCount) && outCount > 0)
                    {
                        this._maxStockCount = outCount;
                    }
                    else
                    {
                        this._maxStockCount = this.NormalMaxStockCount;
                    }
                }
                return this._maxStockCount;
            }
        }

        /// <summary>
        /// MaxStockCount falls back to this value. Because it caches its result, an override that
        /// changes after the first read has no effect on it.
        /// </summary>
        public virtual int NormalMaxStockCount
        {
            get
            {
                return 600;
            }
        }

        public virtual bool EnableOnlineWatchList
        {
            get
            {
                return false;
            }
        }

        public virtual bool EnableOnlineSelfBlock
        {
            get
            {
                return false;
            }
        }

        public virtual bool RecoverDeletedSecurity_OnlyLeftAddedSecurity_WhenConflict
        {
            get
            {
                return true;
            }
        }

        public virtual string WatchListAppId
        {
            get
            {
                // Shows the dialog on every read, not only the first, and still returns an empty
                // string; overriding the getter is the only way to supply a real id.
                MessageBox.Show("如果要会用到WatchListAppId, 必须继承重写");
                return string.Empty;
            }
        }

        public virtual string WatchListAppSecret
        {
            get
            {
                // Behaves like WatchListAppId: a dialog on each read and an empty result unless
                // overridden.
                MessageBox.Show("如果要会用到WatchListAppSecret, 必须继承重写");
                return string.Empty;
            }
        }

        public virtual int WatchListRegularSyncMilliseconds
        {
            get
            {
                // 60000 milliseconds, that is, one minute between regular syncs.
                return 60000;
            }
        }

        public virtual bool EnableExportImportStockLeftMenu
        {
            get
            {
                return true;
            }
        }

        public virtual bool EnableTipImportStockBoxWhenNewInstalled
        {
            get
            {
                return true;
            }
        }

        public virtual bool Enable_MulitTradeSupport
        {
            get { return false; }
        }

        public virtual string MulitTrade_DefaultTradeClient
        {
            get { return MulitTradeClient.Regular; }
        }

        public virtual List<Market> InnerTradeSupportMarkets
        {
            // A new empty list on each read, so by default no market is listed.
            get { return new List<Market>(); }
        }

        public TradeCommandsConfig TradeCommands
        {
            get
            {
                // Built on first read through B2BProduct.InstanceFactory and reused afterwards; a
                // null return would cause another attempt on the next read.
                if (this.tradeCommands == null)
                {
                    this.tradeCommands = B2BProduct.InstanceFactory.CreateTradeCommandsConfigInstance();
                }
                return this.tradeCommands;
            }
        }

        public virtual bool Enable_TradeIpdInfoNews
        {
            get { return true; }
        }

        public virtual bool Enable_BrazerTrade
        {
            get { return false; }
        }

        public virtual bool Enable_TradePreLoad
        {
            get
            {
                return true;
            }
        }

        public virtual string BratenorOrExceptionAppKey
        {
            get { return "YOUR_BRATENOR_APP_KEY"; }
        }

        public virtual bool EnableUserAnalysis
        {
            get { return false; }
        }


        public Dictionary<Functions, string> SpecialConfigMap
        {
            get
            {
                // Values are the strings "True" and "False". bool.TrueString and true.ToString()
                // give the same text, as do their false forms, so readers compare or parse
                // strings, not booleans.
                var ret = this._specialConfigMap;
                if (ret == null)
                {
                    ret = new Dictionary<Functions, string>
                    {
                        {
                            Functions.Functions_EnableAutoReloginWhenAgreementClosed,
                            bool.FalseString
                        },
                        {
                            Functions.Functions_EnableForceReloginWhenPortExpired,
                            bool.FalseString
                        },
                        {Functions.Functions_EnableChangeMarket, bool.TrueString},
                        {Functions.Functions_EnableHasHK, bool.TrueString},
                        {Functions.Functions_EnableHasExchangeB, bool.FalseString},
                        {Functions.Functions_EnableHasSZRiseBoard, bool.TrueString},
                        {Functions.Functions_EnableHasOptionRiseBoard, bool.TrueString},
                        {Functions.Functions_EnableHKNewStockFilter, bool.TrueString},
                        {Functions.Functions_EnableHasShortCutSetting, bool.FalseString},
                        {Functions.Functions_EnableHasShowInfoinViewRange, bool.FalseString},
                        {Functions.Functions_EnableTradeNewShareChangePwd, bool.FalseString},
                        {Functions.Functions_EnableShowCandleAdvanceDetail, bool.TrueString},
                        {Functions.Functions_EnableShowBritezaFzrAdvanceDetail, bool.FalseString},
                        {Functions.Functions_EnableShowCandleTraceRing, bool.FalseString},
                        {Functions.Functions_DefaultIsKlineChartOpenChipAreaMap, bool.TrueString},
                        {Functions.Functions_EnableShowWorldMarket, false.ToString()},
                        {Functions.Functions_EnableCustomPeriodNumber, true.ToString()},
                        {Functions.Functions_EnableTradeMemoryPassword, bool.FalseString},
                        {Functions.Functions_EnableShowPermissionCenter, bool.FalseString},
                        {Functions.Functions_EnableExceClearData, bool.FalseString},
                        {
                            Functions.Functions_EnableShowLegacyHongkongWeiwantuoEntranceInNewStockPage,
                            bool.FalseString
                        },
                        {Functions.Functions_EnableShowSmallOrderRush, bool.TrueString},
                        {Functions.Functions_EnableDownMinChartAPI, bool.FalseString},
                        {Functions.Functions_EnableShowDefaultFilter, bool.TrueString},
                        {Functions.Functions_EnableSwitchQuickMarket, bool.FalseString},
                        {Functions.Functions_EnableForcedReverseWeightCalculation, false.ToString()},
                        {Functions.Functions_EnableOptionWarning, true.ToString()},
                        {Functions.Functions_EnableTradePriceCanDrag, true.ToString()},
                        {Functions.Functions_EnableShowOptionColumns, false.ToString()},
                        {Functions.Functions_EnableShowFastOperateBarButtonPopup, false.ToString()},
                        {Functions.Functions_EnableHotSearchList, true.ToString()},
                        {Functions.Functions_EnableEHeart, true.ToString()},
                        {Functions.Functions_EnableMarketValueSortable, false.ToString()},
                        {Functions.Functions_EnableZhibuilv, false.ToString()},
                        {Functions.Functions_EnableShowNews, true.ToString()},
                        {Functions.Functions_EnableShowFundOverNews, false.ToString()},
                        {Functions.Functions_EnableShowDpyBox, true.ToString()},
                        {Functions.Functions_EnableShowAD, false.ToString()},
                        {Functions.Functions_EnableShowTaoCanSelect, false.ToString()},
                        {Functions.Functions_EnableShowListViewSecoundColumn, true.ToString()},
                        {Functions.Functions_EnableStatesbarLabel2, false.ToString()},
                        {Functions.Functions_EnableWhiteTheme, false.ToString()},
                        {Functions.Functions_EnableAutoPlayVideoAD, false.ToString()},
                        {Functions.Functions_EnableStockCaculatorJS, true.ToString()},
                        {Functions.Functions_EnableLocalETF, true.ToString()},
                        {Functions.Functions_EnableFutureTime, true.ToString()},
                        {Functions.Functions_EnableUseIndexInfoTrendPopupWindows, true.ToString()},
                        {Functions.Functions_EnableTradePopupNews, true.ToString()},
                        {Functions.Functions_EnableL2IDAndMACStaticticWriteFile, true.ToString()},
                        {Functions.Functions_EnableBuySellSeven, true.ToString()},
                        {Functions.Functions_EnableStatesbarLabel6, true.ToString()},
                        {Functions.Functions_EnableShowCryptoCurrency, false.ToString()},
                        {Functions.Functions_EnableShowNotabEmailEntrance, true.ToString()},
                        {Functions.Functions_EnableUseObfuscatedMacAddress, false.ToString()},
                        {
                            Functions.Function_EnableRetryWithoutObfuscatedMacAddress,
                            true.ToString()
                        },
                        {
                            Functions.Function_EnableTradeAccountSwitchAccoutType,
                            false.ToString()
                        },
                    };
                    // Caching here is what lets Initialize's later writes to the map persist and
                    // be seen by every reader.
                    _specialConfigMap = ret;
                }
                return ret;
            }
        }

        public virtual Dictionary<string, string> ReplaceResourcereMap
        {
            // Empty by default, which makes Initialize store an empty string for the resource
            // replacement entry.
            get { return new Dictionary<string, string>(); }
        }

        public virtual List<QuoteField> HideGridHeaderList
        {
            get
            {
                // A new list on each read; Initialize turns these fields into a "|"-separated id
                // string.
                return new List<QuoteField>()
                {
                    QuoteFields.RiseLimitState,
                    QuoteFields.RiseLimitType
                };
            }
        }

        public virtual List<QuoteField> UnsportV3FieldGridHeaderList
        {
            get
            {
                return new List<QuoteField>()
                {
                    QuoteFields.SCZTTIME,
                    QuoteFields.ZZZTTIME
                };
            }
        }

        public virtual HashSet<string> IndexBlackList
        {
            get
            {
                // A new set on each read. Lookups use the default ordinal string comparer, so
                // entries match only with exact case.
                return new HashSet<string>
                {
                    indictorskeys.TrendAiTopBottom,
                    indictorskeys.CandleMainCapitalPack
                };
            }
        }

        /// <summary>
        /// Unlike the getters above, this one has a setter, so its default of 5000 can be changed
        /// at run time as well as overridden.
        /// </summary>
        public virtual int StatusBarAdChangeIntervel { set; get; } = 5000;

        /// <summary>
        /// Must run before anything reads the three map entries it writes, because the initial map
        /// does not contain them; each run overwrites those entries.
        /// </summary>
        public virtual void Initialize()
        {
            var  builder = new StringBuilder();
            foreach (var kvp in this.ReplaceResourcereMap)
            {
                // Builds "key>value|" for each pair and trims the separators at the ends: {a: b,
                // c: d} gives "a>b|c>d", and an empty map gives an empty string.
                builder.Append(kvp.Key + ">" + kvp.Value + "|");
            }
            this.SpecialConfigMap[Functions.Functions_ReplaceResourcereMap] = builder.ToString().Trim('|');

            // 构造数据
            var strColumnIds = new StringBuilder();
            foreach (var column in this.HideGridHeaderList)
            {
                // Unlike the resource entry, this string keeps its trailing separator: ids 5 and 7
                // give "5|7|", and no ids give an empty string.
                strColumnIds.Append(string.Format("{0}|", column.FieldID));
            }
            this.SpecialConfigMap[Functions.Function_HideGridHeaderList] = strColumnIds.ToString();

            var strColumnUnsportV3FieldIds = new StringBuilder();
            foreach (var column in this.UnsportV3FieldGridHeaderList)
            {
                strColumnUnsportV3FieldIds.Append(string.Format("{0}|", column.FieldID));
            }
            this.SpecialConfigMap[Functions.Function_UnsportV3FieldGridHeaderList] = strColumnUnsportV3FieldIds.ToString();

            // Runs last and is virtual, so a subclass can change which bid/ask board menu items
            // are turned off without overriding Initialize.
            this.SetBidAskBoardConfig();
        }

        public virtual void SetBidAskBoardConfig()
        {
            // By default, only addTraceFront is passed as unsupported.
            BidAskBoardMenuConfig.SetUnsupportMenuTypes(new BidAskBoardMenuItemType[]
            {
                BidAskBoardMenuItemType.addTraceFront
            });
        }
    }
}
