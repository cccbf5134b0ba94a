/*
 * Holds the web addresses the client uses for pages, APIs, login, updates and data downloads as
 * public string constants. Many contain composite-format placeholders such as {0} and {1} that
 * callers fill with string.Format in the order given, and several end in '?', '=' or '/' so
 * callers append the rest. Because they are const, their values are copied into each referencing
 * assembly at compile time, so a change here needs those callers recompiled. Test and production
 * variants sit side by side under matching names.
 */
namespace Weldalio.Sdk
{
    /// <summary>
    /// Every member is a public const string, so nothing here runs; formatting and appending happen
    /// at each call site.
    /// </summary>
    public class WeldalioHttpUrl
    {
        /// <summary>
        /// Bare host with no trailing slash, so a caller adding a path must supply the leading
        /// slash.
        /// </summary>
        public const string JalsavanUrl = "https://finportal.example";
        /// <summary>
        /// Unlike JalsavanUrl this ends with a slash, so an appended path should not start with
        /// one.
        /// </summary>
        public const string BaseUrl = "http://basic.finportal.example/";
        /// <summary>
        /// {0} is the user id and {1} the project version, both placed as path segments, so a value
        /// containing '/' would change the path.
        /// </summary>
        public const string FeedBackUrl = "http://sp.finportal.example/liuyan/new/wen/version/3/projectid/122/userid/{0}/projectVersion/{1}";
        /// <summary>
        /// {0} takes the code and {1} the tag name; a tag name with spaces or non-ASCII text needs
        /// URL-encoding before it is formatted in.
        /// </summary>
        public const string CommunityUrl = "https://fupage.finportal.example/community/pc/ften.html?code={0}&tagName={1}";
        /// <summary>
        /// {0} is the code and {1} the theme, the same argument order as PositionAnalysisUrl.
        /// </summary>
        public const string BaseBasisUrl = "https://fupage.finportal.example/projects/pc/basisanalysis/details.html?code={0}&theme={1}";

        /// <summary>
        /// Single placeholder for the user id.
        /// </summary>
        public const string UserPersonalPageUrl = "https://fupage.finportal.example/community/pc/ucenter.html?userId={0}";
        /// <summary>
        /// Same code-then-theme order as BaseBasisUrl; only the page path differs.
        /// </summary>
        public const string PositionAnalysisUrl = "https://fupage.finportal.example/projects/pc/pc-qht/index.html?code={0}&theme={1}";
        /// <summary>
        /// Fixed page; no arguments.
        /// </summary>
        public const string ShowImportWindowsWidgetUrl = "https://t.finportal.example/pid_87106976.shtml";

        /// <summary>
        /// win10
        /// </summary>
        public const string ReleaseUrl = "http://weldalio-download.finportal.example/Version1/Standard/updater/latest_release.xml";
        /// <summary>
        /// win10体验版
        /// </summary>
        public const string ExperienceReleaseUrl = "http://weldalio-download.finportal.example/Version1/experience/updater/latest_release.xml";
        /// <summary>
        /// win7
        /// </summary>
        public const string Win7releaseUrl = "http://weldalio-download.finportal.example/Version2/Standard/updater/latest_release.xml";
        /// <summary>
        /// win7体验版
        /// </summary>
        public const string Win7experienceReleaseUrl = "http://weldalio-download.finportal.example/Version2/experience/updater/latest_release.xml";
        /// <summary>
        /// Shares the folder of ReleaseUrl but names a different XML file.
        /// </summary>
        public const string RedUrl = "http://weldalio-download.finportal.example/Version1/Standard/updater/red.xml";

        /// <summary>
        /// Same value as YikeUrl; changing one does not change the other.
        /// </summary>
        public const string WCUrl = "https://www.stockquery.example/yike/detail/auid/3c49f3b1e551e07c";
        /// <summary>
        /// Test counterpart of ZTBXUrl: a different host with the same appname query.
        /// </summary>
        public const string ZTBXUrlTest = "http://zx.finportal.example/file/app.php?appname=ztbx";
        public const string ZTBXUrl = "http://hqstats.finportal.example/app.php?appname=ztbx";
        /// <summary>
        /// Ends with a slash, so any path segment a caller adds goes directly after it.
        /// </summary>
        public const string TradeDayUrl = "http://sp.finportal.example/api/tradeday/get/";

        /// <summary>
        /// Test counterpart of EarningsUrl; unlike that one it has no trailing '?', so a caller
        /// appending a query must add the '?' itself here.
        /// </summary>
        public const string EarningsTestUrl = "http://software.devportal.example/yapi/mock/330/java-extended-api/strategy/earnings";
        /// <summary>
        /// Ends with '?', so callers append name=value pairs directly.
        /// </summary>
        public const string EarningsUrl = "http://ai.finportal.example/java-extended-api/strategy/earnings?";

        /// <summary>
        /// Base for a query the caller appends; ShareinfoUrl uses the same path with a complete
        /// formatted query instead.
        /// </summary>
        public const string ZJLJUrl = "http://zx.finportal.example/hsgt/shareinfo/getdata/?";
        /// <summary>
        /// Same host and prefix as NewNorthUrl; this path serves historydata and that one
        /// minutedata, and both take an appended query.
        /// </summary>
        public const string NorthUrl = "http://zx.finportal.example/offshorefunds/hsgt/historydata?";
        /// <summary>
        /// The query is appended after the trailing '?'.
        /// </summary>
        public const string FyzztUrl = "http://hqstats.finportal.example/fyzzt.php?";
        /// <summary>
        /// Takes no arguments: the market list, data type, callback name and date are all fixed in
        /// the query.
        /// </summary>
        public const string MarketUpsAndDownsUrl = "http://hqstats.finportal.example/?market=USHA;USZA&datatype=zhangfustats_detail&callback=zhangfustats&date=0";
        public const string NewNorthUrl = "http://zx.finportal.example/offshorefunds/hsgt/minutedata?";

        /// <summary>
        /// Ends with 'code=', so the code is appended directly and should be URL-encoded if it can
        /// hold reserved characters.
        /// </summary>
        public const string FuturesNewsUrl = "https://ftapi.finportal.example/ljapi/futures/news/timetab/?code=";
        /// <summary>
        /// Also ends with 'code='; the market value is fixed in the query, so only the code is
        /// appended.
        /// </summary>
        public const string ForeignFuturesNewsUrl = "https://ftapi.finportal.example/futgwapi/api/news/v1/news/jalsavanNews?market=qh&code=";

        /// <summary>
        /// {0} is the date; JRZTUrl and LXLRZTUrl use the same script with other appname values and
        /// take no date.
        /// </summary>
        public const string ZRZTUrl = "http://hqstats.finportal.example/app.php?appname=zrzt&date={0}";
        public const string JRZTUrl = "http://hqstats.finportal.example/app.php?appname=jrzt";
        public const string LXLRZTUrl = "http://hqstats.finportal.example/app.php?appname=lxlrzt";
        /// <summary>
        /// GetLaunched and GetUrban share a path, differ only in the last segment and take no
        /// arguments.
        /// </summary>
        public const string GetLaunched = "http://ai.finportal.example/transfer/newshare/getlaunched";
        public const string GetUrban = "http://ai.finportal.example/transfer/newshare/geturban";

        /// <summary>
        /// {0} is funcid, {1} the code and {2} the market, in that order; this one uses plain http
        /// with an explicit port.
        /// </summary>
        public const string SecurityBelongsWidgetUrl = "http://10.0.13.103:8023/?funcid={0}&code={1}&market={2}";

        /// <summary>
        /// {0} fills allownum and {1} fills tableId.
        /// </summary>
        public const string TableheaderUrl = "http://client.finportal.example/tableheader/?allownum={0}&tableId={1}";

        /// <summary>
        /// {0} is the search query; the result count is fixed in the query.
        /// </summary>
        public const string StockSuffixUrl = "http://zx.finportal.example/i/index/index/app/19/?num=600&query={0}&stock_suffix=number";
        public const string PCNewsUrl = "http://comment.finportal.example/gcx/pcnews_gjkx|gjsgd_0_100_renderLatestNews_jsonp/";

        /// <summary>
        /// Same ads endpoint as ControlUrl, ServiceUrl and FuturesQuitUrl, but this one ends with a
        /// trailing slash.
        /// </summary>
        public const string BigTradeAnlysisUrl = "http://sp.finportal.example/ads/api/get/adinfo/167-1303/";

        public const string NotFindUrl = "https://www.finportal.example/weldalio/404";

        public const string DownloadUrl = "https://cloud.finportal.example/storage/stockblock_jalsavan/union3/%26storetype%7E1%26reqtype%7Edownload";

        /// <summary>
        /// Bare host with no path or trailing slash.
        /// </summary>
        public const string FInfoIndexUrl = "http://goodsfu.finportal.example";

        /// <summary>
        /// These three news pages take no arguments.
        /// </summary>
        public const string HourScrollUrl = "http://news.finportal.example/clientinfo/24hourscroll.html";
        public const string FinancialHeadlinesUrl = "http://news.finportal.example/clientinfo/finance.html";
        public const string MacroeconomicUrl = "http://news.finportal.example/cjzx_list/";

        /// <summary>
        /// SmsloginUrl through ForgetUrl take no format arguments.
        /// </summary>
        public const string SmsloginUrl = "https://upass.finportal.example/smslogin";
        public const string ScanUrl = "https://upass.finportal.example/scan"; 
        /// <summary>
        /// Main2Url and Main1Url point to one page and differ only in the fragment after '#', which
        /// stays in the browser and is not sent to the server.
        /// </summary>
        public const string Main2Url = "http://help.finportal.example/faq/front/1/main#2-登录失败";
        public const string Main1Url = "http://help.finportal.example/faq/front/1/main#1-联系我们";
        /// <summary>
        /// WeiboUrl and QQUrl share one path and differ only in the type value.
        /// </summary>
        public const string WeiboUrl = "http://upass.finportal.example/third?platform=pc&type=weibo";
        public const string WeixinUrl = "http://upass.finportal.example/wechatlogin/wxscanlogin";
        public const string QQUrl = "http://upass.finportal.example/third?platform=pc&type=qq";
        public const string ForgetUrl = "http://upass.finportal.example/lostpass/index/";
        /// <summary>
        /// {0} is the qsid and {1} the version, while guid, ruserid and source stay empty; RegUrl
        /// adds guname and guserid as {2} and {3}.
        /// </summary>
        public const string RegisterUrl = "http://upass.finportal.example/register?act=enter_client&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=";

        /// <summary>
        /// Fixed JSON file path; no arguments.
        /// </summary>
        public const string HoldstockUrl = "http://fund.finportal.example/000001/holdstock.json";
        public const string CircleUrl = "https://t.finportal.example/circle/187014/";
        public const string FrontkUrl = "http://help.finportal.example/faq/front/1/";
        public const string AcmakeUrl = "http://activity.finportal.example/acmake/cache/975.html";
        /// <summary>
        /// {0} fills app_flag and {1} fills bfid, while redir is left empty.
        /// </summary>
        public const string ModifypasswdUrl = "http://upass.finportal.example/bind/modifypasswd?app_flag={0}&redir=&bfid={1}";
        /// <summary>
        /// {0} is the user id and {1} the session id, both placed in the query.
        /// </summary>
        public const string VerifypasswdUrl = "http://auth.finportal.example/verify2?reqtype=verify_simple_passwd&userid={0}&sessionid={1}&show=1";
        /// <summary>
        /// Trailing slash and no placeholders.
        /// </summary>
        public const string GetleftdaysUrl = "http://sp.finportal.example/ca/userpro/getleftdays/sid/36/";
        /// <summary>
        /// Same page as IntroUrl, which adds a fixed bfid query.
        /// </summary>
        public const string IndexUrl = "https://product.finportal.example/l2/index.html";
        /// <summary>
        /// {0} is guname and {1} guserid; unlike RegisterUrl it takes no qsid or version.
        /// </summary>
        public const string NewRegisterUrl = "http://upass.finportal.example/register?act=enter_client&guname={0}&guserid={1}";
        /// <summary>
        /// Holds the same value as ValueaddedserviceTestUrl; the https variant on the production
        /// host is ValueaddedserviceeUrl.
        /// </summary>
        public const string AuthenticateUrl = "http://testm.finportal.example/mobile/info/futgwapitest/api/account/v1/valueaddedservice/authenticate";
        public const string BasisDataQueryUrl = "https://ftapi.finportal.example/ljapi/futures/basisalgorithm/indexpc/?contractCode";


        /// <summary>
        /// {0} is the stock code, {1} the start date and {2} the end date; requests id 3.
        /// </summary>
        public const string ShareinfoUrl = "https://zx.finportal.example/hsgt/shareinfo/getdata/?stockcode={0}&id=3&startdate={1}&enddate={2}";
        /// <summary>
        /// Same arguments and order as ShareinfoUrl, but requests ids 1 and 2 together.
        /// </summary>
        public const string ShareinfoUrl2 = "https://zx.finportal.example/hsgt/shareinfo/getdata/?stockcode={0}&id=1,2&startdate={1}&enddate={2}";


        /// <summary>
        /// Same value as WCUrl.
        /// </summary>
        public const string YikeUrl = "https://www.stockquery.example/yike/detail/auid/3c49f3b1e551e07c";
        /// <summary>
        /// Fixed page with both a query and a fragment; the part after '#' is not sent to the
        /// server.
        /// </summary>
        public const string PlatformUrl = "https://quant.finportal.example/platform/html/help-api-yuan.html?t=-10#843/0";
        /// <summary>
        /// PidUrl and Pid2Url are fixed pages that differ only in their page id.
        /// </summary>
        public const string PidUrl = "https://t.finportal.example/pid_81117356.shtml";
        public const string Pid2Url = "https://t.finportal.example/pid_116109934.shtml";
        /// <summary>
        /// Ends with 'w=', so the search text is appended and should be URL-encoded; every other
        /// parameter is fixed, several with empty values.
        /// </summary>
        public const string StockpickUrl = "https://www.stockquery.example/stockpick/search?typed=0&preParams=&ts=1&f=1&qs=client_new_sousuo&selfsectsn=&querytype=&searchfilter=&tid=stockpick&w=";
        /// <summary>
        /// Fixed query; no arguments.
        /// </summary>
        public const string NasdaqUrl = "http://upass.finportal.example/ask?view=nasdaq&platform=pc";
        /// <summary>
        /// Shares the path prefix of FeedBackUrl but stops at version 2 and takes no arguments.
        /// </summary>
        public const string LiuyanUrl = "https://sp.finportal.example/liuyan/new/wen/version/2";

        /// <summary>
        /// 期货增值服务
        /// </summary>
        public const string ValueaddedserviceeUrl = "https://ftapi.finportal.example/futgwapi/api/account/v1/valueaddedservice/authenticate";
        /// <summary>
        /// 测试期货增值服务
        /// </summary>
        public const string ValueaddedserviceTestUrl = "http://testm.finportal.example/mobile/info/futgwapitest/api/account/v1/valueaddedservice/authenticate";

        /// <summary>
        /// 期货增值服务H5
        /// </summary>
        public const string Pclevel2Url = "https://pay.finportal.example/futures/valueadded/pclevel2.html?";
        /// <summary>
        /// 测试期货增值服务H5
        /// </summary>
        public const string Pclevel2TestUrl = "https://testm.finportal.example/mobile/info/projects/pc/pc-level2/pclevel2.html?";

        /// <summary>
        /// 判断订单是否已支付的URL
        /// </summary>
        public const string OrderStatusUrl = "http://pay.finportal.example/unifiedorder/index.php?op=queryOrderStatus&orderid={0}&cookie_ticket={1}&cookie_user={2}";
        /// <summary>
        /// 测试判断订单是否已支付的URL
        /// </summary>
        public const string OrderStatusTestUrl = "http://testm.finportal.example/pay/unifiedorder/index.php?op=queryOrderStatus&orderid={0}&cookie_ticket={1}&cookie_user={2}";

        /// <summary>
        /// 社区 - 视频直播
        /// </summary>
        public const string adinfo218Url = "https://sp.finportal.example/ads/api/get/adinfo/218";

        /// <summary>
        /// Fixed article page with a code in the fragment; no placeholders.
        /// </summary>
        public const string TestNewsUrl = "https://news.finportal.example/field/20180315/603428775.shtml#code=1A0001";
        /// <summary>
        /// ControlUrl, ServiceUrl and FuturesQuitUrl use the same ads endpoint as adinfo218Url and
        /// differ only in the trailing id.
        /// </summary>
        public const string ControlUrl = "https://sp.finportal.example/ads/api/get/adinfo/179";
        public const string ServiceUrl = "https://sp.finportal.example/ads/api/get/adinfo/188";
        /// <summary>
        /// IndexUrl plus a fixed bfid query.
        /// </summary>
        public const string IntroUrl = "https://product.finportal.example/l2/index.html?bfid=weldalio_per.level2";
        public const string FuturesQuitUrl = "https://sp.finportal.example/ads/api/get/adinfo/229";

        public const string FuntionUrl = "https://t.finportal.example/pid_92670862.shtml";
        /// <summary>
        /// Fixed path with no arguments.
        /// </summary>
        public const string TraceUrl = "http://apm.corpnet.example/trace";
        /// <summary>
        /// {0} is the code, {1} the market and {2} the skin name; differs from sourceUrl only in
        /// the fixed indexid segment.
        /// </summary>
        public const string HKsourceUrl = "http://ai.finportal.example/trace/stock/index/indexid/625490/code/{0}/market/{1}/skinname/{2}/";
        public const string sourceUrl = "http://ai.finportal.example/trace/stock/index/indexid/723604/code/{0}/market/{1}/skinname/{2}/";
        /// <summary>
        /// Five path placeholders in order: {0} code, {1} index name, {2} timestamp, {3} market,
        /// {4} skin name; it has no indexid segment, unlike sourceUrl and HKsourceUrl.
        /// </summary>
        public const string sourceUrl2 = "http://ai.finportal.example/trace/stock/index/code/{0}/indexname/{1}/timestamp/{2}/market/{3}/skinname/{4}/";        
        /// <summary>
        /// Fixed product path; the comma-separated segment belongs to the path itself.
        /// </summary>
        public const string PayUrl = "https://mall.finportal.example/center/pay/product/info/221,12,0/";
        /// <summary>
        /// Host and explicit port only, with no path.
        /// </summary>
        public const string OrderUrl = "http://500order.finportal.example:8081";
        /// <summary>
        /// The query is appended after the trailing '?'.
        /// </summary>
        public const string UpdateUrl = "http://ai.finportal.example/java-extended-api/voyageversion/getVersionInfo?";
        /// <summary>
        /// {0} is placed as a path segment, so the value must not contain '/'; the c segment is
        /// fixed.
        /// </summary>
        public const string App13Url = "http://zx.finportal.example/i/index/index/app/13/q/{0}/c/7";

        /// <summary>
        /// 条件单条件文件的下载地址
        /// </summary>
        public const string OperationUrl = "https://hevofuture.finportal.example/v1/api/operationurl";

        /// <summary>
        /// Same host and v1 prefix as CodeinfoUrl and the Url* futures endpoints further down.
        /// </summary>
        public const string OptionKindInfoUrl = "https://hevofuture.finportal.example/v1/api/option";

        /// <summary>
        /// Fully fixed query including its access parameters; callers pass no arguments.
        /// </summary>
        public const string NewsInfoUrl = "https://news.finportal.example/siteapi/cota_news/getNews/?track=openapi&id=1219&token=YOUR_NEWS_API_TOKEN";

        /// <summary>
        /// Four placeholders: {0} qsid, {1} version, {2} guname, {3} guserid, on a different path
        /// from RegisterUrl.
        /// </summary>
        public const string RegUrl = "https://upass.finportal.example/wechatlogin/wxscanyk?act=enter_client&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=&guname={2}&guserid={3}";
        /// <summary>
        /// Same query as StockpickUrl over plain http; the search text is appended after 'w='.
        /// </summary>
        public const string GetLimitUrlB2CUrl = "http://www.stockquery.example/stockpick/search?typed=0&preParams=&ts=1&f=1&qs=client_new_sousuo&selfsectsn=&querytype=&searchfilter=&tid=stockpick&w=";

        /// <summary>
        /// 强制服务端刷新上证指数等一直不刷新的cookie
        /// </summary>
        public const string ForceGetCookieUrl = "http://upass.finportal.example/docookie2.php?userid=";

        /// <summary>
        /// {0} is a single path segment.
        /// </summary>
        public const string SelfStockUrl = "http://ai.finportal.example/stockapi/recommend/{0}";

        /// <summary>
        /// {0} is a path segment before the fixed page name, and the trailing '?' lets callers
        /// append a query.
        /// </summary>
        public const string SEQUrl = "http://news.finportal.example/field/{0}/SEQ.shtml?";

        public const string Level2sendUrl = "http://client.finportal.example/html/level2send/index.html";

        /// <summary>
        /// Path shared by RegisterUrl and NewRegisterUrl, without any query.
        /// </summary>
        public const string RegisterBaseUrl = "https://upass.finportal.example/register";

        /// <summary>
        /// {0} is the app and {1} the code; TransferAIUrl takes the same arguments on a different
        /// host.
        /// </summary>
        public const string TransferLhrUrl = "http://lhr.ai.finportal.example/transfer/index/index/?app={0}&code={1}";
        public const string TransferAIUrl = "http://ai.finportal.example/transfer/index/index/?app={0}&code={1}";
        public const string DoctorUrl = "http://doctor.finportal.example/";

        /// <summary>
        /// 国际期货
        /// </summary>
        public const string ForeignFuturesUrl = "https://ftapi.finportal.example/futgwapi/api/market/v1/abroadQuote/getAbroadQuoteList";

        /// <summary>
        /// Version 2 of the maincontract endpoint; UrlMainContract holds the version 1 path on the
        /// same host.
        /// </summary>
        public const string MaincontractUrl = "https://hevofuture.finportal.example/v2/api/maincontract";

        public const string CodeinfoUrl = "https://hevofuture.finportal.example/v1/api/securityinfo";

        /// <summary>
        /// Plain http, like UrlCommunityUploadImg, while the other ftapi endpoints here use https,
        /// apart from UrlCompanyNotice.
        /// </summary>
        public const string UrlCompanyInfo = "http://ftapi.finportal.example/futgwapi/api/trade/v1/futures/company/list";

        public const string UrlCommunityUploadImg = "http://ftapi.finportal.example/futgwapi/api/news/v1/community/uploadSnsSpace";
        /// <summary>
        /// {0} is the code, {1} the tag name and {2} img; each value lands in the query, so values
        /// containing '&amp;', '=' or '#' must be URL-encoded first.
        /// </summary>
        public const string UrlCommunityWithImg = "https://fupage.finportal.example/community/pc/editor.html?code={0}&tagName={1}&img={2}";
        /// <summary>
        /// Fixed query carrying app id, user, platform, version and screen size; no arguments.
        /// </summary>
        public const string UrlAdOperation = "https://adm.finportal.example/interface/ad/recommend?appid=YOUR_AD_APP_ID&userid=nouser&platform=gphone&versionid=393&width=1080&height=1920";
        /// <summary>
        /// {0} is the theme.
        /// </summary>
        public const string UrlLiveView = "https://fupage.finportal.example/projects/m/livechannel/index.html?isPc=1&theme={0}";
        /// <summary>
        /// 画线初始化接口
        /// </summary>
        public const string GetDrawLineMetaDataTestUrl = "https://futures-test.finportal.example/mobileweb/drawline/metadata/lines/v1/metadata_horizontal?market={0}&hq_code={1}&source=1";
        /// <summary>
        /// {0} is the market and {1} hq_code; the test variant takes the same arguments.
        /// </summary>
        public const string GetDrawLineMetaDataUrl = "https://drawline.finportal.example/metadata/lines/v1/metadata_horizontal?market={0}&hq_code={1}&source=1";
        /// <summary>
        /// GetDrawLineCloudIDTestUrl and GetDrawLineCloudIDUrl take the count as {0}.
        /// </summary>
        public const string GetDrawLineCloudIDTestUrl = "https://futures-test.finportal.example/mobileweb/drawline/metadata/lines/v1/id?count={0}";
        public const string GetDrawLineCloudIDUrl = "https://drawline.finportal.example/metadata/lines/v1/id?count={0}";

        /// <summary>
        /// Each drawline endpoint has a test twin on a separate host under an extra path prefix;
        /// the path after that prefix is the same in both.
        /// </summary>
        public const string UploadDrawLineToCloudTestUrl = "https://futures-test.finportal.example/mobileweb/drawline/metadata/lines/v1/add_line";
        public const string UploadDrawLineToCloudUrl = "https://drawline.finportal.example/metadata/lines/v1/add_line";
        public const string UploadModifiedLineToCloudTestUrl = "https://futures-test.finportal.example/mobileweb/drawline/metadata/lines/v1/update_line";
        public const string UploadModifiedLineToCloudUrl = "https://drawline.finportal.example/metadata/lines/v1/update_line";
        /// <summary>
        /// Download uses the storage v2 path, while the other drawline calls use metadata v1.
        /// </summary>
        public const string DownloadDrawlineTestUrl = "https://futures-test.finportal.example/mobileweb/drawline/storage/lines/v2/download";
        public const string DownloadDrawlineUrl = "https://drawline.finportal.example/storage/lines/v2/download";
        public const string DeleteDrawlineTestUrl = "https://futures-test.finportal.example/mobileweb/drawline/metadata/lines/v1/delete_line";
        public const string DeleteDrawlineUrl = "https://drawline.finportal.example/metadata/lines/v1/delete_line";

        public const string UrlDelayedVariety = "https://ftapi.finportal.example/futgwapi/api/market/outer_disc/v1/delayed_variety";

        /// <summary>
        /// {0} is the search pattern; this host uses an explicit port.
        /// </summary>
        public const string UrlGetCode = "https://dict.corpnet.example:9531/stocks?pattern={0}&associate=1&isauto=1&app=qihuo";

        /// <summary>
        /// Version 1 of maincontract; MaincontractUrl holds the version 2 path.
        /// </summary>
        public const string UrlMainContract = "https://hevofuture.finportal.example/v1/api/maincontract";
        public const string UrlFutureTrade = "https://hevofuture.finportal.example/v1/api/futuresitem";
        public const string UrlFuturesCompanyDetail = "https://hevofuture.finportal.example/v1/api/companynews";
        public const string UrlFuturesCompany = "https://hevofuture.finportal.example/v1/api/companynew";
        /// <summary>
        /// Same value as OperationUrl.
        /// </summary>
        public const string UrlOperations = "https://hevofuture.finportal.example/v1/api/operationurl";
        /// <summary>
        /// 初始化期货公司列表
        /// </summary>
        public const string UrlQsNameAndID = "https://m.brokerhub.example/futures/ctp_address.xml";
        /// <summary>
        /// {0} is the qsid; wtid and platform are fixed.
        /// </summary>
        public const string UrlCompanyNotice = "http://ftapi.finportal.example/ljapi/futures/notice/recent/?qsid={0}&wtid=6675&platform=pc";
        public const string UrlHuntGoldVarietyPC = "https://ftapi.finportal.example/ljapi/default/appconfig/getall/?app_key=qhtpc";
        public const string UrlHuntGoldVariety = "https://ftapi.finportal.example/ljapi/futures/contract/basic/";
        public const string UrlGetConditionSDKSupport = "https://hevofuture.finportal.example/v1/api/condition";
        public const string UrlHuntGoldOptionVariety = "https://ftapi.finportal.example/futgwapi/api/market/v1/options/market/info";
        /// <summary>
        /// Its parameters sit after '#', so they are not sent to the server.
        /// </summary>
        public const string UrlConditionRiskAgreement = "https://comment.finportal.example/futures/riskagreement/index.html#showButton=true&type=pc";
        /// <summary>
        /// {0} is a single path segment.
        /// </summary>
        public const string UrlFileInfoDownload = "https://hevofuture.finportal.example/v1/api/fileinfo/{0}";

        /// <summary>
        /// Two path placeholders, {0} then {1}.
        /// </summary>
        public const string UrlVersion = "https://hevofuture.finportal.example/v1/api/version/{0}/{1}";

        /// <summary>
        /// UrlCondOver and StopLossUrl share a host and query and differ only in the page id.
        /// </summary>
        public const string UrlCondOver = "https://focus.finportal.example/special/phone/wapsubject_33147.shtml?devicetype=pc";
        public const string StopLossUrl = "https://focus.finportal.example/special/phone/wapsubject_33149.shtml?devicetype=pc";

        /// <summary>
        /// The key is fixed in the query; no arguments.
        /// </summary>
        public const string ArbitrageVariety = "https://ftapi.finportal.example/futgwapi/api/data/v1/accesslayer/automenu?key=futures_arbitrage_variety";

        /// <summary>
        /// 模拟比赛账户
        /// </summary>

        public const string SimulateMatchAccountUrl = "https://ftapi.finportal.example/futgwapi/api/simulation/official_match/v1/user_match";

        /// <summary>
        /// 键盘交互
        /// </summary>
        public const string KeyBoardInsterction = "https://t.finportal.example/pid_245918270.shtml";

        /// <summary>
        /// 账户分析灰度个人开关
        /// </summary>
        public const string AccountAnalyzeGraySwitch = "https://ftapi.finportal.example/futgwapi/api/account/config/v1/gray_scale";
        /// <summary>
        /// 账户分析lua脚本最新的版本号
        /// /// 0:正式，1：灰度
        /// </summary>
        public const string AccountAnalyzeLuaVersion = "https://ftapi.finportal.example/futgwapi/api/account/config/v1/lua_version";
        /// <summary>
        /// 账户分析下载最新的lua脚本
        /// </summary>
        public const string AccountAnalyzeLuaDownload = "https://ftapi.finportal.example/futgwapi/api/account/v1/account/script/download?key=futures_account_strategy_lua&mark={0}";
        /// <summary>
        /// 账户分析，查询用户权限
        /// </summary>
        public const string AccountAnalyzeAuth = "https://ftapi.finportal.example/futgwapi/api/account/pc/account_analysis/v1/account_permission";
        /// <summary>
        /// 账户分析，签署协议
        /// </summary>
        public const string AccountAnalyzeSign = "https://ftapi.finportal.example/futgwapi/api/account/pc/account_analysis/v1/sign_permission";
        /// <summary>
        /// 账户分析，取消协议
        /// </summary>
        public const string AccountAnalyzeUnSign = "https://ftapi.finportal.example/futgwapi/api/account/pc/account_analysis/v1/cancel_permission";
        /// <summary>
        /// 账户分析，查询用户账户计算状态
        /// </summary>
        public const string AccountAnalyzeCalculateStatus = "https://ftapi.finportal.example/futgwapi/api/account/pc/account_analysis/v1/calculate_status";
        /// <summary>
        /// 账户分析，查询最近上传成功的交割单最新时间
        /// </summary>
        public const string AccountAnalyzeFirstUploadDate = "https://ftapi.finportal.example/futgwapi/api/account/pc/account_analysis/v1/first_upload_date";
        /// <summary>
        /// 账户分析，交割单分析
        /// </summary>
        public const string AccountAnalyzeUploadCapital = "https://capital.corpnet.example/futures/snaupload";
        /// <summary>
        /// 账户分析，真实账户跳转h5
        /// </summary>
        public const string AccountAnalyzeRealUrl = "https://fupage.finportal.example/pc-account-analysis/real/home.html?theme={0}";
        /// <summary>
        /// 账户分析，模拟账户跳转h5
        /// </summary>
        public const string AccountAnalyzeMoniUrl = "https://fupage.finportal.example/pc-account-analysis/moni/home.html?theme={0}";
        /// <summary>
        /// 账户分析,加密密钥获取接口
        /// </summary>
        public const string AccountAnalyzeEncryptKey = "https://ftapi.finportal.example/futgwapi/security/rsa/key";
    }
}
