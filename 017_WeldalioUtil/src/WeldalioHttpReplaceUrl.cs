/*
 * Keeps the server endpoints and web page addresses the client uses as string constants, and
 * publishes them through one static dictionary keyed by UrlType, so other code can look an address
 * up by key instead of naming a constant. The static constructor fills that dictionary once,
 * before the class is first touched, pairing a key with one constant per Add call. Many values are
 * composite-format templates whose {0}, {1}… slots the caller fills in argument order. Some
 * instead end in an open parameter, a bare question mark or a slash, so the caller appends the
 * rest. A few constants are also public, so code may read them directly without the dictionary.
 */
using System.Collections.Generic;

namespace Weldalio.Util
{
    /// <summary>
    /// Declares no instance members, so callers reach its data through the static ReplaceUrls
    /// property or its public constants; either kind of access runs the static constructor first.
    /// </summary>
    public class WeldalioHttpReplaceUrl
    {
        /// <summary>
        /// A plain address with no format slots; if it is passed through string.Format it comes
        /// back unchanged, because only brace pairs are replaced.
        /// </summary>
        const string RegisterBaseUrl = "https://upass.quotevendor.example/register";
        /// <summary>
        /// FeedBackUrl and FeedBackDetailUrl share host, path and query and differ only after the
        /// '#'; a fragment is not sent in an HTTP request, so the server receives the same request
        /// for both.
        /// </summary>
        const string FeedBackUrl = "https://sp.quotevendor.example/feedback/dist/index.html?border=0&entry=1926#/home";
        const string FeedBackDetailUrl = "https://sp.quotevendor.example/feedback/dist/index.html?border=0&entry=1926#/myFeedback";
        /// <summary>
        /// Three slots in the order code, tagName, market; formatting with ("c1", "t1", "m1")
        /// yields the query code=c1&amp;tagName=t1&amp;market=m1. Too few arguments makes
        /// string.Format throw FormatException.
        /// </summary>
        const string CommunityUrl = "https://fupage.quotevendor.example/community/pc/ften.html?code={0}&tagName={1}&market={2}";
        /// <summary>
        /// Slot order here is market then hqCode, the reverse of the code-first order in
        /// CommunityUrl, so arguments must follow this template's own numbering rather than the
        /// neighbouring one.
        /// </summary>
        const string DrawlineCommunityUrl = "https://fupage.quotevendor.example/community/pc/ften-drawline.html?market={0}&hqCode={1}";
        /// <summary>
        /// Two slots, code then theme; the same code-and-theme pair appears in several page
        /// templates below, so one argument pair can format each of them.
        /// </summary>
        const string BaseBasisUrl = "https://fupage.quotevendor.example/projects/pc/basisanalysis/details.html?code={0}&theme={1}";
        /// <summary>
        /// One slot for userId; the result is a complete page address with no other variable parts.
        /// </summary>
        const string UserPersonalPageUrl = "https://fupage.quotevendor.example/community/pc/ucenter.html?userId={0}";
        /// <summary>
        /// No format slots, so the address is used as it stands; anything that varies per request
        /// has to travel outside the address.
        /// </summary>
        const string UrlCommunityUploadImg = "http://ftapi.quotevendor.example/futgwapi/api/news/v1/community/uploadSnsSpace";
        /// <summary>
        /// Three slots: code, tagName, img. The img value lands inside the query, so a value
        /// holding '&amp;', '#' or '?' must be percent-encoded first, or it ends or splits the
        /// outer query.
        /// </summary>
        const string UrlCommunityWithImg = "https://fupage.quotevendor.example/community/pc/editor.html?code={0}&tagName={1}&img={2}";
        /// <summary>
        /// 走势分析
        /// </summary>
        const string PositionAnalysisUrl = "https://fupage.quotevendor.example/projects/pc/pc-qht/index.html?code={0}&theme={1}";
        const string ShowImportWindowsWidgetUrl = "https://t.quotevendor.example/pid_87106976.shtml";
        const string ZTBXUrl = "http://hqstats.quotevendor.example/app.php?appname=ztbx";
        /// <summary>
        /// Both slots fill path segments, {0} a directory and {1} the file name before ".shtml", so
        /// a value containing '/' adds path depth. The fixed fragment after '#' stays on the client
        /// side.
        /// </summary>
        const string FutureExpressNewsUrl = "http://news.quotevendor.example/field/{0}/{1}.shtml?#view_type=desktop_client";
        /// <summary>
        /// Market is fixed in the template; {0} fills code and {1} fills pageNum, so paging means
        /// formatting again with a new second argument.
        /// </summary>
        const string ForeignFuturesNewsUrl = "https://ftapi.quotevendor.example/futgwapi/api/news/v1/news/jalsavanNews?market=qh&code={0}&pageNum={1}";
        /// <summary>
        /// Four slots in the order code, page, page_size, market_id, with review_version fixed to
        /// false; formatting with ("X", 1, 20, 5) gives
        /// code=X&amp;page=1&amp;page_size=20&amp;market_id=5.
        /// </summary>
        const string FuturesNewsUrl = "https://ftapi.quotevendor.example/futgwapi/api/news/time_news/v1/news_list?code={0}&page={1}&page_size={2}&market_id={3}&review_version=false";
        /// <summary>
        /// Takes the same four slots in the same order as FuturesNewsUrl, so argument lists built
        /// for one fit the other.
        /// </summary>
        const string FuturesOptionNewsUrl = "https://ftapi.quotevendor.example/futgwapi/api/news/time_news/v1/news_list?code={0}&page={1}&page_size={2}&market_id={3}&review_version=false";
        /// <summary>
        /// 期权分析
        /// </summary>
        const string FuturesOptionAnalysisUrl = "https://fupage.quotevendor.example/pc-options-quotes/index.html?month={0}&buyOrSell={1}&inOrOut={2}&code={3}";
        //Level2收益分析
        const string OptionProfitAnalysisUrl = "https://fupage.quotevendor.example/datapro-option/pc-radar.html?code={0}&market={1}&varietyCode={2}&optionMarket={3}&isBuy={4}&isCall={5}&instanceId={6}";
        /// <summary>
        /// Ends with a bare '?' and has no slots; the caller appends its own "name=value" pairs
        /// directly, and the first pair must not begin with '&amp;'.
        /// </summary>
        const string Pclevel2Url = "https://fupage.quotevendor.example/pc-level2/pclevel2.html?";
        /// <summary>
        /// Two slots, guname then guserid; act is fixed, so only the user name and id vary.
        /// </summary>
        const string NewRegisterUrl = "https://upass.quotevendor.example/register?act=enter_client&guname={0}&guserid={1}";
        /// <summary>
        /// Four slots spread among fixed parameters: qsid is {0}, version {1}, guname {2}, guserid
        /// {3}. Parameters such as guid, ruserid and source are written with nothing after '=', so
        /// they are sent as empty values.
        /// </summary>
        const string GuestRegisterUrl = "https://upass.quotevendor.example/wechatlogin/wxscanyk?act=enter_client&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=&guname={2}&guserid={3}&platform=qh_client";
        const string RegisterAndBind = "https://upass.quotevendor.example/register/active";
        const string CircleUrl = "https://t.quotevendor.example/circle/187014/";
        const string FrontkUrl = "http://help.quotevendor.example/faq/front/1/";
        /// <summary>
        /// Main2Url and Main1Url point at the same page and differ only in the fragment, which
        /// selects a section in the browser and is not part of the HTTP request.
        /// </summary>
        const string Main2Url = "http://help.quotevendor.example/faq/front/1/main#2-登录失败";
        const string Main1Url = "http://help.quotevendor.example/faq/front/1/main#1-联系我们";
        /// <summary>
        /// Two slots, contract then spotIndexId; swapping the arguments still yields a well-formed
        /// address, so the order has to be checked by hand.
        /// </summary>
        const string BasisDataQueryUrl = "https://ftapi.quotevendor.example/futgwapi/api/market/v1/basisData/getTrendData?contract={0}&spotIndexId={1}";
        const string ValueaddedserviceeUrl = "https://ftapi.quotevendor.example/futgwapi/api/account/v1/valueaddedservice/authenticate";
        const string PidUrl = "https://t.quotevendor.example/pid_81117356.shtml";
        const string Pid2Url = "https://t.quotevendor.example/pid_116109934.shtml";
        const string YikeUrl = "https://www.askvendor.example/yike/detail/auid/3c49f3b1e551e07c";
        /// <summary>
        /// Fixes page=1 in the template; to fetch a later page, RequestNewsMoreUrl on the next line
        /// is used instead.
        /// </summary>
        const string RequestNewsLastestUrl = "https://news.quotevendor.example/tapp/news/push/stock/?page=1&trace=futures";
        /// <summary>
        /// Carries no page parameter; since the query is already open with trace, any parameter a
        /// caller adds must start with '&amp;'.
        /// </summary>
        const string RequestNewsMoreUrl = "https://news.quotevendor.example/tapp/news/push/stock/?trace=futures";
        const string PCNewsUrl = "http://comment.quotevendor.example/gcx/pcnews_gjkx|gjsgd_0_100_renderLatestNews_jsonp/";
        /// <summary>
        /// Holds only a scheme and host, with no path or trailing slash; code that joins a path
        /// onto it supplies the separating '/'.
        /// </summary>
        const string FInfoIndexUrl = "http://goodsfu.quotevendor.example";
        const string HourScrollUrl = "http://news.quotevendor.example/clientinfo/24hourscroll.html";
        const string FinancialHeadlinesUrl = "http://news.quotevendor.example/clientinfo/finance.html";
        const string MacroeconomicUrl = "https://news.quotevendor.example/cjzx_list/";
        const string KlineMode = "https://t.quotevendor.example/circle/278263/";
        const string UrlAccountOpen = "https://fupage.quotevendor.example/projects/pc/account-open/index.html";
        const string UrlUpdateHistory = "https://t.quotevendor.example/circle/278263/";
        /// <summary>
        /// Ends in an empty contract= parameter and has no slot, so the contract is appended by
        /// concatenation: appending "ABC" gives a query ending in contract=ABC. string.Format would
        /// add nothing here.
        /// </summary>
        const string PositionBasisFieldUrl = "https://ftapi.quotevendor.example/futgwapi/api/market/v1/basisData/getContractList?contract=";
        const string UrlDelayedVariety = "https://ftapi.quotevendor.example/futgwapi/api/market/outer_disc/v1/delayed_variety";
        /// <summary>
        /// One slot for versionid; appid, userid and platform are written into the template and
        /// cannot be changed through formatting.
        /// </summary>
        const string UrlAdOperation = "https://adm.quotevendor.example/interface/ad/recommend?appid=YOUR_APP_ID&userid=nouser&platform=pc&versionid={0}";
        /// <summary>
        /// One slot for theme; isPc is fixed at 1.
        /// </summary>
        const string UrlLiveView = "https://fupage.quotevendor.example/projects/m/livechannel/index.html?isPc=1&theme={0}";
        /// <summary>
        /// Two slots, contract then type.
        /// </summary>
        const string UrlSwapMonth = "https://ftapi.quotevendor.example/futgwapi/api/market/swap_month/v1/get_info?contract={0}&type={1}";
        const string ForeignFuturesUrl = "http://ftapi.quotevendor.example/futgwapi/api/market/abroad_quote/v2/get_config?type=pcAbroad";
        /// <summary>
        /// Three slots in the order orderid, cookie_ticket, cookie_user; all three values end up in
        /// the query string of the address.
        /// </summary>
        const string OrderStatusUrl = "http://pay.quotevendor.example/unifiedorder/index.php?op=queryOrderStatus&orderid={0}&cookie_ticket={1}&cookie_user={2}";
        /// <summary>
        /// Two slots, code then theme; type is fixed to pc after them.
        /// </summary>
        const string UrlCommodityIndexIntroduction = "https://fupage.quotevendor.example/projects/m/qht/view/jalsavanIndex.html?code={0}&theme={1}&type=pc";
        /// <summary>
        /// 行业链
        /// </summary>
        const string UrlIndustryChain = "https://fupage.quotevendor.example/industry-chain/index.html?code={0}&pc=qht&theme={1}";
        const string VarietyInfoUrl = "https://ftapi.quotevendor.example/futgwapi/api/market/variety_option/v1/aggregation";
        /// <summary>
        /// Two slots, market then stockcode; limit and order_type are fixed in the template.
        /// </summary>
        const string UrlEtfHlodStock = "https://eq.quotevendor.example/open/api/etf_tab/v1/fund/stock/list?market={0}&stockcode={1}&limit=10000&order_type=0";
        /// <summary>
        /// One slot for code; the rest of the address is fixed.
        /// </summary>
        const string UrlEtfTopTenHlodStock = "https://ai.quotevendor.example/fund/api/toptenstock?code={0}";
        /// <summary>
        /// Six slots in the order dpass, did, ukey, uver, disposeid, minfo, with ttype fixed.
        /// Formatting with only five arguments throws FormatException because {5} has no matching
        /// argument.
        /// </summary>
        const string LoginRisk = "https://upass.quotevendor.example/hawkeye/client?ttype=PC&dpass={0}&did={1}&ukey={2}&uver={3}&disposeid={4}&minfo={5}";
        /// <summary>
        /// One slot for theme; type is fixed to pc. The next template follows the same pattern on a
        /// different page.
        /// </summary>
        const string UrlKindCapitalFlow = "https://fupage.quotevendor.example/projects/m/marketoverview/liquidity.html?type=pc&theme={0}";
        const string UrlAllKindBullAndBearIndex = "https://fupage.quotevendor.example/projects/m/marketoverview/assortment.html?type=pc&theme={0}";
        const string UrlMainRiseFallOverView = "https://ftapi.quotevendor.example/futgwapi/api/market/market_panorama/v1/rise_fall_over_view";
        const string UrlCommodityCapital = "https://ftapi.quotevendor.example/futgwapi/api/market/v1/capital";
        /// <summary>
        /// Four slots in the order code, new_market, start, end; start and end go in as whatever
        /// text the caller supplies, with no format imposed here.
        /// </summary>
        const string TradeDayAndTimeUrl = "https://dq.quotevendor.example/telsatix/trend_linkage_trading_date/trade/v1/base/data_time?code={0}&new_market={1}&start={2}&end={3}";
        /// <summary>
        /// Level2激活查询接口
        /// </summary>
        public const string RequestLevel2NeedActivatedUrl = "https://ftapi.quotevendor.example/futgwapi/api/account/cffe_level2/v1/activation_required";
        /// <summary>
        /// Level2上传文件激活
        /// </summary>
        public const string ActivateLevel2Url = "https://ftapi.quotevendor.example/futgwapi/api/account/cffe_level2/v1/upload_activation";
        /// <summary>
        /// Public as well as registered, so callers may read it directly. Being a const, its value
        /// is compiled into any assembly that references it, so editing it requires rebuilding
        /// those assemblies.
        /// </summary>
        public const string DistinguishLevel2SourceUrl = "https://authapp.quotevendor.example/ext/crm/cloud-software/productInfo/push/v1/judge_level2_platform";
        /// <summary>
        /// Ends with a bare '?' and has no slots, like Pclevel2Url; the caller appends the query
        /// text.
        /// </summary>
        const string UrlCMERealtime = "https://fupage.quotevendor.example/small-payment/cme-pc-introduce.html?";
        const string UrlCMERealtimeIsTrialed = "https://ftapi.quotevendor.example/futgwapi/api/account/vas/v2/cme/trial/is_trialed";
        /// <summary>
        /// 行业链-网页版
        /// </summary>
        const string UrlCMRIndustryChain = "https://fupage.quotevendor.example/industry-chain/outside.html?marketid={0}&code={1}&pc=qht&theme={2}";
        /// <summary>
        /// 智能交易
        /// </summary>
        const string UrlSmartTrade = "https://fupage.quotevendor.example/operate-activity/pc-algorithm-splitting.html?url={0}";
        /// <summary>
        /// 仓位转移祝手
        /// </summary>
        const string UrlRepositon = "https://fupage.quotevendor.example/operate-activity/pc-warehouse-transfer.html?url={0}";
        /// <summary>
        /// 智能交易介绍
        /// </summary>
        const string UrlSmartTradeInsterction = "https://fupage.quotevendor.example/operate-activity/pc-algorithm-splitting-rule.html?theme={0}";
        /// <summary>
        /// 仓位转移介绍
        /// </summary>
        const string UrlRepositonInsterction = "https://t.quotevendor.example/pid_408004560.shtml?theme={0}";
        /// <summary>
        /// Two slots, url then theme; a full address passed as {0} must be percent-encoded, or its
        /// own '?' and '&amp;' merge into this page's query and the theme parameter is misread.
        /// </summary>
        const string Level2All = "https://fupage.quotevendor.example/operate-activity/pc-value-added.html?url={0}&theme={1}";
        /// <summary>
        /// 简讯
        /// </summary>
        const string UrlOptionContractBrief = "https://fupage.quotevendor.example/projects/m/contract-brief/index.html?code={0}&pc=qht&theme={1}";
        /// <summary>
        /// 金融日历-系统版
        /// </summary>
        const string UrlFinancialCalendar = "https://fupage.quotevendor.example/financialcalendar/pc.html?theme={0}";
        /// <summary>
        /// 美联储-网页版
        /// </summary>
        const string UrlFedWatch = "https://fupage.quotevendor.example/futures-frontend-kamis-renderer/index.0.3.6.html?token=K9CMjE5ODkB5";
        /// <summary>
        /// Shares host and path with UrlFedWatch and differs only in the fixed token value; neither
        /// template has slots.
        /// </summary>
        const string UrlCenterBankExpress = "https://fupage.quotevendor.example/futures-frontend-kamis-renderer/index.0.3.6.html?token=K4AMjA2NjkB5";
        const string UrlCMEKindType = "https://ftapi.quotevendor.example/futgwapi/api/market/variety/v1/outer_disc";
        /// <summary>
        /// Two slots, market then code.
        /// </summary>
        const string UrlCMENews = "https://ftapi.quotevendor.example/futgwapi/api/news/v2/news/jalsavan_news?market={0}&code={1}";
        /// <summary>
        /// Ends in an empty userid= parameter with no slot, so the user id is appended by
        /// concatenation. It is registered under the key CookieUrl, not under its own name.
        /// </summary>
        const string ForceGetCookieUrl = "https://upass.quotevendor.example/docookie2.php?userid=";
        /// <summary>
        /// Two slots, code then market_id.
        /// </summary>
        const string AiEventCountUrl = "https://ftapi.quotevendor.example/futgwapi/api/news/time_news/v1/ai_summary_count?code={0}&market_id={1}";
        /// <summary>
        /// Four slots: code, marketId, theme, varietyName. The market parameter is spelt marketId
        /// here but market_id in AiEventCountUrl. A name with spaces or '&amp;' should be
        /// percent-encoded before formatting.
        /// </summary>
        const string AiEventUrl = "https://fupage.quotevendor.example/ai-web/variety-news-pc.html?code={0}&marketId={1}&theme={2}&pc=qht&varietyName={3}";
        const string CDNFileInfoUrl = "https://ftapi.quotevendor.example/futgwapi/api/data/access_layer/v2/automenu/fu_pc_package";
        /// <summary>
        /// The whole query is fixed and there are no slots, so the address is used exactly as
        /// written.
        /// </summary>
        const string EarningRatioUrl = "https://dq.quotevendor.example/telsatix/f10_indicator/assets_data/v1/summary_cache?ids=gcny1_earning_ratio&strategy=newest&category=indicator";
        const string IndicatorGatherUrl = "https://ftapi.quotevendor.example/futgwapi/indicator/indicator_gather/v1/available";
        /// <summary>
        /// One slot for num, the quantity requested in a batch; the single-request variant on the
        /// next line has no slots.
        /// </summary>
        const string RequestBatchIndicatortUUIDUrl = "https://apigate.quotevendor.example/mobileweb/indicator/metadata/uuid/v1/apply_uuid/batch?num={0}";
        const string RequestSingleIndicatorUUIDUrl = "https://apigate.quotevendor.example/mobileweb/indicator/metadata/uuid/v1/apply_uuid/single";
        const string SaveSelfIndicatorUrl = "https://apigate.quotevendor.example/mobileweb/indicator/metadata/ugc_indicator/v1/save";
        const string IndicatorVersionCheckUrl = "https://ftapi.quotevendor.example/futgwapi/indicator/indicator_gather/v1/verify/metas";
        const string DeleteSelfIndicatorUrl = "https://apigate.quotevendor.example/mobileweb/indicator/metadata/ugc_indicator/v1/delete";
        /// <summary>
        /// Three slots in the order id, type, version.
        /// </summary>
        const string QueryIndicatorByIdUrl = "https://ftapi.quotevendor.example/futgwapi/indicator/indicator_gather/v1/query/id?id={0}&type={1}&version={2}";
        const string QueryIndicatorByIdListUrl = "https://ftapi.quotevendor.example/futgwapi/indicator/indicator_gather/v1/query/batch";
        /// <summary>
        /// The slot is a path segment between storage/ and /save, so a value containing '/' changes
        /// the path. Save uses a v2 path; the four storage templates after it use v1 and take their
        /// slot the same way.
        /// </summary>
        const string IndicatorParameterSaveUrl = "https://ugc.quotevendor.example/optdata/common_config/open/api/v2/storage/{0}/save";
        const string IndicatorParameterBatchDeleteUrl = "https://ugc.quotevendor.example/optdata/common_config/open/api/v1/storage/{0}/delete_batch";
        const string IndicatorParameterBatchQueryUrl = "https://ugc.quotevendor.example/optdata/common_config/open/api/v1/storage/{0}/find_batch";
        const string IndicatorParameterMetaListUrl = "https://ugc.quotevendor.example/optdata/common_config/open/api/v1/storage/{0}/list_meta";
        const string IndicatorParameterMetaApplyUrl = "https://ugc.quotevendor.example/optdata/common_config/open/api/v1/storage/{0}/apply_meta_id";
        const string IndicatorForceRenameUrl = "https://mams.quotevendor.example/new/server/html/65094.html";

        #region 画线

        /// <summary>
        /// Two slots, market then hq_code; source is fixed at 1.
        /// </summary>
        public const string GetDrawLineMetaDataUrl = "https://drawline.quotevendor.example/metadata/lines/v1/metadata_horizontal?market={0}&hq_code={1}&source=1";
        /// <summary>
        /// One slot, count.
        /// </summary>
        public const string GetDrawLineCloudIDUrl = "https://drawline.quotevendor.example/metadata/lines/v1/id?count={0}";
        public const string UploadDrawLineToCloudUrl = "https://drawline.quotevendor.example/metadata/lines/v1/add_line";
        public const string UploadModifiedLineToCloudUrl = "https://drawline.quotevendor.example/metadata/lines/v1/update_line";
        public const string DownloadDrawlineUrl = "https://drawline.quotevendor.example/storage/lines/v2/download";
        public const string DeleteDrawlineUrl = "https://drawline.quotevendor.example/metadata/lines/v1/delete_line";
        public const string ReportSyncTimeUrl = "https://drawline.quotevendor.example/metadata/report/v1/client_sync";
        /// <summary>
        /// Three slots in the order market, hq_code, period.
        /// </summary>
        public const string GetSubscribedDrawLineUrl = "https://drawline.quotevendor.example/plan/share/v1/subscribe_list?market={0}&hq_code={1}&period={2}";
        public const string GetRecommendPlanUrl = "https://drawline.quotevendor.example/operation/share/v1/expert_recommend_post?market={0}&hq_code={1}";
        public const string GetSharePostInfoUrl = "https://drawline.quotevendor.example/operation/share/v1/share_post_info?share_id={0}";
        /// <summary>
        /// One slot for share_id; the share-post template just above takes the same single value.
        /// </summary>
        public const string DownloadSharedPlanDrawlineUrl = "https://drawline.quotevendor.example/storage/share_line/v1/download?share_id={0}";
        /// <summary>
        /// Two slots, share_id then share_user_id; the unsubscribe template on the next line takes
        /// only share_id.
        /// </summary>
        public const string SubscribePlanUrl = "https://drawline.quotevendor.example/plan/share/v1/subscribe?share_id={0}&share_user_id={1}";
        public const string CancelSubscribePlanUrl = "https://drawline.quotevendor.example/plan/share/v1/unsubscribe?share_id={0}";
        public const string GetSubscribePlanCountUrl = "https://drawline.quotevendor.example/plan/share/v1/subscribe_count";
        public const string GetDrawLineCountUrl = "https://drawline.quotevendor.example/metadata/lines/v1/line_count";

        #endregion 画线

        public const string SensitiveWordCheck = "https://ftapi.quotevendor.example/gw/openapi/post/v3/pre_check";
        /// <summary>
        /// One slot, themeColour, at the end of the query; source, llm, showHeader and themeName
        /// are fixed.
        /// </summary>
        public const string TalvinorRobot = "https://eq.quotevendor.example/ai/webapp/?source=FuturesPro&llm=1&showHeader=1&themeName=science&themeColour={0}";
        public const string InactiveContractInfo = "https://ftapi.quotevendor.example/futgwapi/api/market/contract/v2/inactive";
        public const string ContractExpirationDate = "https://ftapi.quotevendor.example/futgwapi/api/market/v1/contract/cn/tradeContract";
        public const string OpenDrawLineShareEditorUrl = "https://drawline.quotevendor.example/drawline-community/fu-editor-pc.html";
        /// <summary>
        /// One slot, pid; source is fixed at 2.
        /// </summary>
        public const string OpenPostDetailUrl = "https://fupage.quotevendor.example/community/pc/detail.html?pid={0}&source=2";
        /// <summary>
        /// Private, so outside code can reach it only through its ReplaceUrls entry. An explicit
        /// port follows the host, and {0} fills p_name while p_yybid and datatype are fixed.
        /// </summary>
        private const string GetMoNiAccountUrl = "http://trade.quotevendor.example:8088/verify/mnqh.php?reqtype=islaunched&p_name={0}&p_yybid=1&datatype=json";
        const string UrlCompanyInfo = "https://ftapi.quotevendor.example/futgwapi/api/trade/v1/futures/company/list";
        const string UrlCommodityIndexSecurities = "https://ftapi.quotevendor.example/futgwapi/api/om/v1/jalsavanGrid/getCommodityIndexList";
        const string UrlCommodityIndexVariety = "https://ftapi.quotevendor.example/futgwapi/api/market/variety/v1/commodity_index_variety";
        /// <summary>
        /// One slot, theme; it also fixes needRetryDate=1, which the simulated-account template on
        /// the next line does not carry.
        /// </summary>
        const string AccountAnalyzeRealUrl = "https://fupage.quotevendor.example/pc-account-analysis/real/home.html?theme={0}&needRetryDate=1";
        const string AccountAnalyzeMoniUrl = "https://fupage.quotevendor.example/pc-account-analysis/moni/home.html?theme={0}";
        const string SimulateMatchAccountUrl = "https://ftapi.quotevendor.example/futgwapi/api/simulation/official_match/v1/user_match";

        //交易说明
        const string KeyBoardInsterction = "https://t.quotevendor.example/pid_245918270.shtml";
        const string GridStrategyInsterction = "https://fupage.quotevendor.example/activity/33305/index.html";
        const string MultiAccountInsterction = "https://mams.quotevendor.example/new/server/html/34530.html";
        const string MouseOrderInsterction = "https://t.quotevendor.example/pid_429045619.shtml";

        /// <summary>
        /// One slot, qsid; wtid and platform are fixed in the template.
        /// </summary>
        const string UrlCompanyNotice = "https://ftapi.quotevendor.example/ljapi/futures/notice/recent/?qsid={0}&wtid=6675&platform=pc";
        /// <summary>
        /// 上传资金流水
        /// </summary>
        const string AccountAnalyzeUploadCapital = "https://capital.quotegroup.example/futures/snaupload";
        /// <summary>
        /// 账户分析-授权结果
        /// </summary>
        const string AccountAnalyzeAuth = "https://ftapi.quotevendor.example/futgwapi/api/account/pc/account_analysis/v1/account_permission";
        /// <summary>
        /// 计算结果状态
        /// </summary>
        const string AccountAnalyzeCalculateStatus = "https://ftapi.quotevendor.example/futgwapi/api/account/pc/account_analysis/v1/calculate_status";
        /// <summary>
        /// 账户分析首个上传资金的时间
        /// </summary>
        const string AccountAnalyzeFirstUploadDate = "https://ftapi.quotevendor.example/futgwapi/api/account/pc/account_analysis/v1/first_upload_date";
        const string AccountAnalyzeSign = "https://ftapi.quotevendor.example/futgwapi/api/account/pc/account_analysis/v1/sign_permission";
        const string AccountAnalyzeUnSign = "https://ftapi.quotevendor.example/futgwapi/api/account/pc/account_analysis/v1/cancel_permission";
        public const string AccountAnalyzeGraySwitch = "https://ftapi.quotevendor.example/futgwapi/api/account/config/v1/gray_scale";
        /// <summary>
        /// lua 版本
        /// </summary>
        public const string AccountAnalyzeLuaVersion = "https://ftapi.quotevendor.example/futgwapi/api/account/config/v1/lua_version";
        /// <summary>
        /// One slot, mark; key is fixed in the template, so only mark varies.
        /// </summary>
        public const string AccountAnalyzeLuaDownload = "https://ftapi.quotevendor.example/futgwapi/api/account/v1/account/script/download?key=futures_account_strategy_lua&mark={0}";
        /// <summary>
        /// 活动、专属权益查询接口
        /// </summary>
        const string UserPermissionsReply = "https://ftapi.quotevendor.example/futgwapi/api/account/custom_authority/v1/user_authorities";
        /// <summary>
        /// 专属活动权限查询
        /// </summary>
        const string ActivitiesPermissions = "https://ftapi.quotevendor.example/futgwapi/api/activity/equity_activity/v1/enter_state";
        /// <summary>
        /// 活动进度上传
        /// </summary>
        const string UploadActivitiesProgress = "https://ftapi.quotevendor.example/futgwapi/api/account/user/account/v1/upload_account_login_and_trade";
        /// <summary>
        /// 拉取智能交易用户活动进度
        /// </summary>
        const string GetSmartTradeActivitiesProgress = "https://ftapi.quotevendor.example/futgwapi/api/activity/smart_trade/v1/task_state";
        /// <summary>
        /// 拉取仓位转移用户活动进度
        /// </summary>
        const string GetRepositonActivitiesProgress = "https://ftapi.quotevendor.example/futgwapi/api/activity/transfer_assistant/v1/task_state";
        /// <summary>
        /// 用户数据
        /// </summary>
        const string UserInfo = "https://fupage.quotevendor.example/futgwapi/api/news/v1/community/homepage/userInfo?userId={0}";
        /// <summary>
        /// 阅读数据
        /// </summary>
        const string ReadInfo = "https://bbsclick.quotevendor.example/getlist?key=quamevik_u_t_{0}%2Cfut_u_l_{1}&field=clicks&app=gcx";
        /// <summary>
        /// 商品品种信息
        /// </summary>
        const string CommodityInfoListUrl = "https://ftapi.quotevendor.example/futgwapi/api/market/v1/spotPrice/getSpotCategory";

        /// <summary>
        /// Four slots in the order variety, spotIndexId, num, type. Formatting with ("cu", 7, 30,
        /// 1) gives variety=cu&amp;spotIndexId=7&amp;num=30&amp;type=1. It is registered under the
        /// key CommodityPriceListUrl.
        /// </summary>
        const string CommdityPriceListUrl =
            "https://ftapi.quotevendor.example/futgwapi/api/market/v1/spotPrice/getSpotPriceByConditions?variety={0}&spotIndexId={1}&num={2}&type={3}";

        /// <summary>
        /// 主力合约列表-概览
        /// </summary>
        public const string MaincontractUrl = "https://ftapi.quotevendor.example/futgwapi/api/market/v1/contract/getMainContractList?api_version=v2";

        /// <summary>
        /// 主力合约列表-详情
        /// </summary>
        public const string MaincontractDetatilUrl = "https://ftapi.quotevendor.example/futgwapi/api/market/v1/contract/getMainContractDetailList";

        /// <summary>
        /// 行业
        /// </summary>
        public const string IndustryUrl = "https://ftapi.quotevendor.example/futgwapi/api/data/quote_tab/v1/config?type=domestic";
        /// <summary>
        /// 运营接口
        /// </summary>
        const string OperationUrl = "https://ftapi.quotevendor.example/futgwapi/api/data/access_layer/v2/automenu/pc_operationurl";
        const string OptionKindInfoUrl = "https://ftapi.quotevendor.example/futgwapi/api/trade/pc_config/v1/pc_option_config";
        public const string UrlFuturesCompanyDetail = "https://ftapi.quotevendor.example/futgwapi/api/trade/pc_config/v1/pc_all_company";
        public const string UrlGetConditionSDKSupport = "https://ftapi.quotevendor.example/futgwapi/api/trade/pc_config/v1/pc_sdk_condition_config";
        /// <summary>
        /// One slot, file_key; the file-info template on the next line takes the same key.
        /// </summary>
        public const string UrlFileInfoDownloadV2 = "https://ftapi.quotevendor.example/futgwapi/api/trade/pc_config/v1/pc_file/download?file_key={0}";
        public const string UrlGetFileInfo = "https://ftapi.quotevendor.example/futgwapi/api/trade/pc_config/v1/pc_file/info?file_key={0}";
        public const string UrlVersion = "https://ftapi.quotevendor.example/futgwapi/api/trade/pc_config/v1/pc_all_company_version";
        /// <summary>
        /// The slot is the last path segment, so the value forms part of the path rather than a
        /// query parameter; the put template below works the same way.
        /// </summary>
        const string UgcKVQueryUrl = "https://ugc.quotevendor.example/optdata/common_config/open/api/collection/v1/query/{0}";
        const string UgcKVModifyUrl = "https://ugc.quotevendor.example/optdata/common_config/open/api/collection/v1/put/{0}";
        public const string AllCodeInofUrl = "https://ftapi.quotevendor.example/futgwapi/api/market/code_db/v1/all_data_info";
        /// <summary>
        /// Two slots, updateTime then apiVersion; a time written with spaces or ':' should be
        /// percent-encoded before it goes into the query.
        /// </summary>
        public const string UpdateCodeInofUrl = "https://ftapi.quotevendor.example/futgwapi/api/market/code_db/v1/increment?updateTime={0}&apiVersion={1}";
        public const string CodeInofUrl = "https://ftapi.quotevendor.example/futgwapi/api/market/code_db/v1/get_spare_data";
        public const string StockOptionOpen = "https://mams.quotevendor.example/new/server/html/95919.html";

        const string IndicatorSquareUrl = "https://indicator.quotevendor.example/jalsavan-indicator-square-front/fu-pc-page.html?theme={0}";
        /// <summary>
        /// Three slots in the order id, type, theme.
        /// </summary>
        const string IndicatorPublishToSquareUrl = "https://indicator.quotevendor.example/jalsavan-indicator-square-front/fu-pc-publish.html?id={0}&type={1}&theme={2}";
        /// <summary>
        /// One slot, id, which is the last query value.
        /// </summary>
        const string IndicatorSquareUninstallUrl = "https://indicator.quotevendor.example/indicator/square/api/indicator_install/v1/uninstall?id={0}";
        // 期货预警 相关URL
        const string FuturesWarnManagementUrl = "https://indicator.quotevendor.example/indicator/alert/front/fu-pc-alert.html?code={0}&name={1}&market={2}&themeMode={3}&openAddWarn={4}&deviceId={5}&showOrder=1";
        const string AddWarnUrl = "https://indicator.quotevendor.example/indicator/alert/api/iwc_alert_config/v1/add";
        const string BatchAddWarnUrl = "https://indicator.quotevendor.example/indicator/alert/api/iwc_alert_config/v1/batch_add";
        const string DeleteWarnUrl = "https://indicator.quotevendor.example/indicator/alert/api/iwc_alert_config/v1/delete";
        const string UpdateWarnUrl = "https://indicator.quotevendor.example/indicator/alert/api/iwc_alert_config/v1/update";
        const string PushInfoUrl = "https://vaserviece.quotevendor.example/iwcalarm/nlp/v1/get_push_info";
        /// <summary>
        /// Channel is fixed and there are no slots; the single-alert template on the next line adds
        /// an id slot after the same channel.
        /// </summary>
        const string GetWarnListUrl = "https://indicator.quotevendor.example/indicator/alert/api/iwc_alert_config/v1/alert_list?channel=JALSAVAN_MOBILE";
        const string GetWarnUrl = "https://indicator.quotevendor.example/indicator/alert/api/iwc_alert_config/v1/alert_info?channel=JALSAVAN_MOBILE&id={0}";
        /// <summary>
        /// One slot, security_code.
        /// </summary>
        const string GetIndicatorWarnUrl = "https://indicator.quotevendor.example/indicator/alert/api/alert_config/v1/list?security_code={0}";

        const string GetMainContractSpotPriceUrl = "https://ftapi.quotevendor.example/futgwapi/api/market/v1/basisData/getMainLinkList";

        /// <summary>
        /// 策略回测指标广场地址
        /// </summary>
        const string StrategyBacktestingIndexUrl = "https://fupage.quotevendor.example/back-calculate/pc-index.html?code={0}&market={1}&marketCode={2}&name={3}&themeMode={4}";

        /// <summary>
        /// 策略回测详情页面
        /// </summary>
        const string StrategyBacktestingDetailUrl = "https://fupage.quotevendor.example/back-calculate/pc-detail.html?&code={0}&name={1}&market={2}&themeMode={3}&id={4}&showDialog=true&indicatorVersion={5}&indicatorType={6}&from={7}";

        /// <summary>
        /// 策略回测详情页面(来自回测指标广场)
        /// </summary>
        const string StrategyBacktestingSquareDetailUrl = "https://fupage.quotevendor.example/back-calculate/pc-detail.html?&code={0}&name={1}&market={2}&themeMode={3}&id={4}&showDialog=true&indicatorVersion={5}&indicatorType={6}&from={7}&backId={8}";

        /// <summary>
        /// Public, with no slots; it ends with '/', so anything a caller adds goes after that
        /// slash.
        /// </summary>
        public const string TradeDateUrl = "https://ftapi.quotevendor.example/ljapi/futures/calendar/tradedate/";

        /// <summary>
        /// Holds only a host and port, with no scheme or path, unlike most other entries; code that
        /// uses it has to supply any scheme itself.
        /// </summary>
        const string QuoteReplayUrl = "futuresreplay.quotevendor.example:5050";
        const string QuoteReplayDescriptionUrl = "https://fupage.quotevendor.example/light-book/index.html#/view/j2wbPiC1nfEAjelW";
        /// <summary>
        /// Host and port only, like QuoteReplayUrl.
        /// </summary>
        const string OpsIndicatorUrl = "optionindicatorscalculator.quotevendor.example:9000";

        /// <summary>
        /// 指数反查关联的期货或期权 
        /// </summary>
        const string OutDiscRelatedSecurityUrl = "https://ftapi.quotevendor.example/futgwapi/api/market/outer_disc/v1/related_config_list?market={0}&variety={1}&platform=FUTURES";

        /// <summary>
        /// Two slots, market then code.
        /// </summary>
        const string FuturesChainsWebUrl = "https://fupage.quotevendor.example/projects/m/glpz/view/pc-index.html?market={0}&code={1}";

        const string AdsMonitorUrl = "https://marketing.adsvendor.example/ads/monitor/api/v1/client/new/user/info";


        // 新建编辑指标单指标详情入口
        const string IndicatorDetailUrl = "https://fupage.quotevendor.example/jalsavan-indicator-square-front/fu-pc-detail.html?id={0}&theme={1}&type={2}";

        // 查询内置指标下线指标列表
        const string IndicatorFunctionUrl = "https://ftapi.quotevendor.example/futgwapi/api/config/indicator/v1/unified_resources";

        /// <summary>
        /// One slot, id.
        /// </summary>
        const string IndicatorSquareModelUrl = "https://indicator.quotevendor.example/indicator/square/api/indicator_query/v1/query_by_id?id={0}";

        const string DomainWhiteListUrl = "https://ftapi.quotevendor.example/futgwapi/api/data/access_layer/v2/automenu/fu_domain_whitelist";
        /// <summary>
        /// Its initializer runs before the static constructor body, so the Add calls below fill
        /// this instance. The indexer throws KeyNotFoundException for a key never added, while
        /// TryGetValue reports false instead. Values are raw templates that the caller still has to
        /// format. Since the setter is public, assigning a new dictionary replaces every entry for
        /// all readers.
        /// </summary>
        public static Dictionary<UrlType, string> ReplaceUrls { get; set; } = new Dictionary<UrlType, string>();

        /// <summary>
        /// Runs once, before the first access to any static member or the first instance.
        /// Dictionary.Add throws ArgumentException on a repeated key, and an exception here
        /// surfaces as TypeInitializationException, after which the type cannot be used. Each key
        /// must therefore be added only once.
        /// </summary>
        static WeldalioHttpReplaceUrl()
        {
            // Insertion order does not affect lookups by key, and Dictionary does not promise any
            // enumeration order, so Add calls can be grouped freely.
            ReplaceUrls.Add(UrlType.KeyBoardInsterction, KeyBoardInsterction); // 快捷键功能介绍
            ReplaceUrls.Add(UrlType.GridStrategyInsterction, GridStrategyInsterction); // 网格策略介绍
            ReplaceUrls.Add(UrlType.MultiAccountInsterction, MultiAccountInsterction); // 多账户下单介绍
            ReplaceUrls.Add(UrlType.MouseOrderInsterction, MouseOrderInsterction); // 鼠标下单介绍
            ReplaceUrls.Add(UrlType.PositionAnalysisUrl, PositionAnalysisUrl);
            ReplaceUrls.Add(UrlType.UrlLiveView, UrlLiveView);
            ReplaceUrls.Add(UrlType.BaseBasisUrl, BaseBasisUrl);
            ReplaceUrls.Add(UrlType.FeedBackUrl, FeedBackUrl);
            ReplaceUrls.Add(UrlType.FeedBackDetailUrl, FeedBackDetailUrl);
            ReplaceUrls.Add(UrlType.CommunityUrl, CommunityUrl);
            ReplaceUrls.Add(UrlType.DrawLineCommunityUrl, DrawlineCommunityUrl);
            ReplaceUrls.Add(UrlType.UserPersonalPageUrl, UserPersonalPageUrl);
            ReplaceUrls.Add(UrlType.CircleUrl, CircleUrl);
            ReplaceUrls.Add(UrlType.NewRegisterUrl, NewRegisterUrl);
            ReplaceUrls.Add(UrlType.GuestRegisterUrl, GuestRegisterUrl);
            ReplaceUrls.Add(UrlType.YikeUrl, YikeUrl);
            ReplaceUrls.Add(UrlType.RegisterBaseUrl, RegisterBaseUrl);
            ReplaceUrls.Add(UrlType.PidUrl, PidUrl);
            ReplaceUrls.Add(UrlType.Pid2Url, Pid2Url);
            ReplaceUrls.Add(UrlType.RegisterAndBind, RegisterAndBind);
            ReplaceUrls.Add(UrlType.ShowImportWindowsWidgetUrl, ShowImportWindowsWidgetUrl);
            ReplaceUrls.Add(UrlType.Main2Url, Main2Url);
            ReplaceUrls.Add(UrlType.Main1Url, Main1Url);
            ReplaceUrls.Add(UrlType.UrlUpdateHistory, UrlUpdateHistory);
            ReplaceUrls.Add(UrlType.UrlAccountOpen, UrlAccountOpen);
            ReplaceUrls.Add(UrlType.OperationUrl, OperationUrl);
            ReplaceUrls.Add(UrlType.OptionKindInfoUrl, OptionKindInfoUrl);
            ReplaceUrls.Add(UrlType.SimulateMatchAccountUrl, SimulateMatchAccountUrl);
            ReplaceUrls.Add(UrlType.BasisDataQueryUrl, BasisDataQueryUrl);
            ReplaceUrls.Add(UrlType.UrlAdOperation, UrlAdOperation);
            ReplaceUrls.Add(UrlType.ZTBXUrl, ZTBXUrl);
            ReplaceUrls.Add(UrlType.RequestNewsLastestUrl, RequestNewsLastestUrl);
            ReplaceUrls.Add(UrlType.RequestNewsMoreUrl, RequestNewsMoreUrl);
            ReplaceUrls.Add(UrlType.UrlDelayedVariety, UrlDelayedVariety);
            ReplaceUrls.Add(UrlType.PCNewsUrl, PCNewsUrl);
            ReplaceUrls.Add(UrlType.FuturesNewsUrl, FuturesNewsUrl);
            ReplaceUrls.Add(UrlType.ForeignFuturesNewsUrl, ForeignFuturesNewsUrl);
            ReplaceUrls.Add(UrlType.FuturesOptionNewsUrl, FuturesOptionNewsUrl);
            ReplaceUrls.Add(UrlType.FuturesOptionAnalysisUrl, FuturesOptionAnalysisUrl);
            ReplaceUrls.Add(UrlType.OptionProfitAnalysisUrl, OptionProfitAnalysisUrl);
            ReplaceUrls.Add(UrlType.FInfoIndexUrl, FInfoIndexUrl);
            ReplaceUrls.Add(UrlType.HourScrollUrl, HourScrollUrl);
            ReplaceUrls.Add(UrlType.FinancialHeadlinesUrl, FinancialHeadlinesUrl);
            ReplaceUrls.Add(UrlType.MacroeconomicUrl, MacroeconomicUrl);
            ReplaceUrls.Add(UrlType.Pclevel2Url, Pclevel2Url);
            ReplaceUrls.Add(UrlType.RequestLevel2NeedActivatedUrl, RequestLevel2NeedActivatedUrl);
            ReplaceUrls.Add(UrlType.ActivateLevel2Url, ActivateLevel2Url);
            ReplaceUrls.Add(UrlType.DistinguishLevel2SourceUrl, DistinguishLevel2SourceUrl);
            ReplaceUrls.Add(UrlType.UrlCommunityUploadImg, UrlCommunityUploadImg);
            ReplaceUrls.Add(UrlType.UrlCommunityWithImg, UrlCommunityWithImg);
            ReplaceUrls.Add(UrlType.AccountAnalyzeRealUrl, AccountAnalyzeRealUrl);
            ReplaceUrls.Add(UrlType.AccountAnalyzeMoniUrl, AccountAnalyzeMoniUrl);
            ReplaceUrls.Add(UrlType.UrlCommodityIndexSecurities, UrlCommodityIndexSecurities);
            ReplaceUrls.Add(UrlType.UrlCommodityIndexVariety, UrlCommodityIndexVariety);
            ReplaceUrls.Add(UrlType.UrlSwapMonth, UrlSwapMonth);
            ReplaceUrls.Add(UrlType.PositionBasisFieldUrl, PositionBasisFieldUrl);
            ReplaceUrls.Add(UrlType.ForeignFuturesUrl, ForeignFuturesUrl);
            ReplaceUrls.Add(UrlType.UrlIndustryChain, UrlIndustryChain);
            ReplaceUrls.Add(UrlType.UrlCompanyInfo, UrlCompanyInfo);
            ReplaceUrls.Add(UrlType.UrlCompanyNotice, UrlCompanyNotice);
            // This key is the only way outside code reaches the private GetMoNiAccountUrl; the
            // other non-public constants are likewise reachable only through their entries.
            ReplaceUrls.Add(UrlType.GetMoNiAccountUrl, GetMoNiAccountUrl);
            ReplaceUrls.Add(UrlType.VarietyInfoUrl, VarietyInfoUrl);
            ReplaceUrls.Add(UrlType.UrlCommodityIndexIntroduction, UrlCommodityIndexIntroduction);
            ReplaceUrls.Add(UrlType.AccountAnalyzeUploadCapital, AccountAnalyzeUploadCapital);
            ReplaceUrls.Add(UrlType.AccountAnalyzeAuth, AccountAnalyzeAuth);
            ReplaceUrls.Add(UrlType.AccountAnalyzeCalculateStatus, AccountAnalyzeCalculateStatus);
            ReplaceUrls.Add(UrlType.AccountAnalyzeFirstUploadDate, AccountAnalyzeFirstUploadDate);
            ReplaceUrls.Add(UrlType.ValueaddedserviceeUrl, ValueaddedserviceeUrl);
            ReplaceUrls.Add(UrlType.OrderStatusUrl, OrderStatusUrl);
            ReplaceUrls.Add(UrlType.FutureExpressNewsUrl, FutureExpressNewsUrl);
            ReplaceUrls.Add(UrlType.AccountAnalyzeSign, AccountAnalyzeSign);
            ReplaceUrls.Add(UrlType.AccountAnalyzeUnSign, AccountAnalyzeUnSign);
            ReplaceUrls.Add(UrlType.AccountAnalyzeGraySwitch, AccountAnalyzeGraySwitch);
            ReplaceUrls.Add(UrlType.AccountAnalyzeLuaVersion, AccountAnalyzeLuaVersion);
            ReplaceUrls.Add(UrlType.AccountAnalyzeLuaDownload, AccountAnalyzeLuaDownload);
            ReplaceUrls.Add(UrlType.UrlEtfHlodStock, UrlEtfHlodStock);
            ReplaceUrls.Add(UrlType.UrlEtfTopTenHlodStock, UrlEtfTopTenHlodStock);
            ReplaceUrls.Add(UrlType.KlineMode, KlineMode);
            ReplaceUrls.Add(UrlType.LoginRisk, LoginRisk);
            // From here some keys differ from the constant names: UrlKindCapitalFlow is stored
            // under KindCapitalFlowUrl, and UrlMainRiseFallOverView under MainRiseFallOverViewUrl.
            // Callers must look values up by key name.
            ReplaceUrls.Add(UrlType.KindCapitalFlowUrl, UrlKindCapitalFlow);
            ReplaceUrls.Add(UrlType.AllKindBullAndBearIndexUrl, UrlAllKindBullAndBearIndex);
            ReplaceUrls.Add(UrlType.MainRiseFallOverViewUrl, UrlMainRiseFallOverView);
            ReplaceUrls.Add(UrlType.CommodityCapitalUrl, UrlCommodityCapital);
            ReplaceUrls.Add(UrlType.MaincontractUrl, MaincontractUrl);
            ReplaceUrls.Add(UrlType.MaincontractDetatilUrl, MaincontractDetatilUrl);
            ReplaceUrls.Add(UrlType.UrlFuturesCompanyDetail, UrlFuturesCompanyDetail);
            ReplaceUrls.Add(UrlType.UrlGetConditionSDKSupport, UrlGetConditionSDKSupport);
            ReplaceUrls.Add(UrlType.UrlFileInfoDownloadV2, UrlFileInfoDownloadV2);
            ReplaceUrls.Add(UrlType.UrlGetFileInfo, UrlGetFileInfo);
            ReplaceUrls.Add(UrlType.UrlVersion, UrlVersion);
            ReplaceUrls.Add(UrlType.IndustryUrl, IndustryUrl);
            ReplaceUrls.Add(UrlType.CMERealtimeUrl, UrlCMERealtime);
            ReplaceUrls.Add(UrlType.CMERealtimeIsTrialed, UrlCMERealtimeIsTrialed);
            ReplaceUrls.Add(UrlType.CMRIndustryChainUrl, UrlCMRIndustryChain);
            ReplaceUrls.Add(UrlType.OptionContractBriefUrl, UrlOptionContractBrief);
            ReplaceUrls.Add(UrlType.GetDrawLineMetaDataUrl, GetDrawLineMetaDataUrl);
            ReplaceUrls.Add(UrlType.GetDrawLineCloudIDUrl, GetDrawLineCloudIDUrl);
            ReplaceUrls.Add(UrlType.UploadDrawLineToCloudUrl, UploadDrawLineToCloudUrl);
            ReplaceUrls.Add(UrlType.UploadModifiedLineToCloudUrl, UploadModifiedLineToCloudUrl);
            ReplaceUrls.Add(UrlType.DownloadDrawlineUrl, DownloadDrawlineUrl);
            ReplaceUrls.Add(UrlType.DeleteDrawlineUrl, DeleteDrawlineUrl);
            ReplaceUrls.Add(UrlType.ReportSyncTimeUrl, ReportSyncTimeUrl);
            ReplaceUrls.Add(UrlType.GetSubscribedDrawLineUrl, GetSubscribedDrawLineUrl);
            ReplaceUrls.Add(UrlType.GetRecommendPlanUrl, GetRecommendPlanUrl);
            ReplaceUrls.Add(UrlType.GetSharePostInfoUrl, GetSharePostInfoUrl);
            ReplaceUrls.Add(UrlType.DownloadSharedPlanDrawlineUrl, DownloadSharedPlanDrawlineUrl);
            ReplaceUrls.Add(UrlType.SubscribePlanUrl, SubscribePlanUrl);
            ReplaceUrls.Add(UrlType.CancelSubscribePlanUrl, CancelSubscribePlanUrl);
            ReplaceUrls.Add(UrlType.GetSubscribePlanCountUrl, GetSubscribePlanCountUrl);
            ReplaceUrls.Add(UrlType.GetDrawLineCountUrl, GetDrawLineCountUrl);
            ReplaceUrls.Add(UrlType.OpenDrawLineShareEditorUrl, OpenDrawLineShareEditorUrl);
            ReplaceUrls.Add(UrlType.OpenPostDetailUrl, OpenPostDetailUrl);
            ReplaceUrls.Add(UrlType.UserPermissionsReply, UserPermissionsReply);
            ReplaceUrls.Add(UrlType.ActivitiesPermissions, ActivitiesPermissions);
            ReplaceUrls.Add(UrlType.GetSmartTradeActivitiesProgress, GetSmartTradeActivitiesProgress);
            ReplaceUrls.Add(UrlType.GetRepositonActivitiesProgress, GetRepositonActivitiesProgress);
            ReplaceUrls.Add(UrlType.UploadActivitiesProgress, UploadActivitiesProgress);
            ReplaceUrls.Add(UrlType.UserInfo, UserInfo);
            ReplaceUrls.Add(UrlType.ReadInfo, ReadInfo);
            ReplaceUrls.Add(UrlType.UrlSmartTrade, UrlSmartTrade);
            ReplaceUrls.Add(UrlType.UrlRepositon, UrlRepositon);
            ReplaceUrls.Add(UrlType.UrlSmartTradeInsterction, UrlSmartTradeInsterction);
            ReplaceUrls.Add(UrlType.UrlRepositonInsterction, UrlRepositonInsterction);
            ReplaceUrls.Add(UrlType.Level2All, Level2All);
            ReplaceUrls.Add(UrlType.TradeDayAndTimeUrl, TradeDayAndTimeUrl);
            ReplaceUrls.Add(UrlType.FinancialCalendarUrl, UrlFinancialCalendar);
            ReplaceUrls.Add(UrlType.FedWatch, UrlFedWatch);
            ReplaceUrls.Add(UrlType.CenterBankExpress, UrlCenterBankExpress);
            ReplaceUrls.Add(UrlType.CMEKindTypeUrl, UrlCMEKindType);
            ReplaceUrls.Add(UrlType.CMENewsUrl, UrlCMENews);
            ReplaceUrls.Add(UrlType.CommodityVarietyInfoListUrl, CommodityInfoListUrl);
            ReplaceUrls.Add(UrlType.CommodityPriceListUrl, CommdityPriceListUrl);
            ReplaceUrls.Add(UrlType.SensitiveWordCheck, SensitiveWordCheck);
            ReplaceUrls.Add(UrlType.TalvinorRobot, TalvinorRobot);
            ReplaceUrls.Add(UrlType.IndicatorGatherUrl, IndicatorGatherUrl);
            ReplaceUrls.Add(UrlType.RequestBatchIndicatortUUIDUrl, RequestBatchIndicatortUUIDUrl);
            ReplaceUrls.Add(UrlType.RequestSingleIndicatorUUIDUrl, RequestSingleIndicatorUUIDUrl);
            ReplaceUrls.Add(UrlType.SaveSelfIndicatorUrl, SaveSelfIndicatorUrl);
            ReplaceUrls.Add(UrlType.DeleteSelfIndicatorUrl, DeleteSelfIndicatorUrl);
            ReplaceUrls.Add(UrlType.QueryIndicatorByIdUrl, QueryIndicatorByIdUrl);
            ReplaceUrls.Add(UrlType.IndicatorVersionCheckUrl, IndicatorVersionCheckUrl);
            ReplaceUrls.Add(UrlType.QueryIndicatorByIdListUrl, QueryIndicatorByIdListUrl);
            ReplaceUrls.Add(UrlType.IndicatorParameterSaveUrl, IndicatorParameterSaveUrl);
            ReplaceUrls.Add(UrlType.IndicatorParameterBatchDeleteUrl, IndicatorParameterBatchDeleteUrl);
            ReplaceUrls.Add(UrlType.IndicatorParameterBatchQueryUrl, IndicatorParameterBatchQueryUrl);
            ReplaceUrls.Add(UrlType.IndicatorParameterMetaListUrl, IndicatorParameterMetaListUrl);
            ReplaceUrls.Add(UrlType.IndicatorParameterMetaApplyUrl, IndicatorParameterMetaApplyUrl);
            ReplaceUrls.Add(UrlType.IndicatorForceRenameUrl, IndicatorForceRenameUrl);
            // Stores ForceGetCookieUrl under CookieUrl, so a search for the constant's name will
            // not show the key.
            ReplaceUrls.Add(UrlType.CookieUrl, ForceGetCookieUrl);
            ReplaceUrls.Add(UrlType.InactiveContractInfo, InactiveContractInfo);
            ReplaceUrls.Add(UrlType.ContractExpirationDate, ContractExpirationDate);
            ReplaceUrls.Add(UrlType.AiEventCountUrl, AiEventCountUrl);
            ReplaceUrls.Add(UrlType.AiEventUrl, AiEventUrl);
            ReplaceUrls.Add(UrlType.CDNFileInfo, CDNFileInfoUrl);
            ReplaceUrls.Add(UrlType.UgcKVQueryUrl, UgcKVQueryUrl);
            ReplaceUrls.Add(UrlType.UgcKVModifyUrl, UgcKVModifyUrl);
            ReplaceUrls.Add(UrlType.AllCodeInofUrl, AllCodeInofUrl);
            ReplaceUrls.Add(UrlType.UpdateCodeInofUrl, UpdateCodeInofUrl);
            ReplaceUrls.Add(UrlType.CodeInofUrl, CodeInofUrl);
            ReplaceUrls.Add(UrlType.StockOptionOpen, StockOptionOpen);
            ReplaceUrls.Add(UrlType.IndicatorSquareUrl, IndicatorSquareUrl);
            ReplaceUrls.Add(UrlType.IndicatorPublishToSquareUrl, IndicatorPublishToSquareUrl);
            // Stores IndicatorSquareUninstallUrl under IndicatorSquareUninstall; the warning keys
            // that follow drop the Url suffix in the same way.
            ReplaceUrls.Add(UrlType.IndicatorSquareUninstall, IndicatorSquareUninstallUrl);
            ReplaceUrls.Add(UrlType.FuturesWarnManagementUrl, FuturesWarnManagementUrl);
            ReplaceUrls.Add(UrlType.AddWarn, AddWarnUrl);
            ReplaceUrls.Add(UrlType.BatchAddWarn, BatchAddWarnUrl);
            ReplaceUrls.Add(UrlType.DeleteWarn, DeleteWarnUrl);
            ReplaceUrls.Add(UrlType.UpdateWarn, UpdateWarnUrl);
            ReplaceUrls.Add(UrlType.GetPushInfo, PushInfoUrl);
            ReplaceUrls.Add(UrlType.GetWarnList, GetWarnListUrl);
            ReplaceUrls.Add(UrlType.GetWarn, GetWarnUrl);
            ReplaceUrls.Add(UrlType.GetIndicatorWarn, GetIndicatorWarnUrl);
            ReplaceUrls.Add(UrlType.EarningRatio, EarningRatioUrl);
            ReplaceUrls.Add(UrlType.TradeDateUrl, TradeDateUrl);
            // This value is a bare host and port, not a full URL, even though it shares the
            // dictionary with the full addresses.
            ReplaceUrls.Add(UrlType.QuoteReplayUrl, QuoteReplayUrl);
            ReplaceUrls.Add(UrlType.QuoteReplayDescriptionUrl, QuoteReplayDescriptionUrl);
            ReplaceUrls.Add(UrlType.OpsIndicatorUrl, OpsIndicatorUrl);
            ReplaceUrls.Add(UrlType.OutDiscRelatedSecurity, OutDiscRelatedSecurityUrl);
            ReplaceUrls.Add(UrlType.FuturesChainsWeb, FuturesChainsWebUrl);
            ReplaceUrls.Add(UrlType.GetMainContractSpotPrice, GetMainContractSpotPriceUrl);
            ReplaceUrls.Add(UrlType.AdsMonitorUrl, AdsMonitorUrl);
            ReplaceUrls.Add(UrlType.StrategyBacktestingIndex, StrategyBacktestingIndexUrl);
            ReplaceUrls.Add(UrlType.IndicatorDetail, IndicatorDetailUrl);
            ReplaceUrls.Add(UrlType.StrategyBacktestingDetail, StrategyBacktestingDetailUrl);
            ReplaceUrls.Add(UrlType.IndicatorFunction, IndicatorFunctionUrl);
            ReplaceUrls.Add(UrlType.IndicatorSquareModel, IndicatorSquareModelUrl);
            ReplaceUrls.Add(UrlType.StrategyBacktestingSquareDetail, StrategyBacktestingSquareDetailUrl);
            // The final entry; any key not added by this point is missing from the dictionary, and
            // looking it up through the indexer throws.
            ReplaceUrls.Add(UrlType.DomainWhiteList, DomainWhiteListUrl);
        }
    }
}
