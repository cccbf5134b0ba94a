/*
 * Models a block of securities as Block, a value type whose id alone decides equality, ordering
 * and the comparison operators, while name and show_key only describe it. Blocks gathers named
 * Block constants and grouped lists. The collection_profile helpers read these tables:
 * GetCodeDecimal picks a price decimal count for a Security, first by the letters that lead its
 * code and then by a per-market default. is_security_belong_future tests futures membership by
 * code prefix, and two maps send fund blocks and fund markets to a page_type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace Weldalio.Sdk
{
	/// <summary>
	/// Copies are independent. Equality ignores name and show_key, so two blocks with one id and
	/// different names match under ==, != and Equals; TotalilyEquals is the one member here that
	/// also compares names.
	/// </summary>
	public struct Block : IVerifyable, IEquatable<Block>, IComparable<Block>
	{
		/// <summary>
		/// Leaves show_key empty rather than null. name defaults to an empty string, so a Block
		/// built here has a null field only if the caller passes null for name.
		/// </summary>
		public Block(int id, string name = "")
		{
			this.id = id;
			this.name = name;
			this.show_key = string.Empty;
		}

		/// <summary>
		/// The strings come in the order show_key, then name, so name sits in a different position
		/// than in the other constructor. A swapped pair still compiles, so check argument order
		/// when adding constants such as famous_usa_stock.
		/// </summary>
		public Block(int id, string show_key, string name)
		{
			this.id = id;
			this.name = name;
			this.show_key = show_key;
		}

		public bool IsBad
		{
			get
			{
				// Checks the id against -100, the id of Blocks.bad. The name plays no part, so new
				// Block(-100, "x") is bad too, while -101 and -102, used by the pool blocks, are
				// not.
				return this.id == -100;
			}
		}
        /// <summary>
        /// Both ranges are inclusive. 35–42 and 232–264 cover every id in Blocks.SystemBlockList,
        /// and 265–324 also pass although that list has no entry for them. Example: 42 gives true,
        /// 43 false, 232 true, 300 true, 325 false.
        /// </summary>
        public bool isBlockStockId
        {
            get {
                if ((this.id >= 35) && (this.id <= 42))
                    return true;
                else if ((this.id >= 232) && (this.id <= 324))
                    return true;
                return false;
            }
        }

        public bool isMarketBlock
        {
            get
            {
                // Uses the id-only ==, so it is true for ids 54156, 54155 and 54154 only.
                // jinrong_futures (54153) and the *_night blocks (55500–55502) give false.
                return this == Blocks.shang_futures || this == Blocks.da_shang_futures || this == Blocks.zheng_shang_futures;
            }
        }

		public int CompareTo(Block other)
		{
			// Orders by id ascending, matching the <= and >= operators. Names are ignored, and
			// List.Sort is not stable, so blocks that share an id may come out in either order.
			return this.id.CompareTo(other.id);
		}

		public bool TotalilyEquals(Block other)
		{
			// Stricter than Equals: jalsavan_hs_bk and jalsavan_hszs_bk (both 61478) give false
			// here because their names differ, while show_key is still ignored. It calls Equals on
			// this.name, so this block's name must not be null; a null other.name just yields
			// false.
			return this.id.Equals(other.id) && this.name.Equals(other.name);
		}

		/// <summary>
		/// Compares id only, so jalsavan_hs_bk and jalsavan_hszs_bk (both 61478) are equal, and so are
		/// gn_index_bk and jalsavan_hs_bk_gn (52830), and basic_foregin_exchange and GolbalExrate
		/// (55493).
		/// </summary>
		public bool Equals(Block other)
		{
			return this.id.Equals(other.id);
		}

		/// <summary>
		/// Delegates to the id-only Equals, so == and != never look at name or show_key.
		/// </summary>
		public static bool operator ==(Block lhs, Block rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(Block lhs, Block rhs)
		{
			return !lhs.Equals(rhs);
		}

		/// <summary>
		/// Only &gt;= and &lt;= are defined, which C# requires as a pair; there is no &lt; or &gt;,
		/// so strict comparisons go through CompareTo. Both operators compare raw ids, agreeing
		/// with CompareTo.
		/// </summary>
		public static bool operator >=(Block lhs, Block rhs)
		{
			return lhs.id >= rhs.id;
		}

		public static bool operator <=(Block lhs, Block rhs)
		{
			return lhs.id <= rhs.id;
		}

		/// <summary>
		/// Public and mutable, but the constants in Blocks are static readonly struct fields, so
		/// assigning to Blocks.bad.id does not compile. Changing id on a copy changes that copy's
		/// equality, order and IsBad.
		/// </summary>
		public int id;

		public string name;

		/// <summary>
		/// Empty unless the three-argument constructor supplied it; no comparison member reads it.
		/// </summary>
		public string show_key;
	}

	/// <summary>
	/// All members are static, so the instance constructor creates an object that holds no state of
	/// its own.
	/// </summary>
	public sealed class Blocks
	{
		public Blocks()
		{

		}


		/// <summary>
		/// IsBad compares every Block against this id. No other constant here uses -100.
		/// </summary>
		public static readonly Block bad = new Block(-100, "");

		//! 自选股
		public static readonly Block my_favourite = new Block(-1, "自选股");
		//! 最近浏览
		public static readonly Block my_recent = new Block(-2, "最近浏览");
		//! 关联行业
		public static readonly Block industry_type = new Block(-3, "关联报价");
        //! 市场列表   菜单项的全部品种列表
		public static readonly Block market_type = new Block(-4, "市场列表");
		//! 中港对比
		public static readonly Block china_hongkong_compare = new Block(-5, "中港对比");
		//! 今日关注
		public static readonly Block today_focus_block = new Block(-6, "今日关注");
		//! 近期热点
		public static readonly Block recent_focus_block = new Block(-7, "近期热点");
		//! 策略集锦
		public static readonly Block jgc = new Block(-8, "策略集锦");
        
        //! 本地股票列表
        public static readonly Block local_securities = new Block(-9, "列表");
        //! 本地点券定义的股票列表
        public static readonly Block stock_pool = new Block(-10, "利空股票池");

        public static readonly Block MultitrayStock_pool = new Block(-101, "复牌股票池");
        public static readonly Block AchievementStock_pool = new Block(-102, "业绩预增股票池");
        public static readonly Block iWencai = new Block(-11, "i问财");

        //! AI相似个股
        public static readonly Block ai_similiarty_type = new Block(-12, "AI相似个股");

        //! AI共同板块
        public static readonly Block ai_similarty_belong_block_type = new Block(-13, "共同板块");

        //! 次新股
        public static readonly Block SecondaryStockPool = new Block(-14, "次新股");

        //! 新股发行
        public static readonly Block UnlistedStockPool = new Block(-15, "新股发行");

        //! A股板块
        //! 沪深A股
        public static readonly Block sh_sz_a = new Block(14, "沪深A股");
        //! 沪深B股
        public static readonly Block sh_sz_b = new Block(15, "沪深B股");
        //! 沪市A股
        public static readonly Block sh_a = new Block(21, "沪市A股");
        //! 深市A股
        public static readonly Block sz_a = new Block(27, "深市A股");
        public static readonly Block sh_b = new Block(22, "沪市B股");
        public static readonly Block sz_b = new Block(28, "深市B股");

        public static readonly Block sh_t = new Block(56262, "风险警示");
        public static readonly Block sz_t = new Block(56263, "退市整理");
        

        //! 指数板块
        //! 沪深指数
        public static readonly Block sh_sz_index = new Block(210, "沪深指数");
        public static readonly Block sh_index = new Block(52793, "上证指数");
        public static readonly Block sz_index = new Block(52792, "深圳指数");
        public static readonly Block hk_index = new Block(12, "港指指数");
        public static readonly Block all_usa = new Block(56391, "全部美股");
        public static readonly Block sz_hk = new Block(54047, "深股通");
        public static readonly Block hk_sz = new Block(54045, "港股通(深)");
        public static readonly Block cyb = new Block(53220, "创业板");
        public static readonly Block zxb = new Block(61437, "中小版");

        public static readonly Block jalsavan_hs_bk = new Block(61478, "沪深板块");
        /// <summary>
        /// Same id as jalsavan_hs_bk, so Equals and dictionary lookups treat the two blocks as one.
        /// </summary>
        public static readonly Block jalsavan_hszs_bk = new Block(61478, "同花顺指数");
        public static readonly Block hy_index_bk = new Block(52831, "行业指数");
        public static readonly Block gn_index_bk = new Block(52830, "概念指数");
        public static readonly Block dp_fx_bk = new Block(54152, "大盘风向");
        public static readonly Block dy_index_bk = new Block(57339, "地域指数");
        
        /// <summary>
        /// Same id 52830 as gn_index_bk, so == between them is true. Only TotalilyEquals, which
        /// also compares names, tells them apart.
        /// </summary>
        public static readonly Block jalsavan_hs_bk_gn = new Block(52830, "沪深概念板块");
        public static readonly Block hk_all = new Block(11,"全部港股");
        public static readonly Block sh_through = new Block(55689, "沪股通");
        public static readonly Block hk_through = new Block(55812, "港股通(沪)");

        /// <summary>
        /// 重要指数.
        /// </summary>
        public static readonly Block important_index = new Block(54149, "重要指数");

        /// <summary>
        /// 知名美股.
        /// </summary>
        public static readonly Block famous_usa_stock = new Block(54148, "Product.WellKnownUsa", "知名美股");

        /// <summary>
        /// 沪深封闭式基金.
        /// </summary>
        public static readonly Block sh_sz_close_fund = new Block(6, "沪深封闭式基金");

        /// <summary>
        /// 上海封闭式基金.
        /// </summary>
        public static readonly Block sh_close_fund = new Block(4, "上海封闭基金");

        /// <summary>
        /// 深圳封闭式基金.
        /// </summary>
        public static readonly Block sz_close_fund = new Block(5, "深圳封闭基金");

        /// <summary>
        /// lofs基金
        /// </summary>
        public static readonly Block lofs_fund = new Block(61324, "lofs基金");

        /// <summary>
        /// t_0基金
        /// </summary>
        public static readonly Block t_zero_fund = new Block(55564, "t+0基金");

        /// <summary>
        /// etf基金
        /// </summary>
        public static readonly Block etf_fund = new Block(53235, "etf基金");

        /// <summary>
        /// 分级基金
        /// </summary>
        public static readonly Block classification_fund = new Block(55313, "分级基金");

        /// <summary>
        /// 基本汇率.
        /// </summary>
        public static readonly Block basic_foregin_exchange = new Block(55493, "基本汇率");
        /// <summary>
        /// 金交所.
        /// </summary>
        public static readonly Block shanghai_gold_exchange = new Block(54145, "金交所");
        
        //! 期货
        public static readonly Block index_futures = new Block(56158, "股指期货");
        public static readonly Block country_futures = new Block(56159, "国债期货");

        //! 期货夜盘
        public static readonly Block shang_night = new Block(55502, "上期夜盘");
        public static readonly Block da_shang_night = new Block(55501, "大商夜盘");
        public static readonly Block zheng_shang_night = new Block(55500, "郑商夜盘");

        /// <summary>
        /// 外盘期货连续.
        /// </summary>
        public static readonly Block foreign_futures = new Block(57300, "外盘期货连续");

        //! 期货
        //! 上期所
        public static readonly Block shang_futures = new Block(54156, "上期所");
        //! 大商所
        public static readonly Block da_shang_futures = new Block(54155, "大商所");
        //! 郑商所
        public static readonly Block zheng_shang_futures = new Block(54154, "郑商所");
        //! 金融期货
        public static readonly Block jinrong_futures = new Block(54153, "金融期货");

        //! 全球指数...
        public static readonly Block GolbalExrate = new Block(55493, "Common.Rate", "汇率");
        /// <summary>
        /// Like GolbalExrate above, these global blocks use the three-argument constructor, so
        /// their show_key holds the given key. Blocks built with two arguments keep an empty
        /// show_key.
        /// </summary>
        public static readonly Block GolbalUsa = new Block(57298, "Common.Usa", "美洲");
        public static readonly Block GolbalAsia = new Block(61159, "Common.Asia", "亚太");
        public static readonly Block GolbalEurope = new Block(57297, "Common.Europe", "欧非中东");
        public static readonly Block GolbalShangping = new Block(57296, "Common.Shangping", "商品");
        public static readonly Block GolbalBigChina = new Block(57299, "Common.BigChina", "大中华");

        #region 地区板块
        /// <summary>
        /// A public static List, not readonly, so any code can add, remove or replace entries.
        /// Entries are not in id order: 74 follows 84, and 78, 79, 98 and 99 come last, so sort
        /// with CompareTo if order matters. All ids lie in 72–106, outside both isBlockStockId
        /// ranges.
        /// </summary>
        public static List<Block> region_stocks_list = new List<Block>
        {
			new Block(72, "安徽"), new Block(73, "北京"), new Block(75, "福建"), new Block(76, "甘肃"), new Block(80, "广西"), new Block(81, "贵州"), new Block(82, "海南"),
			new Block(83, "河北"), new Block(84, "河南"), new Block(74, "黑龙江"), new Block(85, "湖北"), new Block(86, "湖南"), new Block(87, "吉林"), new Block(88, "江苏"), new Block(89, "江西"),
            new Block(90, "辽宁"), new Block(91, "内蒙古"), new Block(92, "宁夏"), new Block(93, "青海"), new Block(94, "山东"), new Block(95, "山西"), new Block(96, "陕西"), new Block(100, "四川"),
			new Block(101, "天津"), new Block(102, "西藏"), new Block(103, "新疆"), new Block(104, "云南"), new Block(105, "浙江"), new Block(106, "重庆"),
            new Block(78,"深圳"),new Block(79,"广东其它"),new Block(98,"浦东"),new Block(99,"上海其它")
		};

        #endregion

        #region 行业板块
        /// <summary>
        /// Ids mostly descend from 57294 to 57229, except that 57283 precedes 57284 and 55602 is
        /// appended at the end. Like the other lists, it is mutable and shared.
        /// </summary>
        public static List<Block> Industry_stocks_list = new List<Block>
        {  new Block(57294,"种植业与林业"),new Block(57292,"养殖业"),new Block(57291,"农产品加工"),new Block(57290,"农业服务"),new Block(57289,"煤炭开采"),new Block(57288,"石油矿业开采"),
           new Block(57287,"采掘服务"),new Block(57286,"基础化学"),new Block(57285,"化学制品"),new Block(57283,"化工新材料"),new Block(57284,"化工合成材料"),new Block(57282,"钢铁"),
           new Block(57281,"有色冶炼加工"),new Block(57280,"新材料"),new Block(57279,"建筑材料"),new Block(57278,"建筑装饰"),new Block(57277,"通用设备"),new Block(57276,"专用设备"),
           new Block(57275,"仪器仪表"),new Block(57274,"电气设备"),new Block(57273,"半导体及元件"),new Block(57272,"光学光电子"),new Block(57271,"其他电子"),new Block(57270,"电子制造"),
           new Block(57269,"汽车整车"),new Block(57268,"汽车零部件"),new Block(57267,"非汽车交运"),new Block(57266,"交运设备服务"),new Block(57265,"通信设备"),new Block(57264,"计算机设备"),
           new Block(57263,"白色家电"),new Block(57262,"视听器材"),new Block(57261,"饮料制造"),new Block(57260,"食品加工制造"),new Block(57259,"纺织制造"),new Block(57258,"服装家纺"),
           new Block(57257,"造纸"),new Block(57256,"包装印刷"),new Block(57255,"家用轻工"),new Block(57254,"化学制药"),new Block(57253,"中药"),new Block(57252,"生物制品"),
           new Block(57251,"医药商业"),new Block(57250,"医疗器械服务"),new Block(57249,"电力"),new Block(57248,"燃气水务"),new Block(57247,"环保工程"),new Block(57246,"港口航运"),
           new Block(57245,"公路铁路运输"),new Block(57244,"公交"),new Block(57243,"机场航运"),new Block(57242,"物流"),new Block(57241,"房地产开发"),new Block(57240,"园区开发"),
           new Block(57239,"银行"),new Block(57238,"保险及其他"),new Block(57237,"证券"),new Block(57236,"零售"),new Block(57235,"贸易"),new Block(57234,"景点及旅游"),
           new Block(57233,"酒店及餐饮"),new Block(57232,"通信服务"),new Block(57231,"计算机应用"),new Block(57230,"传媒"),new Block(57229,"综合"), new Block(55602, "国防军工")

        };

        #endregion

        #region 概念版块
        /// <summary>
        /// Ids are in no particular order and range from small values such as 64 and 179 up to
        /// 61309. Equality is by id, so Contains and IndexOf on this list match any Block with the
        /// same id, whatever its name.
        /// </summary>
        public static List<Block> Idea_stocks_list = new List<Block>
        {    
           new Block(56423,"3D打印"),new Block(56366,"4G"),new Block(56008,"O2O概念"),new Block(54807,"OLED"),new Block(55824,"P2P概念"),
            new Block(56255,"PM2.5"),new Block(55322,"PPP概念"),new Block(55429,"ST板块"),new Block(55612,"广东自贸区"),
            new Block(54053,"万达私有化"),new Block(53969,"微信小程序"),new Block(54057,"网约车"),new Block(53934,"王者荣耀"),
            new Block(53928,"白马股"),new Block(54044,"股权转让"),new Block(53972,"共享单车"),new Block(54516,"军民融合"),
            new Block(56345,"家用电器"),new Block(55086,"可燃冰"),new Block(53935,"MSCI概念"),new Block(54051,"蚂蚁金服概念"),
            new Block(54232,"区块链"),new Block(53941,"特色小镇"),new Block(53959,"雄安新区"),new Block(54540,"消费金融"),
            new Block(56084,"芯片替代"),new Block(53246,"医疗改革"),new Block(54341,"摘帽"),new Block(54320,"租售同权"),
            new Block(54231,"债转股"),new Block(55029,"中字头股票"),new Block(56050,"京津冀一体化"),new Block(55634,"西安自贸区"),
            new Block(52804,"新疆振兴"),new Block(56047,"粤港澳自贸区"),new Block(55320,"振兴东北"),new Block(55887,"中韩自贸区"),
            new Block(56035,"白酒"),new Block(56336,"草甘膦"),new Block(56021,"电子信息"),new Block(55831,"分散染料"),new Block(55524,"航运"),
            new Block(56176,"乳业"),new Block(56352,"碳纤维"),new Block(55913,"钛白粉"),new Block(56243,"创投"),new Block(55323,"地下管网"),
            new Block(55889,"电力改革"),new Block(55527,"东盟自贸区"),new Block(55708,"福建自贸区"),new Block(56349,"高端装备"),new Block(56009,"高铁"),
            new Block(55325,"高校"),new Block(55506,"供应链金融"),new Block(56360,"固废处理"),new Block(56028,"光伏概念"),
            new Block(55915,"国产软件"),new Block(54567,"互联网+"),new Block(56127,"互联网彩票"),new Block(56040,"沪港通概念"),new Block(55483,"集成电路"),
            new Block(55265,"健康中国"),new Block(61263,"节能环保"),new Block(56460,"金改"),new Block(56206,"金融IC"),new Block(61264,"军工"),new Block(56380,"宽带中国"),
            new Block(55819,"两桶油改革"),new Block(56397,"美丽中国"),new Block(56124,"民营医院"),new Block(56132,"民营银行"),
            new Block(55476,"能源互联网"),new Block(55610,"农村电商"),new Block(55633,"农机"),new Block(55630,"农业现代化"),new Block(52820,"融资融券"),
            new Block(56121,"上海国资改革"),new Block(56170,"上海自贸区"),new Block(55315,"深港通"),new Block(55317,"深圳国资改革"),new Block(56216,"生态农业"),
            new Block(179,"生物医药"),new Block(52768,"水利"),new Block(56301,"特钢"),new Block(55759,"体育产业"),new Block(56130,"天津自贸区"),
            new Block(56091,"通用航空"),new Block(56207,"土地流转"),new Block(56359,"脱硫脱硝"),new Block(56200,"网络安全"),new Block(56374,"文化传媒"),
            new Block(56363,"污水处理"),new Block(52939,"物联网"),new Block(56026,"新材料概念"),new Block(61309,"新能源"),new Block(55885,"央企国资改革"),
            new Block(56036,"养老概念"),new Block(56122,"一带一路"),new Block(55545,"医药电商"),new Block(55534,"移动互联网"),new Block(56119,"油品改革"),new Block(55532,"油品升级"),
            new Block(52766,"云计算"),new Block(55891,"职业教育"),new Block(56417,"智慧城市"),
            new Block(53222,"智能电网"),new Block(56339,"智能医疗"),new Block(56203,"足球概念"),new Block(53228,"锂电池"),
            new Block(55810,"阿里巴巴概念"),new Block(56286,"安防"),new Block(56061,"超导"),new Block(55531,"车联网"),new Block(56180,"充电桩"),new Block(55916,"大飞机"),
            new Block(56303,"大数据"),new Block(56165,"电子发票"),new Block(54329,"电子竞技"),new Block(56283,"电子商务"),
            new Block(55611,"二维码识别"),new Block(55639,"工业4.0"),new Block(56202,"互联网金融"),new Block(55911,"基因测序"),
            new Block(56287,"机器人概念"),new Block(56237,"建筑节能"),new Block(56291,"节能照明"),new Block(55813,"跨境电商"),new Block(56085,"蓝宝石"),
            new Block(56088,"冷链物流"),new Block(55001,"量子通信"),new Block(56045,"马云概念"),new Block(56422,"苹果概念"),new Block(56015,"汽车电子"),new Block(54317,"人工智能"),
            new Block(56201,"手机游戏"),new Block(56348,"特高压"),new Block(56172,"特斯拉"),new Block(55830,"网络游戏"),new Block(56334,"卫星导航"),new Block(56007,"无人机"),
            new Block(54736,"无人驾驶"),new Block(56120,"物流电商平台"),new Block(56358,"新能源汽车"),new Block(55163,"虚拟现实"),new Block(56018,"医疗器械"),new Block(52825,"移动支付"),
            new Block(56164,"在线教育"),new Block(56128,"在线旅游"),new Block(56204,"智能穿戴"),new Block(56162,"智能家居"),new Block(53241,"高送转"),new Block(55890,"举牌"),new Block(56131,"期货概念"),
            new Block(55906,"首发新股"),new Block(64,"新股与次新股"),new Block(52789,"新三板"),new Block(56219,"转融券标的"),new Block(55635,"参股金融"),
            new Block(55638,"参股券商"),new Block(56218,"迪士尼"),new Block(56092,"二胎概念"),new Block(55303,"杭州亚运会"),new Block(56063,"禽流感"),new Block(56343,"食品安全"),new Block(56062,"尾气治理"),
            new Block(55430,"证金持股"),new Block(52769,"猪肉"),new Block(53231,"风电"),new Block(56010,"氟化工"),new Block(56335,"海工装备"),new Block(53230,"核电"),
            new Block(52892,"黄金"),new Block(56333,"煤化工"),new Block(53229,"生物质能"),new Block(52788,"石墨烯"),new Block(53232,"太阳能"),new Block(56384,"天然气"),
            new Block(61258,"稀缺资源"),new Block(52814,"稀土永磁"),new Block(56011,"小金属"),new Block(56426,"页岩气")
        };

        #endregion

        #region 指数标的股成份股
        /// <summary>
        /// Mixes small ids (199, 203, 204, 205) with five-digit ones. index_stock (198) is declared
        /// separately and is not part of this list.
        /// </summary>
        public static List<Block> index_stocks_list = new List<Block>
        {    
           new Block(52858,"超大盘"),new Block(52817,"创业板指数"),new Block(52848,"地产指数"),new Block(52850,"工业指数"),new Block(52847,"公用指数"),new Block(61322,"沪深300样本股"),
            new Block(52852,"沪企债30"),new Block(199,"深成指成份股"),new Block(205,"深证100成份股"),new Block(52849,"商业指数"),new Block(204,"上证180成份股"),
            new Block(203,"上证50样本股"),new Block(52857,"上证中盘"),new Block(52854,"上证小盘"),new Block(52856,"上证中小"),new Block(52853,"上证全指"),
            new Block(52845,"上证红利指数"),new Block(52791,"中小板指数"),new Block(52846,"中型综指"),new Block(55442,"中证500成份股"),new Block(52851,"综合指数")
        };

        #endregion

        #region 同花顺指数板块
        /// <summary>
        /// Pairs a Security with a display name through settable properties, and serves as the
        /// element type of jalsavan_zs.
        /// </summary>
        public class StockWithName { 
            public Security security { get; set; }
            public string name { get; set; } }
        /// <summary>
        /// Starts empty, and nothing in this file adds to it, so readers see no entries until other
        /// code fills it.
        /// </summary>
        public static List<StockWithName> jalsavan_zs = new List<StockWithName>() {
            
};

        #endregion

        #region 债券
        //扩展债券
        public static readonly Block hushen_bonds = new Block(16, "沪深债券");
        public static readonly Block shangzheng_bonds = new Block(52747, "上证债券");
        public static readonly Block shenzhen_bonds = new Block(52746, "深证债券");
        public static readonly Block huigou_bonds = new Block(61302, "回购");
        public static readonly Block guo_bonds = new Block(52759, "国债");
        public static readonly Block tie_bonds = new Block(52753, "贴债");
        public static readonly Block difang_bonds = new Block(52758, "地方债");
        public static readonly Block qiye_bonds = new Block(52757, "企业债");
        public static readonly Block kezhuan_bonds = new Block(52756, "可转债");
        public static readonly Block xiaogongmu_bonds = new Block(55508, "小公募");
        #endregion

        #region 新三板
        // 基础层
        public static readonly Block JiChu_three = new Block(54322, "基础层");

        // 创新层
        public static readonly Block ChuangRentetia_three = new Block(54323, "创新层");

        // 做市转让
        public static readonly Block ZhuoShiZhuanRang_three = new Block(55823, "做市转让");

        // 协议转让
        public static readonly Block XieYiZhuangRang_three = new Block(55822, "协议转让");

        // 优先股
        public static readonly Block YouXianGu_three = new Block(55707, "优先股");

        // 首日挂牌
        public static readonly Block ShouRiGuaPai_three = new Block(55874, "首日挂牌");

        // A股退市
        public static readonly Block AQuit_three = new Block(56055, "A股退市");

        // B股退市
        public static readonly Block BQuit_three = new Block(56054, "B股退市");
        
        //! 新三板指数
        public static readonly Block new_three_board_index = new Block(55540, "新三板指数");

        //! 所有股份转让
        public static readonly Block SuoYouGuFenZhuanRang_three = new Block(56057, "所有股份转让");

        #endregion

        #region 外盘期货
        public static readonly Block NewYork_Nymex = new Block(52778, "纽约NYMEX");
        public static readonly Block NewYork_Comex = new Block(52777, "纽约COMEX");
        public static readonly Block Chicago_Cbot = new Block(52775, "芝加哥CBOT");
        public static readonly Block London_Ice = new Block(52774, "伦敦ICE");
        public static readonly Block NewYork_Ice = new Block(54242, "纽约ICE");
        public static readonly Block Singapore_Sgx = new Block(55547, "新加坡SGX");
        public static readonly Block Malaysia_Bmd = new Block(55485, "马来西亚BMD");
        public static readonly Block London_Lme = new Block(52761, "伦敦LME");
        #endregion

        #region 美股
        //! 标普成份股
        public static readonly Block UsaBPCFG = new Block(55722, "Common.UsaBPCFG", "标普成份股");
        //! 道指成份股
        public static readonly Block UsaDZCFG = new Block(55720, "Common.UsaDZCFG", "道指成份股");
        //! 纳指成份股
        public static readonly Block UsaNZCFG = new Block(55721, "Common.UsaNZCFG", "纳指成份股");
        //! 中概股
        public static readonly Block UsaZGG = new Block(56051, "Common.UsaZGG", "中概股");
        //! ETF
        public static readonly Block UsaETF = new Block(54163, "Common.UsaETF", "ETF");
        #endregion

        public static readonly Block index_stock = new Block(198, "指标股");

        #region 板块显示
        //! 系统板块
        public static readonly List<Block> SystemBlockList = new List<Block>
        {
            new Block(35, "板块1"), new Block(36, "板块2"), new Block(37, "板块3"), new Block(38, "板块4"), new Block(39, "板块5"),
			new Block(40, "板块6"), new Block(41, "板块7"), new Block(42, "板块8"), new Block(232, "板块9"), new Block(233, "板块10"), new Block(234, "板块11"), new Block(235, "板块12"),
			new Block(236, "板块13"), new Block(237, "板块14"), new Block(238, "板块15"), new Block(239, "板块16"), new Block(240, "板块17"), new Block(241, "板块18"), new Block(242, "板块19"),
			new Block(243, "板块20"), new Block(244, "板块21"), new Block(245, "板块22"), new Block(246, "板块23"), new Block(247, "板块24"), new Block(248, "板块25"), new Block(249, "板块26"),
			new Block(250, "板块27"), new Block(251, "板块28"), new Block(252, "板块29"), new Block(253, "板块30"), new Block(254, "板块31"), new Block(255, "板块32"), new Block(256, "板块33"),
			new Block(257, "板块34"), new Block(258, "板块35"), new Block(259, "板块36"), new Block(260, "板块37"), new Block(261, "板块38"), new Block(262, "板块39"), new Block(263, "板块40"),
			new Block(264, "板块41")
        };
        /// <summary>
        /// Holds only the first eight system blocks, ids 35–42, each mapped to a string 16 above
        /// its id (35 → "51", 42 → "58"). Ids 232–264 from SystemBlockList have no entry, so the
        /// indexer throws KeyNotFoundException for them and TryGetValue returns false. The field is
        /// readonly, but the dictionary itself can still be changed.
        /// </summary>
        public static readonly Dictionary<Block, string> SystemBlockDic = new Dictionary<Block, string> 
        {
            
            {new Block(35,"板块1"),"51"},{new Block(36,"板块2"),"52"},{new Block(37,"板块3"),"53"},{new Block(38,"板块4"),"54"},{new Block(39,"板块5"),"55"} ,
            {new Block(40,"板块6"),"56"},{new Block(41,"板块7"),"57"},{new Block(42,"板块8"),"58"} 
        };
        #endregion
    }

    /// <summary>
    /// Static helpers and shared tables that relate a Security, Block or Market to decimal counts,
    /// futures membership and page_type values.
    /// </summary>
    public static class collection_profile
    {
        /// <summary>
        /// Two-stage lookup: a letter-prefix match in the market's code_decimal table wins;
        /// otherwise the per-market default from get_default_decimal applies.
        /// </summary>
        public static uint GetCodeDecimal(Security _security, MarketProfile def)
        {
            
            string _str_code = _security.code.ToString();
            // Matches only the leading run of ASCII letters. "AG1912" yields "AG", while "600000"
            // or "1AB" yields no match and goes straight to the default.
            Regex rx = new Regex(@"^[A-Za-z]+");
            Match _m = rx.Match(_str_code);
            // Read before the prefix test, so this lookup happens on every call, including for
            // codes that start with a digit.
            var curPriceDecimal = defaults_special_decimal.code_decimal[_security.market];
            if (_m.Success == true)
            {
                // Returns on the first key that the upper-cased prefix starts with, so with
                // overlapping keys the enumeration order decides: for prefix "AG", a key "A"
                // enumerated before "AG" wins. Only the code side is upper-cased, so keys with
                // lower-case letters never match.
                foreach(var pair in curPriceDecimal)
                {
                    if(_m.Value.ToUpper().StartsWith(pair.Key))
                    {
                        return pair.Value;
                    }
                }
                // Letters were found but no key matched them, so the market default applies.
                return get_default_decimal(_security);
            }
            else
                return get_default_decimal(_security);
        }

        /// <summary>
        /// Returns the market's entry in price_decimal, or 0 when the market has no entry. Callers
        /// therefore cannot tell a missing market from one configured with 0 decimals.
        /// </summary>
        public static uint get_default_decimal(Security _security)
        {
            if(defaults_special_decimal.price_decimal.ContainsKey(_security.market) == false )
            {
                return 0;
            }
            return defaults_special_decimal.price_decimal[_security.market];
        }

        //!< 大盘风向标成员.
        public static List<Security> dp_fx_security = new List<Security>();

        /// <summary>
        /// Only Blocks.country_futures is tested, matched by id through ==. The regex ^T.* is a
        /// case-sensitive prefix check: "T2406" and "TF2406" give true, while "IF2406" and "t2406"
        /// give false. Any other block, including index_futures, always gives false.
        /// </summary>
        public static bool is_security_belong_future(Security _security, Block _block_id)
        {
            string _code = _security.code.ToString();

            if (_block_id == Blocks.country_futures)
            {
                if (!Regex.IsMatch(_code, "^T.*"))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// lofs_fund and t_zero_fund share one page type. Blocks absent from the map, such as
        /// sh_close_fund or sz_close_fund, have no entry.
        /// </summary>
        public static Dictionary<Block, page_type> block_page_type = new Dictionary<Block, page_type>() { 
            {Blocks.sh_sz_close_fund, page_type.sh_sz_close_fund_type},
            {Blocks.lofs_fund, page_type.t_zeroor_lofts_fund_type},
            {Blocks.t_zero_fund, page_type.t_zeroor_lofts_fund_type},
            {Blocks.etf_fund, page_type.etf_fund_type},
            {Blocks.classification_fund, page_type.classification_fund_type},
        };


        /// <summary>
        /// All three fund markets map to the same page type as sh_sz_close_fund in block_page_type,
        /// so a fund reached by market or by that block gets one page type.
        /// </summary>
        public static Dictionary<Market, page_type> market_page_type = new Dictionary<Market, page_type>()
        { 
            {Markets.ShanghaiFund, page_type.sh_sz_close_fund_type},
            {Markets.ShenzhenFund, page_type.sh_sz_close_fund_type},
            {Markets.HongkongFund, page_type.sh_sz_close_fund_type},
        };
    }
}
