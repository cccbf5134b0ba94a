/*
 * Fills a panel with a calendar of upcoming events as JSON, taken either from an inline sample or
 * from an HTTP GET. ForwardLookingModule creates ForwardLookingWidget. The widget's constructor
 * builds an InfoPanel inside a UserControl and stores it in the panel field. StartDataFeed then
 * runs one request that passes the raw JSON text to that panel. InfoData and Stock follow the
 * shape of a single calendar entry: a title plus lists of sector and stock code/name pairs.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
namespace Weldalio.Widgets
{
    /// <summary>
    /// Registers the forward-looking widget key and creates a new ForwardLookingWidget bound to
    /// this module on every CreateWidget call.
    /// </summary>
    public class ForwardLookingModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.ForwardLooking;

        public override Widget CreateWidget()
        {
            return new ForwardLookingWidget(this);
        }
    }

    /// <summary>
    /// Widget with no polling and no per-market state: it loads one JSON payload each time its data
    /// feed starts and shows it through the InfoPanel built at construction.
    /// </summary>
    public class ForwardLookingWidget : Widget, ISecuritySettable
    {
        /// <summary>
        /// The layout is built before anything else so the panel field is set before StartDataFeed
        /// can reach do_request, which dereferences it with no null check.
        /// </summary>
        public ForwardLookingWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            Child = CreateDefaultLayout();
            WidgetKey = WidgetKeys.ForwardLooking;
        }

        /// <summary>
        /// Set only by CreateDefaultLayout; do_request depends on it being non-null.
        /// </summary>
        private InfoPanel panel = null;
        /// <summary>
        /// Accepts a new security only when it differs from the current one and passes
        /// Security.IsNullOrBad; in every other case the stored value stays as it was.
        /// </summary>
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                // Assigning the same security again returns here before any other work.
                if (_security == value)
                {
                    return;
                }
                // A null or bad security is dropped instead of stored, so _security never moves
                // from a usable value back to a bad one through this setter.
                if (Security.IsNullOrBad(value))
                {
                    return;
                }
                _security = value;
                var dummy = IsVisible;
            }
        }

        /// <summary>
        /// Always reports true, and any assigned value is discarded, so outside code cannot turn
        /// this flag off.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Starts as Security.BadSecurity, so the getter returns that sentinel until a valid
        /// security is assigned.
        /// </summary>
        private Security _security = Security.BadSecurity;

        /// <summary>
        /// Gets the calendar JSON and passes it unparsed to panel.GetInfoData; in debug mode it
        /// uses the inline sample and skips the network entirely.
        /// </summary>
        private async Task do_request()
        {
            // Both start empty; only one of them is filled, depending on the branch taken.
            string response = string.Empty;
            string datastr = string.Empty;
            // While NewProtocol.IsDebugMode is set, no HTTP request is sent at all.
            if (NewProtocol.IsDebugMode)
            {
                // Inline payload in the same shape as the live response: errorcode, errormsg, and
                // a result object keyed by date strings, each key holding entries with title,
                // block and stock arrays.
                datastr = "{\"errorcode\":0,\"errormsg\":\"\",\"result\":{\"20171101\":[{\"title\":\"2017年中国技术传播论坛\",\"block\":[],\"stock\":[]},{\"title\":\"2017第五届中国(上海)地下空间开发大会\",\"block\":[],\"stock\":[]}],\"20171102\":[{\"title\":\"2017中国普惠金融高峰论坛\",\"block\":[{\"code\":\"881155\",\"name\":\"银行\",\"py\":\"yx\"}],\"stock\":[]},{\"title\":\"中国国际人工智能峰会2017\",\"block\":[{\"code\":\"885728\",\"name\":\"人工智能\",\"py\":\"rgzn\"}],\"stock\":[]},{\"title\":\"2017国际创新药产业高峰论坛\",\"block\":[{\"code\":\"881143\",\"name\":\"医药商业\",\"py\":\"yysy\"}],\"stock\":[{\"code\":\"002020\",\"name\":\"京新药业\"},{\"code\":\"300147\",\"name\":\"香雪制药\"},{\"code\":\"600222\",\"name\":\"太龙药业\"}]}],\"20171103\":[{\"title\":\"2017年第八届中国孕婴童发展高峰论坛暨全球母婴服务及教育博览会\",\"block\":[{\"code\":\"885540\",\"name\":\"二胎概念\",\"py\":\"etgn\"}],\"stock\":[]},{\"title\":\"2017杭州湾论坛\",\"block\":[],\"stock\":[]},{\"title\":\"中国首届组织进化年会\",\"block\":[],\"stock\":[]},{\"title\":\"2017功能性塑料包装创新峰会\",\"block\":[{\"code\":\"881139\",\"name\":\"家用轻工\",\"py\":\"jyqg\"}],\"stock\":[]}],\"20171104\":[{\"title\":\"2017制药工程年会\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国(安吉)绿色金融创新暨股权投资论坛\t\",\"block\":[{\"code\":\"885413\",\"name\":\"创投\",\"py\":\"ct\"}],\"stock\":[]}],\"20171105\":[{\"title\":\"第十五届FDC中国国际门窗幕墙高级研讨会\",\"block\":[],\"stock\":[]},{\"title\":\"第十一届深圳国际金融博览会\t\",\"block\":[{\"code\":\"885456\",\"name\":\"互联网金融\",\"py\":\"hlwjr\"}],\"stock\":[]}],\"20171106\":[{\"title\":\"对话未来·2017第三届未来制造高峰论坛\",\"block\":[],\"stock\":[]}],\"20171107\":[{\"title\":\"2017中国经营性不动产金融创新峰会\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国产业园区大会\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国能源互联网大会暨智慧能源产业博览会(SEC)\",\"block\":[],\"stock\":[]},{\"title\":\"外汇储备(报告期: 2017年10月)\",\"block\":[],\"stock\":[]},{\"title\":\"2017西安全球硬科技创新大会\",\"block\":[],\"stock\":[]},{\"title\":\"“中国制造2025”国际合作论坛\t\",\"block\":[],\"stock\":[]},{\"title\":\"“领先一步”系列研讨会\t\",\"block\":[],\"stock\":[]}],\"20171108\":[{\"title\":\"2017第四届中国被动式建筑发展高峰论坛\",\"block\":[{\"code\":\"881116\",\"name\":\"建筑装饰\",\"py\":\"jzzs\"}],\"stock\":[]},{\"title\":\"2017中国猪产业链生态圈峰会\",\"block\":[{\"code\":\"881102\",\"name\":\"养殖业\",\"py\":\"yzy\"}],\"stock\":[]},{\"title\":\"进出口金额：当月同比(报告期: 2017年10月)\",\"block\":[],\"stock\":[]},{\"title\":\"BAU·Congress·China·2017·中国国际建筑科技大会\",\"block\":[],\"stock\":[]},{\"title\":\"2017全球硬科技产业化高峰论坛\",\"block\":[],\"stock\":[]},{\"title\":\"进口金额：当月值(报告期: 2017年10月)\",\"block\":[],\"stock\":[]},{\"title\":\"出口金额：当月值(报告期: 2017年10月)\",\"block\":[],\"stock\":[]}],\"20171109\":[{\"title\":\"2017(第十二届)有机硅精细化学品技术交流会\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国汽车设计(国际)峰会\",\"block\":[],\"stock\":[]},{\"title\":\"2017PVIC光伏创新大会\",\"block\":[],\"stock\":[]},{\"title\":\"2017(第五届)中国氧化锌产业链交易峰会\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国汽车网络安全国际峰会\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国互联网汽车金融发展大会\",\"block\":[],\"stock\":[]},{\"title\":\"CPI：累计同比(报告期: 2017年10月)\",\"block\":[],\"stock\":[]},{\"title\":\"PPI：全部工业品：环比(报告期: 2017年10月)\",\"block\":[],\"stock\":[]},{\"title\":\"CPI：环比(报告期: 2017年10月)\",\"block\":[],\"stock\":[]},{\"title\":\"PPI：全部工业品：累计同比(报告期: 2017年10月)\",\"block\":[],\"stock\":[]},{\"title\":\"PPI：全部工业品：当月同比(报告期: 2017年10月)\",\"block\":[],\"stock\":[]},{\"title\":\"CPI：当月同比(报告期: 2017年10月)\",\"block\":[],\"stock\":[]}],\"20171110\":[{\"title\":\"2017(第三届)下一代CAR·TCR - T研讨会\",\"block\":[],\"stock\":[]},{\"title\":\"2017第三届智能制造与工业4.0国际峰会\",\"block\":[],\"stock\":[]},{\"title\":\"2017第二届亚太地产投资论坛\",\"block\":[],\"stock\":[]},{\"title\":\"空气洁净技术与智能制造国际论坛(上海2017)\t\",\"block\":[],\"stock\":[]}],\"20171113\":[{\"title\":\"第五届机场创新发展国际峰会2017\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国涂料产业峰会\t\",\"block\":[],\"stock\":[]},{\"title\":\"2017第二届都赛汽车后市场峰会\t\",\"block\":[],\"stock\":[]}],\"20171114\":[{\"title\":\"2017中国汽车铝冲压成形技术及工艺发展论坛\",\"block\":[],\"stock\":[]},{\"title\":\"GFIC·2017全球家庭互联网大会\",\"block\":[],\"stock\":[]},{\"title\":\"城镇固定资产投资完成额：累计同比(报告期: 2017年10月)\",\"block\":[],\"stock\":[]},{\"title\":\"社会消费品零售总额：当月同比(报告期: 2017年10月)\",\"block\":[],\"stock\":[]},{\"title\":\"工业增加值：当月同比(报告期: 2017年10月)\",\"block\":[],\"stock\":[]},{\"title\":\"工业增加值：环比：季调(报告期: 2017年10月)\",\"block\":[],\"stock\":[]},{\"title\":\"工业增加值：累计同比(报告期: 2017年10月)\",\"block\":[],\"stock\":[]}],\"20171115\":[{\"title\":\"全球采购高层峰会·PROCUREMENT·SUCCESS·SUMMIT·2017\",\"block\":[],\"stock\":[]},{\"title\":\"第八届财新峰会\",\"block\":[],\"stock\":[]}],\"20171116\":[{\"title\":\"2017未来银行峰会\",\"block\":[],\"stock\":[]},{\"title\":\"中国国际汽车轻量化论坛2017\",\"block\":[],\"stock\":[]},{\"title\":\"2017第二届中国消费金融暨科技创新大会\",\"block\":[],\"stock\":[]},{\"title\":\"中国不良资产投资创新峰会(GAAF - NPA2017)\",\"block\":[],\"stock\":[]},{\"title\":\"第九届金融科技与支付创新2017年度盛会(IFPI2017)\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国高新技术论坛\t\",\"block\":[],\"stock\":[]},{\"title\":\"财新—工银国际·2018全球经济展望高峰论坛\t\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国医药·生命科学冷链技术国际峰会\t\",\"block\":[],\"stock\":[]},{\"title\":\"2017企业健康管理高峰论坛\t\",\"block\":[],\"stock\":[]}],\"20171117\":[{\"title\":\"GOPS·2017全球运维大会上海站\",\"block\":[],\"stock\":[]},{\"title\":\"2017家居建材全渠道共融发展高峰论坛\t\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国(济南)产业金融国际论坛\t\",\"block\":[],\"stock\":[]},{\"title\":\"2017消费金融创新峰会\t\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国(海南)首届智慧商业大会\t\",\"block\":[],\"stock\":[]},{\"title\":\"2017微流控芯片前沿研讨会\t\",\"block\":[],\"stock\":[]},{\"title\":\"2017医院管理国际高峰论坛\t\",\"block\":[],\"stock\":[]}],\"20171118\":[{\"title\":\"2017中国科技金融百人上海领袖峰会\t\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国开源年会·COSCon#39;17\t\",\"block\":[],\"stock\":[]},{\"title\":\"蒙特梭利大师讲堂——和平教育\t\",\"block\":[],\"stock\":[]}],\"20171119\":[{\"title\":\"2017互联网+与钢铁企业商务管理高峰论坛\t\",\"block\":[],\"stock\":[]},{\"title\":\"Jenkins·User·Conference·China(Jenkins用户大会中国站)\t\",\"block\":[],\"stock\":[]},{\"title\":\"2017·SMCC全球资源大会\t\",\"block\":[],\"stock\":[]}],\"20171120\":[{\"title\":\"第七届航空工业(上海)国际论坛\",\"block\":[],\"stock\":[]}],\"20171121\":[{\"title\":\"2017互联网+耐火材料行业高峰论坛\",\"block\":[],\"stock\":[]},{\"title\":\"2017第十二届中国国际轨道交通展暨第十届中国国际隧道与地下工程技术展览会\",\"block\":[],\"stock\":[]},{\"title\":\"2017(第十五届)中国企业竞争力年会\t\",\"block\":[],\"stock\":[]}],\"20171122\":[{\"title\":\"2017·CBEC·AI·中国人工智能发展应用峰会\",\"block\":[],\"stock\":[]},{\"title\":\"2017·Tfresh亚洲果蔬产业博览会(亚果会)\",\"block\":[],\"stock\":[]},{\"title\":\"2017中国饮料工业协会年会\",\"block\":[],\"stock\":[]}],\"20171123\":[{\"title\":\"InnoCosme·2017中国国际化妆品技术峰会\",\"block\":[],\"stock\":[]}],\"20171124\":[{\"title\":\"2017中国固体饮料发展研讨会\",\"block\":[],\"stock\":[]}],\"20171127\":[{\"title\":\"TechCrunch·2017·国际创新峰会·lt;上海站gt;\",\"block\":[],\"stock\":[]},{\"title\":\"工业企业：利润总额：累计值(报告期:2017年10月)\",\"block\":[],\"stock\":[]}],\"20171128\":[{\"title\":\"2017·FinTech领袖峰会·---商业创新与风险防范\t\",\"block\":[],\"stock\":[]}],\"20171129\":[{\"title\":\"TIS·2017智慧校园建设大会\",\"block\":[],\"stock\":[]},{\"title\":\"中国(上海)健康养老投资发展论坛\",\"block\":[],\"stock\":[]}],\"20171130\":[{\"title\":\"中国企业改革发展优秀成果发布会\",\"block\":[],\"stock\":[]},{\"title\":\"PMI(报告期:2017年11月)\",\"block\":[],\"stock\":[]},{\"title\":\"非制造业PMI：商务活动(报告期:2017年11月)\",\"block\":[],\"stock\":[]},{\"title\":\"期末汇率：美元兑人民币(报告期:2017年11月)\",\"block\":[],\"stock\":[]},{\"title\":\"中国建筑产业链物资采供新模式\t\",\"block\":[],\"stock\":[]}]}}";
                panel.GetInfoData(datastr);
                // The return stops the live request below from also running and filling the panel
                // a second time.
                return;
            }
            // Live path: the response body is passed on as it is, with no check of errorcode, so
            // the panel receives whatever text comes back.
            response = await Globals.HttpGetStringAsync("http://zx.quotes.example/hotblock/api/calendar", false);
            panel.GetInfoData(response);
        }

        /// <summary>
        /// Wraps a fresh InfoPanel in a UserControl and stores it in panel; calling this again
        /// replaces the panel that do_request writes to.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            panel = new InfoPanel();
            UserControl _basicCtrl = new UserControl();
            _basicCtrl.Content = panel;
            // Applies the shared default font settings to the wrapper so the panel inherits them.
            WidgetExtension.SetDefaultFontConfig(_basicCtrl);
            return _basicCtrl;
        }

        /// <summary>
        /// The calendar does not depend on market, so a market change does not trigger a reload.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Every start sends exactly one request; there is no timer, so new data appears only when
        /// the feed is started again.
        /// </summary>
        public override async void StartDataFeed()
        {
            await do_request();
        }

        /// <summary>
        /// Nothing to release: no timer or subscription is registered at start.
        /// </summary>
        public override void StopDataFeed()
        {
        }
    }

    /// <summary>
    /// One calendar entry: a title with related sectors (block) and stocks; in the sample JSON,
    /// sector items also carry a py field that this type has no property for.
    /// </summary>
    public class InfoData
    {
        public string title { get; set; }
        /// <summary>
        /// Sector items reuse the Stock type, so only their code and name map onto properties.
        /// </summary>
        public List<Stock> block { get; set; }
        public List<Stock> stock { get; set; }
    }

    /// <summary>
    /// Code/name pair used for both sector and stock items in an entry.
    /// </summary>
    public class Stock
    {
        public string code { get; set; }
        public string name { get; set; }
    }
}
