/*
 * Holds the state of the header scheme manager: the system and user scheme and pinned-count
 * dictionaries, the board sets and map that steer renaming, replacement and editing, and the
 * XPaths of the two XML sections. It also holds the cached documents and the per-user path. The
 * other part of the class fills, reads and saves this state. The dictionaries are static, while
 * the cached documents and paths belong to the instance.
 */
using Flight.Base;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml;
using Jalsavan.Sdk;
using Jalsavan.Sdk.Ugc;

namespace Weldalio.Sdk
{
    public sealed partial class GridHeaderSchemeManager : IDisposable
    {
        /// <summary>
        /// Guards the read of UnSupportFieldIds in GetUnSupportIds.
        /// </summary>
        private static readonly object _unSupportFieldObjLock = new object();
        private static CancellationTokenSource _saveCancellationToken = new CancellationTokenSource();

        /// <summary>
        /// Field ids returned by GetUnSupportIds; callers receive this list instance itself.
        /// </summary>
        private static List<uint> UnSupportFieldIds = new List<uint>
        {
           1120u,
           97u,
           920428u,
           1121u,
           13408u,
           658784u,
           658785u,
           658786u,
           13398u
        };

        /// <summary>
        /// Shipped schemes per board, filled by LoadSystemConfig; lookups hand out copies.
        /// </summary>
        private static Dictionary<board_type, List<RelatedQuotationDefinition>> _systemSchemeDictionary =
        new Dictionary<board_type, List<RelatedQuotationDefinition>>();
        /// <summary>
        /// User schemes per board, filled by LoadUserConfig and InsertData and written by
        /// SaveScheme. An entry here overrides the system scheme in GetHeaderDefinitionListByType
        /// only when it holds more than one column.
        /// </summary>
        private static Dictionary<board_type, List<RelatedQuotationDefinition>> _userSchemeDictionary =
        new Dictionary<board_type, List<RelatedQuotationDefinition>>();

        /// <summary>
        /// Latest cloud header XML, set only when the cloud version is newer than the stored one.
        /// </summary>
        private string _cloudHeaderXmlStr = string.Empty;

        private static Dictionary<board_type, int> _systemBoardPinnedCountDic =
            new Dictionary<board_type, int>();

        /// <summary>
        /// User pinned counts; TryGetBoardFrozonCount prefers these over the system counts when
        /// asked for user values.
        /// </summary>
        private static Dictionary<board_type, int> _userBoardPinnedCountDic =
            new Dictionary<board_type, int>();

        /// <summary>
        /// Boards whose stored volume and amount column names are refreshed when the user XML is
        /// loaded.
        /// </summary>
        private static readonly HashSet<board_type> _renameVolumeHashSet = new HashSet<board_type>()
        {
            board_type.watchlist_type,
            board_type.futures_stock_type,
            board_type.futures_stock_type_tl,
            board_type.future_block_sameCol_type,
            board_type.recent_type,
            board_type.multiple_futures_finance_type,
            board_type.multiple_futures_goods_type,
            board_type.multiple_futures_foreign_goods_type,
            board_type.multiple_futures_exchange_type,
            board_type.index_futures,
            board_type.commodityindex_futures,
            board_type.futures_index_contract_type,
            board_type.foreign_futures_type,
            board_type.foreign_block,
            board_type.default_type,
            board_type.contract_index_futures,
            board_type.futures_small_window_type,
            board_type.london_gold_type,
            board_type.shanghai_gold_type
            };

        /// <summary>
        /// Boards whose rise and rise-percentage columns ReplacePercentageHeaders remaps to the
        /// current mode.
        /// </summary>
        private static readonly HashSet<board_type> _needReplaceHeaderSet = new HashSet<board_type>()
        {
            board_type.watchlist_type,
            board_type.futures_stock_type,
            board_type.index_futures,
            board_type.multiple_futures_finance_type,
            board_type.future_block_sameCol_type,
            board_type.multiple_futures_goods_type,
            board_type.futures_small_window_type,
            board_type.futures_stock_type_tl,
            board_type.commodityindex_futures,
            board_type.contract_index_futures,
            board_type.futures_index_contract_type,
            board_type.option_rank_type,
            board_type.diy_arbitrage_type
        };

        //该字典表示编辑表头时，对应的板块类型
        private static readonly Dictionary<board_type, board_type> _editHeaderBoardTypeMap =
            new Dictionary<board_type, board_type>()
        {
            //【商品指数】设置列头时，可以看到【国际指数】设置的列头
            {board_type.commodityindex_futures, board_type.futures_stock_type},
            //【国际指数】设置列头时，可以看到【商品指数】设置的列头
            {board_type.index_futures, board_type.futures_stock_type},
            //【国际期货】设置列头时，可以看到【商品期货】设置的列头
            {board_type.foreign_futures_type, board_type.futures_stock_type},
            //【伦沪金】设置列头时，可以看到【商品期货】设置的列头(标准版)
            {board_type.shanghai_gold_type, board_type.futures_stock_type},
            //【新加坡铁矿石】设置列头时，可以看到【商品期货】设置的列头(标准版)
            {board_type.futures_stock_type_tl, board_type.futures_stock_type },
            //【自选股】设置列头时，可以看到【全部】设置的列头
            {board_type.selfstock_type, board_type.default_type},
            //【长三角板块】设置列头时，可以看到【全部】设置的列头
            {board_type.Industry_block_type, board_type.default_type},
        };

        /// <summary>
        /// XPaths of the scheme and pinned-count sections under the root element, shared by the
        /// loaders and the save.
        /// </summary>
        private static readonly string _commSchemeNodeStr = "/weldalio/comm_scheme";
        private static readonly string _pinnedCountNodeStr = "/weldalio/scheme_pinned_count";

        public static readonly HashSet<QuoteField> RiseAmountFields = new HashSet<QuoteField>
        {
            QuoteFields.rise_amount,
            QuoteFields.futures_rise_amount,
            QuoteFields.rise_amount_byPreClose,
            QuoteFields.rise_amount_byOpen,
        };

        public static readonly HashSet<QuoteField> RisePercentageFields = new HashSet<QuoteField>
        {
            QuoteFields.rise_percentage,
            QuoteFields.futures_rise_percentage,
            QuoteFields.rise_percentage_byPreClose,
            QuoteFields.rise_percentage_byOpen,
        };

        private static readonly object _instanceLock = new object();
        /// <summary>
        /// Shared by every SaveScheme call; Dispose disposes it.
        /// </summary>
        private static readonly Debouncer _debouncer = new Debouncer();

        private const string SAVE_SCHEME_KEY = "GridHeaderSchemeManagerSaveScheme";

        /// <summary>
        /// Set together with _userConfigPath by the UserConfigPath getter; CreateConfigDocument
        /// relies on it.
        /// </summary>
        private string _directory;
        /// <summary>
        /// Cached user document; null makes the next GetUserConfigDocument read the file again.
        /// </summary>
        private XmlDocument _userSchemeNotesXml;
        private XmlDocument _systemSchemeNotesXml;

        private string _userConfigPath;
        private IwencaiField _rzrqFieldID;

        /// <summary>
        /// Built from the current user name on first read and cached after that. The setter
        /// replaces the path but not _directory.
        /// </summary>
        private string UserConfigPath
        {
            get
            {
                if (_userConfigPath != null)
                {
                    return _userConfigPath;
                }

                var userName = Helpers.GetCurUserName();
                _userConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users/" + userName + "/grid_config/grid_headers.xml");
                _directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users/" + userName + "/grid_config");
                return _userConfigPath;
            }
            set
            {
                _userConfigPath = value;
            }
        }

        /// <summary>
        /// Private so that Instance is the only way to obtain an object.
        /// </summary>
        private GridHeaderSchemeManager()
        {
        }

        public void Dispose()
        {
            _debouncer?.Dispose();
        }
    }
}
