/*
 * Holds the numeric constants used to parse market data packets, with small static helpers that
 * apply them. Packet ids split into a 16-bit id part and a 16-bit sequence part. Field ids split
 * into item, type, user-define, extension, instrument and mark bit groups. The SM_ constants give
 * item numbers whose ranges SF_ISHQ and SF_ISFINANCE test. Besides pure bit helpers on their
 * arguments, it declares two native entry points and a pointer-based check for fields filled with
 * 0xFF.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Weldalio.Core.Protocols
{
	/// <summary>
	/// 行情数据包解析的常量等
	/// </summary>
	public class HdV1Const
	{
		//-------------- UltimateID Const --------------
		//最终包个包的ID校验
		public const uint UTID_IDMASK = 0xFFFF0000;
		/// <summary>
		/// A packet id keeps its id in the high 16 bits and its sequence in the low 16. UTID_GROW
		/// and UTID_STOCKNAME both equal 1 &lt;&lt; 16, one step of the id part.
		/// </summary>
		public const uint UTID_SEQMASK = 0xFFFF;
		public const uint UTID_GROW = 0x10000;
		public const uint UTID_STOCKNAME = 0x10000;
		public const uint UTID_LASTMASK = 0x0FFF;
		public const uint UTID_REALID_MASK = 0x0FFF0000;
		public const uint UTID_ID_OPSMASK = 0xF0000000;
		public const uint UTID_ID_SAVE = 0x10000000;

		/// <summary>
		/// 0x00020007 gives id 0x00020000 here and sequence 7 from UTID_SEQ.
		/// </summary>
		public static uint UTID_ID(uint x)
		{
			return (x & UTID_IDMASK);
		}
		public static uint UTID_SEQ(uint x)
		{
			return (x & UTID_SEQMASK);
		}
		/// <summary>
		/// A packet counts as last when its low 12 bits are all ones, so 0x00010FFF is last and
		/// 0x00010FFE is not. Bits 12 to 15 of the sequence are not examined.
		/// </summary>
		public static bool IS_LAST_PACKET(uint x)
		{
			return ((x & UTID_LASTMASK) == UTID_LASTMASK);
		}

		/// <summary>
		/// Takes bits 12 to 15 of y as a count and is true when x is at least that count. For y =
		/// 0x3000 the count is 3, so x = 2 gives false and x = 3 gives true.
		/// </summary>
		public static bool IS_SAME_PACKET(uint x, uint y)
		{
			return (x >= ((y & 0xF000) >> 12));
		}
		
		/// <summary>
		/// Keeps bits 16 to 27, the id without the top four bits covered by UTID_ID_OPSMASK such as
		/// UTID_ID_SAVE, so 0x10020000 gives 0x00020000.
		/// </summary>
		public static uint UTID_REALID(uint x)
		{
			return (x & UTID_REALID_MASK);
		}

		/// <summary>
		/// The low 13 bits of a period word carry data and UT_EXTRA_PERIOD covers the three bits
		/// above them, so 0xE005 gives 5.
		/// </summary>
		public static int UT_DATA(ushort x)
		{
			return (x & 0x1FFF);
		}
		//-------------- HQFileReader Option --------------
		//高速行情库存贮包标志
		public const uint HF_FILE_OPTIONS = 0xFF000000;
		/// <summary>
		/// The HF_ options each take one bit of the top byte masked by HF_FILE_OPTIONS, so they can
		/// be ORed together in one word.
		/// </summary>
		public const uint HF_WRITE_OVERLAP = 0x10000000;
		public const uint HF_WRITE_SHOUPAN = 0x20000000;
		public const uint HF_READ_NOINDEX = 0x40000000;
		public const uint HF_READ_NONAME = 0x80000000;
		public const uint HF_LEVEL2_PUSH = 0x01000000;

		public const ushort COL_NODEL = 1;				//不可清除，相当于系统色区的颜色
		public const ushort COL_DATATYPE = 2;
		/// <summary>
		/// HFF_ values are distinct powers of two, so several can be combined in one flag word.
		/// </summary>
		public const ushort HFF_DWORD = 1;					//写文件时保存成long类型
		public const ushort HFF_INDEX = 2;					//需要写INDEX
		public const ushort HFF_HD31 = 4;					//写HD31文件
		//--------------- HD 版本 --------
		public const string HDVER_1 = "hd1.";
		public const string HDVER_10 = "hd1.0";
		public const string HDVER_11 = "hd1.1";
		public const string HDVER_12 = "hd1.2";
		public const string HDVER_13 = "hd1.3";
		public const string HDVER_20 = "hd2.0";
		public const string HDVER_3 = "hd3.";
		public const string HDVER_30 = "hd3.0";
		public const string HDVER_31 = "hd3.1";
		public const string HDVER_33 = "hd3.3";
		public const string HDVER_4 = "hd4.";
		public const string HDVER_40 = "hd4.0";
		public const string HDVER_41 = "hd4.1";
		public const string HDVER_50 = "hd5.0";
		public const string HDVER_51 = "hd5.1";
		public const string HDVER_52 = "hd5.2";


		//-------- 数据结构字段值 --------
		//历史数据类型
		public const byte HXFD_TIMELONG = 0x01;	//HXTIME格式的时间，使用函数HexinTimeToUnixDateTime做转换

		// 数据包时间字段
		public const ushort UT_NONE_PERIOD = 0xFFFF;

		/// <summary>
		/// Within a 16-bit word this is the complement of the 13-bit mask in UT_DATA, so these
		/// three bits never overlap the data bits.
		/// </summary>
		public const ushort UT_EXTRA_PERIOD = 0xE000;


		
		/// <summary>
		/// Puts the low 16 bits of a in the low half and the low 16 bits of b in the high half, so
		/// MakeLong(0x1234, 0x5678) is 0x56781234. When b has bit 15 set, the shift lands in the
		/// int sign bit and the result is negative.
		/// </summary>
		public static int MakeLong(int a, int b)
		{
			return (UInt16)((a) & 0xffff) | ((UInt16)((b) & 0xffff) << 16);
		}

		//--------- FuncCode -------
		// 推送
		public const ushort HQFD_TIMELONG	= 0x10;		//UNIXTIME格式的时间
		
		public const ushort ULTIMATEDATA	= 0x1600;		//最终数据包
		public const ushort UL_LOGOUT		= 0x1601;	//用户退出
		public const ushort UL_MSGDATA	= 0x1602;		//运行文字

		//--------- Ultimate Data Packet Type -------
		public const ushort UT_EVERYTIME_DATA		= 0x1;		//实时数据包
		public const ushort UT_EVERYTIME_TEXT		= 0x2;		//变动的字符串数据包
		public const ushort UT_EVERYTIME_INFO		= 0x3;		//变动的信息说明数据包
		public const ushort UT_EVERYTIME_PACK_TIME		= 0x5;		//信息中打包时间

		//---------------------------------------//
		//      Hq Server and Screen Field       //
		//---------------------------------------//
		//-------------------- Bit Mask. New SoftFlag definition. --------------------
		//不分市场唯一识别一个品种，市场内唯一至少低32位
		public const uint SF_INST_MASK = 0x1FC00000;	  //市场ID + Exchnage + ID
		/// <summary>
		/// In a field id, bits 12 to 14 hold the type, bit 15 the user-define flag, bits 16 to 21
		/// the extension, bits 22 to 28 the instrument and bits 29 to 31 the marks. SF_ITEM_MASK
		/// clears only the type bits.
		/// </summary>
		public const uint SF_EXT_MASK = 0x3F0000;		  //扩展位，一个品种可有不同扩展 
		public const uint SF_USERDEFINE = 0x8000	;		  //简单指标
		public const uint SF_ITEM_MASK = 0xFFFF8FFF	;
		public const uint SF_TYPE_MASK = 0x7000	;		  //字段类型（使用HXFD_DWORD等ByteOrder格式标识符而不使用SF_LONG）
		public const uint SF_MARK_MASK = 0xE0000000	;	  //标志位
		public const uint SF_MARK_SIGN = 0x80000000	;	  //数据正删标志
		public const uint SF_MARK_SELECT = 0x40000000	;	//是否在选股结果中
		public const uint SF_MARK_TEMP = 0x20000000	  ; 	//是否为临时码表中的股票

		//为HQBedrockServer之市场品种内客户端序列号订制
		public const uint SF_INST_BEGIN = 0x400000;
		/// <summary>
		/// SF_INST_BEGIN is 1 &lt;&lt; SF_INST_POS, the lowest bit of SF_INST_MASK, so instrument n
		/// is stored as n &lt;&lt; 22 and the seven bits hold 0 to 127.
		/// </summary>
		public const uint SF_INST_POS = 22;
		//------ Extra Control -------
		public const uint SF_MAX_EXT = 0x3F;
		//------ Lodger Type -------
		public const ushort DTE_CHAR	= 0x1000;
		/// <summary>
		/// DTE_ codes use the same bits 12 to 14 as SF_TYPE_MASK, so SF_TYPE(x) compares to them
		/// directly. DTE_HXLONG64 is 0, meaning no type bits set, and DTE_DATETIME and DTE_TIMELONG
		/// share 0x4000 and cannot be told apart.
		/// </summary>
		public const ushort DTE_STRING = 0x2000;
		public const ushort DTE_LONG	  = 0x3000;
		public const ushort DTE_DATETIME= 0x4000;
		public const ushort DTE_TIMELONG= 0x4000;
		
		public const ushort DTE_DOUBLE = 0x5000;
		public const ushort DTE_MEMO = 0x6000;
		public const ushort DTE_HXLONG = 0x7000;
		public const ushort DTE_HXLONG64 = 0x0000;
		
		//字段类型
		public const ushort SF_DOUBLE		    = 0x5000;
		/// <summary>
		/// Each SF_ type equals the DTE_ code of the same name.
		/// </summary>
		public const ushort SF_LONG	  = 0x3000;
		public const ushort SF_STRING	   = 0x2000;
		public const ushort SF_CHAR	 = 0x1000;
		public const ushort SF_DATETIME	= 0x4000;
		public const ushort SF_MEMO	   = 0x6000;
	
		/// <summary>
		/// Keeps bits 0 to 21 and bit 30. Item, type, user-define and extension survive together
		/// with the select mark, while the instrument bits and the sign and temp marks are cleared.
		/// </summary>
		public static uint SF_BASEID(uint x)
		{
			return (x & 0x403FFFFF);
		}
		/// <summary>
		/// Sets every instrument bit rather than a particular instrument, so bits 22 to 28 of the
		/// result are always 0x7F.
		/// </summary>
		public static uint SF_DRAWID(uint x)
		{
			return (x | SF_INST_MASK);
		}
		/// <summary>
		/// SF_ISUSERDEFINE, SF_ISSIGN and SF_ISEXT return the masked bits rather than a bool, so
		/// non-zero means set. SF_ISEXT's result is the extension still shifted left by 16.
		/// </summary>
		public static uint SF_ISUSERDEFINE(uint x)
		{
			return (x & SF_USERDEFINE);
		}
		public static uint SF_ISSIGN(uint x)	//数据正删标志
		{
			return (x & SF_MARK_SIGN);
		}
		public static uint SF_ISEXT(uint x)
		{
			return (x & SF_EXT_MASK);
		}
		/// <summary>
		/// pos counts from 0 at the lowest bit, so IsSetFlag(0x8000, 15) is true.
		/// </summary>
		public static bool IsSetFlag(UInt32 x, int pos)
		{
			return (x & (1 << pos)) != 0;
		}
		public static uint SF_ITEM(uint x)
		{
			return (x & SF_ITEM_MASK);
		}
		/// <summary>
		/// The result is one of the type codes 0x0000 to 0x7000 in steps of 0x1000.
		/// </summary>
		public static ushort SF_TYPE(uint x)
		{
			return (ushort)(x & SF_TYPE_MASK);
		}

		public static uint SF_INST(uint x)
		{
			return (x & SF_INST_MASK);
		}
		/// <summary>
		/// Clears bits 12 to 15. This leaves the item number together with any extension,
		/// instrument and mark bits, which then take part in the range tests below.
		/// </summary>
		public static uint SF_GETTYPE(uint x)
		{
			return (HdV1Const.SF_ITEM(x) & ~SF_USERDEFINE);
		}
		/// <summary>
		/// For a uint the lower test always holds, so only SF_GETTYPE(x) &lt; 300 decides.
		/// 0x0000800A gives 10 and returns true, while the same item with extension 1, 0x0001000A,
		/// gives 65546 and returns false.
		/// </summary>
		public static bool SF_ISHQ(uint x)
		{
			return (SF_GETTYPE(x) >= 0 && SF_GETTYPE(x) < SM_HQ_END);
		}
		/// <summary>
		/// SM_HQ_LISTDATE (1603) gives 1603, which lies between 301 and 2100, so it counts here and
		/// not in SF_ISHQ.
		/// </summary>
		public static bool SF_ISFINANCE(uint x)
		{
			return (SF_GETTYPE(x) >= SM_FD_BEGIN && SF_GETTYPE(x) < SM_FD_END);
		}

		/// <summary>
		/// Reports whether the field's leading bytes are all 0xFF. At most 16 bytes are checked, so
		/// a 20-byte field with 16 leading 0xFF bytes counts as null. A null pointer or a length of
		/// 0 or less returns false.
		/// </summary>
		public static unsafe bool IsFieldNull(void* pField, int lFieLen)
		{
			if (pField == null || lFieLen <= 0)
			{
				return false;
			}
			byte[] nullBytes = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
			int count = Math.Min(nullBytes.Length, lFieLen);
			byte* pData = (byte*)pField;
			for (int i = 0; i < count; i++)
			{
				if (pData[i] != nullBytes[i])
				{
					return false;
				}
			}
			return true;
		}

		//解压函数
		[DllImport("lzp1_l.dll", EntryPoint = "Unzip2", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe uint Unzip2(byte* inFile, uint sizes, byte** outpt);

		/// <summary>
		/// Like Unzip2, this binds to lzp1_l.dll with the C calling convention and is resolved on
		/// its first call, which throws DllNotFoundException if the library cannot be loaded. Both
		/// take raw pointers, so callers need an unsafe context.
		/// </summary>
		[DllImport("lzp1_l.dll", EntryPoint = "FreeMiddle", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void FreeMiddle(byte** psz);
		


		//===================================================================
		//
		// 	客户端行情主推码表 & 全局公共指标名字字段
		//
		//===================================================================
		public const double PI = 3.14159265358979323846;
		/// <summary>
		/// In the SM_ item numbers, values below SM_HQ_END are quote fields for SF_ISHQ, and 301 to
		/// 2100 are finance fields. Several names share a value, and C# rejects duplicate values as
		/// case labels in one switch.
		/// </summary>
		public const ushort SM_HQ_BEGIN = 0;//股票行情字段定义的范围
		public const uint SM_HQ_TIME = 1;//行情现价时间
		public const uint SM_HQ_MARKETTYPE = 2;//市场代码,10000为上海
		public const uint SM_HQ_CODETYPE = 3;//紧与代码属性独立使用
		public const uint SM_HQ_CODECODE = 4;//6位原始代码
		public const uint SM_HQ_CODE = 5;//串代码
		public const uint SM_HQ_PREVCLOSE = 6;//昨收价
		public const uint SM_HQ_OPENPRICE = 7;//开盘价
		public const uint SM_HQ_HIGHPRICE = 8;//最高价
		public const uint SM_HQ_LOWPRICE = 9;//最低价
		public const uint SM_HQ_NEWPRICE = 10;//现价/最新价
		public const uint SM_HQ_CLOSEPRICE = 11;//收盘价
		public const uint SM_HQ_VOLCLASS = 12;//成交量分级
		public const uint SM_HQ_VOLUME = 13;//总成交量
		public const uint SM_HQ_OUTVOL = 14;//外盘
		public const uint SM_HQ_INVOL = 15;//内盘
		public const uint SM_HQ_ZEROVOL = 16;//结算价
		public const uint SM_HQ_OPENVOL = 17;//昨持仓/开仓
		public const uint SM_HQ_VOLAMOUNT = 18;//成交金额
		public const uint SM_HQ_MONEY = 19;//总成交额
		public const uint SM_HQ_BUYPRICE = 20;//买一价
		public const uint SM_HQ_SELLPRICE = 21;//卖一价
		public const uint SM_HQ_BUYCOUNT = 22;//买一手数
		public const uint SM_HQ_SELLCOUNT = 23;//卖一手数
		public const uint SM_HQ_BUYPRICE1 = 24;//买二价
		public const uint SM_HQ_BUYCOUNT1 = 25;//买二手数
		public const uint SM_HQ_BUYPRICE2 = 26;//买三价
		public const uint SM_HQ_BUYCOUNT2 = 27;//买三手数
		public const uint SM_HQ_BUYPRICE3 = 28;//买四价
		public const uint SM_HQ_BUYCOUNT3 = 29;//买四手数
		public const uint SM_HQ_SELLPRICE1 = 30;//卖二价
		public const uint SM_HQ_SELLCOUNT1 = 31;//卖二手数
		public const uint SM_HQ_SELLPRICE2 = 32;//卖三价
		public const uint SM_HQ_SELLCOUNT2 = 33;//卖三手数
		public const uint SM_HQ_SELLPRICE3 = 34;//卖四价
		public const uint SM_HQ_SELLCOUNT3 = 35;//卖四手数
		public const uint SM_HQ_INDEXTYPE = 36;//指数类型
		public const uint SM_HQ_TOTALSTOCK = 37;//上市数
		public const uint SM_HQ_RISECOUNT = 38;//涨家数
		public const uint SM_HQ_FALLCOUNT = 39;//跌家数
		public const uint SM_HQ_INDEXLEAD = 40;//领先指标
		public const uint SM_HQ_RISETREND = 41;//上涨趋势
		public const uint SM_HQ_FALLTREND = 42;//下跌趋势

		public const uint SM_HQ_NEWMONEY = 43;//最新资金流向
		public const uint SM_HQ_ADL = 43;//ADL叠加量指标	// 与SM_HQ_NEWMONEY 值一样
		public const uint SM_HQ_ZQMC_BIG5 = 44;//证券名称（繁体）
		public const uint SM_HQ_5DAYVOL = 45;//5日成交量
		public const uint SM_HQ_ZQMC_ENG = 46;//英文简缩
		public const uint SM_HQ_ZQMC_UNI = 47;//最多8个唯一表示的字符
		public const uint SM_HQ_5PERRISE = 48;//5分钟涨速
		public const uint SM_HQ_NEWVOL = 49;//现量
		public const uint SM_HQ_PERWAVE = 50;//震幅(涨速表)
		public const uint SM_HQ_PERVOL = 51;//涨量
		public const uint SM_HQ_COMM = 52;//佣金
		public const uint SM_HQ_PERCOMM = 53;//手续费
		public const uint SM_HQ_AVERAGE = 54;//均价
		public const uint SM_HQ_ZQMC = 55;//证券名称(国标码)
		public const uint SM_HQ_SERIAL = 56;//序列号
		public const uint SM_HQ_VALIDBEGIN = 57;//有效开始日期（暂无）
		public const uint SM_HQ_VALIDEND = 58;//有效结束日期（暂无）
		public const uint SM_HQ_ZQMC_DISPLAY = 59;//和53自选码表的匹配显示（缩写）名字
		public const uint SM_TRADE_RESULT = 101;//交易结果,委托交易，成交后的交易结果，新证券美化字段提取交易
		public const uint SM_HQ_ITEMNO	= 62; // 品种ID  = ((InstId + ExchId) << 6 + SecuNo)
		/// <summary>
		/// SM_HQ_VARIETY equals SM_HQ_CODE (5), so item number 5 cannot tell them apart.
		/// </summary>
		public const uint SM_HQ_VARIETY	= 5;  // 品种名称+扩展名 

		public const uint SM_HQ_TRANNO = 60;
		public const uint SM_HQ_ID = 61;
		public const uint SM_HQ_EXCH = 63;
		public const uint SM_HQ_STATUS = 64;
		public const uint SM_HQ_INTEREST = 65;
		public const uint SM_HQ_SETTLE = 66;
		public const uint SM_HQ_HISHIGH = 67;
		public const uint SM_HQ_HISLOW = 68;
		public const uint SM_HQ_UPPERLIM = 69;
		public const uint SM_HQ_LOWERLIM = 70;
		public const uint SM_HQ_NOWINTEREST = 71;
		public const uint SM_HQ_TSETTLE = 72;
		public const uint SM_HQ_PREINTEREST = 73;
		public const uint SM_HQ_PREDELTA = 74;
		public const uint SM_HQ_CURRDELTA = 75;

		/// <summary>
		/// Both lie above SM_HQ_END and SM_FD_END, so SF_ISHQ and SF_ISFINANCE return false for
		/// them.
		/// </summary>
		public const uint BUYDW_INDEX_BEGIN = 65051;
		public const uint SELLDW_INDEX_BEGIN = 65062;

		/// <summary>
		/// The SM_FX_ names reuse quote item numbers (SM_FX_TIME is SM_HQ_TIME, SM_FX_LAST is
		/// SM_HQ_NEWPRICE, SM_FX_ZCVL is SM_HQ_PERCOMM), so the same number is read under either
		/// name.
		/// </summary>
		public const uint SM_FX_PK = 5;
		public const uint SM_FX_NAME = 55;
		public const uint SM_FX_TIME = 1;
		public const uint SM_FX_YCLOSE = 6;
		public const uint SM_FX_OPEN = 7;
		public const uint SM_FX_HIGH = 8;
		public const uint SM_FX_LOW = 9;
		public const uint SM_FX_LAST = 10;
		public const uint SM_FX_CLOSE = 11;
		public const uint SM_FX_BUYPRICE = 20;
		public const uint SM_FX_SELLPRICE = 21;
		public const uint SM_FX_BUYPRICE1 = 24;
		public const uint SM_FX_BUYPRICE2 = 26;
		public const uint SM_FX_BUYPRICE3 = 28;
		public const uint SM_FX_SELLPRICE1 = 30;
		public const uint SM_FX_SELLPRICE2 = 32;
		public const uint SM_FX_SELLPRICE3 = 34;
		public const uint SM_FX_VOLAMOUNT = 18;
		public const uint SM_FX_ZCVL = 53;

		public const uint SM_HQ_BUYSELL = 76;
		public const uint SM_HQ_ORDER = 77;
		public const uint SM_HQ_PRICE = 78;
		public const uint SM_HQ_VOL = 79;
		public const uint SM_HQ_YJLX = 80;
		public const uint SM_HQ_SYL2 = 81;
		public const uint SM_HQ_TIME2 = 82;
		public const uint SM_HQ_PRENAME = 83;
		public const uint SM_HQ_INDUSTRY = 84;
		public const uint SM_HQ_MON_TYPE = 85;
		public const uint SM_HQ_MON_LOC = 86;
		public const uint SM_HQ_MON_SUFFIX = 87;
		public const uint SM_HQ_MON_STAT = 88;
		public const uint SM_HQ_MON_IP = 89;
		public const uint SM_HQ_MON_PORT = 90;
		/// <summary>
		/// The SM_HQ_STB_ group overlaps other names. 87 to 89 match SM_HQ_MON_SUFFIX,
		/// SM_HQ_MON_STAT and SM_HQ_MON_IP, 127 matches SM_HQ_OPTION_TARGET_CODE and 195 matches
		/// SM_HQ_EXERC_PRICE. SM_HQ_MON_PORT and SM_HQ_LTSZ are both 90.
		/// </summary>
		public const uint SM_HQ_STB_HYZL = 87;
		public const uint SM_HQ_STB_HBZL = 88;
		public const uint SM_HQ_STB_ZRZT = 89;
		public const uint SM_HQ_STB_ZQJB = 100;
		public const uint SM_HQ_STB_SCFC = 160;
		public const uint SM_HQ_STB_ZRLX = 127;
		public const uint SM_HQ_STB_TPBZ = 128;
		public const uint SM_HQ_STB_PMGXL = 130;
		public const uint SM_HQ_STB_ZSSSL = 195;
		public const uint SM_HQ_STB_SGTIME = 199;
		public const uint SM_HQ_LTSZ = 90;
		public const uint SM_HQ_SYL = 91;
		public const uint SM_HQ_ZSZ = 92;
		public const uint SM_HQ_JYDW = 93;
		public const uint SM_HQ_HBDW = 94;
		public const uint SM_HQ_YEARHIGH = 95;
		public const uint SM_HQ_YEARLOW = 96;
		public const uint SM_HQ_TEXTNUM = 97;
		public const uint SM_HQ_YVALUE = 98;
		public const uint SM_HQ_YSTRVALUE = 99;

		/// <summary>
		/// Levels 6 to 10 take four ids each in the order buy price, buy count, sell price, sell
		/// count, so level n starts at 102 + 4 * (n - 6). For example, level 8 starts at 110.
		/// </summary>
		public const uint SM_HQ_BUYPRICE6 = 102; // BP1
		public const uint SM_HQ_BUYCOUNT6 = 103; // BC1
		public const uint SM_HQ_SELLPRICE6 = 104; // SP1
		public const uint SM_HQ_SELLCOUNT6 = 105; // SC1
		public const uint SM_HQ_BUYPRICE7 = 106; // BP2
		public const uint SM_HQ_BUYCOUNT7 = 107; // BC2
		public const uint SM_HQ_SELLPRICE7 = 108; // SP2
		public const uint SM_HQ_SELLCOUNT7 = 109; // SC2
		public const uint SM_HQ_BUYPRICE8 = 110; // BP3
		public const uint SM_HQ_BUYCOUNT8 = 111; // BC3
		public const uint SM_HQ_SELLPRICE8 = 112; // SP3
		public const uint SM_HQ_SELLCOUNT8 = 113; // SC3
		public const uint SM_HQ_BUYPRICE9 = 114; // BP4
		public const uint SM_HQ_BUYCOUNT9 = 115; // BC4
		public const uint SM_HQ_SELLPRICE9 = 116; // SP4
		public const uint SM_HQ_SELLCOUNT9 = 117; // SC4
		public const uint SM_HQ_BUYPRICE10= 118; // BP5
		public const uint SM_HQ_BUYCOUNT10 = 119; // BC5
		public const uint SM_HQ_SELLPRICE10= 120; // SP5
		public const uint SM_HQ_SELLCOUNT10 = 121; // SC5
		//*** EXT 2	
		public const uint SM_HQ_AVGBUYPRICE = 122; // 买入均价
		public const uint SM_HQ_ALLBUYCOUNT = 123; // 5档总买量
		public const uint SM_HQ_AVGSELLPRICE = 124; // 卖出均价
		public const uint SM_HQ_ALLSELLCOUNT = 125; // 5档总卖量		
		
		public const uint SM_HQ_RAWCODE	= 126; // 6位原始代码
		public const uint SM_HQ_OPTION_TARGET_CODE = 127; // 标的代码，期权使用

		public const uint SM_HQ_CALLORPUT = 148; //认购或者认沽
		
		public const uint SM_HQ_BID_Q6 = 131; // 买价6
		public const uint SM_HQ_BID_Q7 = 132; // 买价7
		public const uint SM_HQ_BID_Q8 = 133; // 买价8
		public const uint SM_HQ_BID_Q9 = 134; // 买价9
		public const uint SM_HQ_BID_Q10 = 135; // 买价10
		public const uint SM_HQ_ASK_Q6 = 136; // 卖价6
		public const uint SM_HQ_ASK_Q7 = 137; // 卖价7
		public const uint SM_HQ_ASK_Q8 = 138; // 卖价8
		public const uint SM_HQ_ASK_Q9 = 139; // 卖价9
		/// <summary>
		/// Has the value 190, the same as SM_HQ_ASK_Q5, so item number 190 matches both names.
		/// </summary>
		public const uint SM_HQ_ASK_Q10 = 190; // 卖价10

		/// <summary>
		/// Same four-id order per level as the 102 to 121 block, with level 4 at 150 to 153 and
		/// level 5 at 154 to 157.
		/// </summary>
		public const uint SM_HQ_BUYPRICE4 = 150; // 永续合约单独扩展买卖盘字段
		public const uint SM_HQ_BUYCOUNT4 = 151;
		public const uint SM_HQ_SELLPRICE4 = 152;
		public const uint SM_HQ_SELLCOUNT4 = 153;
		public const uint SM_HQ_BUYPRICE5 = 154;
		public const uint SM_HQ_BUYCOUNT5 = 155;
		public const uint SM_HQ_SELLPRICE5 = 156;
		public const uint SM_HQ_SELLCOUNT5 = 157;

		public const uint SM_HQ_FXFS = 159; // 行情前缀

		public const uint SM_HQ_HKBQ_BUYROW1 = 161;
		public const uint SM_HQ_HKBQ_BUYROW2 = 162;
		public const uint SM_HQ_HKBQ_BUYROW3 = 163;
		public const uint SM_HQ_HKBQ_BUYROW4 = 164;
		public const uint SM_HQ_HKBQ_BUYROW5 = 165;
		public const uint SM_HQ_HKBQ_BUYROW6 = 166;
		public const uint SM_HQ_HKBQ_BUYROW7 = 167;
		public const uint SM_HQ_HKBQ_BUYROW8 = 168;
		public const uint SM_HQ_HKBQ_BUYROW9 = 169;
		public const uint SM_HQ_HKBQ_BUYROW10 = 170;
		public const uint SM_HQ_HKBQ_SELLROW1 = 171;
		public const uint SM_HQ_HKBQ_SELLROW2 = 172;
		public const uint SM_HQ_HKBQ_SELLROW3 = 173;
		public const uint SM_HQ_HKBQ_SELLROW4 = 174;
		public const uint SM_HQ_HKBQ_SELLROW5 = 175;
		public const uint SM_HQ_HKBQ_SELLROW6 = 176;
		public const uint SM_HQ_HKBQ_SELLROW7 = 177;
		public const uint SM_HQ_HKBQ_SELLROW8 = 178;
		public const uint SM_HQ_HKBQ_SELLROW9 = 179;
		public const uint SM_HQ_HKBQ_SELLROW10 = 180;
		
		/// <summary>
		/// These are inclusive bounds: 161 to 180 is the whole run of ten buy rows then ten sell
		/// rows, so a range test uses &lt;= SM_HQ_HKBQ_END, unlike the exclusive SM_HQ_END.
		/// </summary>
		public const uint SM_HQ_HKBQ_BEGIN = 161;
		public const uint SM_HQ_HKBQ_END = 180;

		// 內部码表扩充内容(期权品种核心指标 & 扩展指标)
		public const uint SM_HQ_BID_Q1 = 181; // 买价1
		public const uint SM_HQ_BID_Q2 = 182; // 买价2
		public const uint SM_HQ_BID_Q3 = 183; // 买价3
		public const uint SM_HQ_BID_Q4 = 184; // 买价4
		public const uint SM_HQ_BID_Q5 = 185; // 买价5
		public const uint SM_HQ_ASK_Q1 = 186; // 卖价1
		public const uint SM_HQ_ASK_Q2 = 187; // 卖价2
		public const uint SM_HQ_ASK_Q3 = 188; // 卖价3
		public const uint SM_HQ_ASK_Q4 = 189; // 卖价4
		public const uint SM_HQ_ASK_Q5 = 190; // 卖价5
		public const uint SM_HQ_LOWER_SPREAD = 191; // 下限溢价
		public const uint SM_HQ_HIGHER_SPREAD = 192; // 上限溢价
		public const uint SM_HQ_PREMINUM = 193; // 溢价
		public const uint SM_HQ_GEARING = 194; // 杠杆
		public const uint SM_HQ_EXERC_PRICE = 195; // 行使价
		public const uint SM_HQ_CONV_RATIO = 196; // 换股比率
		public const uint SM_HQ_EXPIRY_DATE = 197; // 到期日
		
		/// <summary>
		/// From 201 to 238, buy and sell ids sit side by side, with buy odd and sell even, for the
		/// big, waiting, tick and money counts.
		/// </summary>
		public const uint SM_HQ_BIGBUYCOUNT1 = 201;
		public const uint SM_HQ_BIGSELLCOUNT1 = 202;
		public const uint SM_HQ_BIGBUYCOUNT2 = 203;
		public const uint SM_HQ_BIGSELLCOUNT2 = 204;
		public const uint SM_HQ_BIGBUYCOUNT3 = 205;
		public const uint SM_HQ_BIGSELLCOUNT3 = 206;
		public const uint SM_HQ_WAITBUYCOUNT1 = 207;
		public const uint SM_HQ_WAITSELLCOUNT1 = 208;
		public const uint SM_HQ_WAITBUYCOUNT2 = 209;
		public const uint SM_HQ_WAITSELLCOUNT2 = 210;
		public const uint SM_HQ_WAITBUYCOUNT3 = 211;
		public const uint SM_HQ_WAITSELLCOUNT3 = 212;
		public const uint SM_HQ_BIGBUYCOUNT4 = 213;
		public const uint SM_HQ_BIGSELLCOUNT4 = 214;
		public const uint SM_HQ_BIGBUYTICK1 = 215;
		public const uint SM_HQ_BIGSELLTICK1 = 216;
		public const uint SM_HQ_BIGBUYTICK2 = 217;
		public const uint SM_HQ_BIGSELLTICK2 = 218;
		public const uint SM_HQ_WAITBUYTICK1 = 219;
		public const uint SM_HQ_WAITSELLTICK1 = 220;
		public const uint SM_HQ_WAITBUYTICK2 = 221;
		public const uint SM_HQ_WAITSELLTICK2 = 222;
		public const uint SM_HQ_BIGBUYMONEY1 = 223;
		public const uint SM_HQ_BIGSELLMONEY1 = 224;
		public const uint SM_HQ_BIGBUYMONEY2 = 225;
		public const uint SM_HQ_BIGSELLMONEY2 = 226;
		public const uint SM_HQ_WAITBUYMONEY1 = 227;
		public const uint SM_HQ_WAITSELLMONEY1 = 228;
		public const uint SM_HQ_WAITBUYMONEY2 = 229;
		public const uint SM_HQ_WAITSELLMONEY2 = 230;
		public const uint SM_HQ_BUYTICK = 231;
		public const uint SM_HQ_SELLTICK = 232;
		public const uint SM_HQ_ZJLR = 233;
		public const uint SM_HQ_ZJLC = 234;
		public const uint SM_HQ_DDE_UP = 235;
		public const uint SM_HQ_DDE_DOWN = 236;
		public const uint SM_HQ_BIGBUYMONEY4 = 237;
		public const uint SM_HQ_BIGSELLMONEY4 = 238;
		
		// 债券行情主推相关字段
		public const uint SM_HQ_PREYIELD = 240; // 昨收益率
		public const uint SM_HQ_PREAVGYIELD = 241; // 昨收均价收益率
		public const uint SM_HQ_OPENYIELD = 242; // 开盘收益率
		public const uint SM_HQ_HIGHYIELD = 243; // 最高收益率
		public const uint SM_HQ_LOWYIELD = 244; // 最低收益率
		public const uint SM_HQ_LASTYIELD = 245; // 最新收益率
		public const uint SM_HQ_AVGYIELD = 246; // 均价收益率
		
		public const uint SM_HQ_BUYMONEY5 = 250;
		public const uint SM_HQ_SELLMONEY5 = 251;
		public const uint SM_HQ_BUYMONEY10 = 252;
		public const uint SM_HQ_SELLMONEY10 = 253;
		public const uint SM_HQ_PRE_PRICE	= 254; // 昨收价，与SM_HQ_PREVCLOSE有区别
		/// <summary>
		/// Ids 255 to 262 carry level 3 of the big and waiting tick and money sequences that stop
		/// at level 2 in the 201 to 238 block.
		/// </summary>
		public const uint SM_HQ_BIGBUYTICK3 = 255;
		public const uint SM_HQ_BIGSELLTICK3 = 256;
		public const uint SM_HQ_WAITBUYTICK3 = 257;
		public const uint SM_HQ_WAITSELLTICK3 = 258;
		public const uint SM_HQ_BIGBUYMONEY3 = 259;
		public const uint SM_HQ_BIGSELLMONEY3 = 260;
		public const uint SM_HQ_WAITBUYMONEY3 = 261;
		public const uint SM_HQ_WAITSELLMONEY3 = 262;
		// 交割单单笔
		public const uint SM_HQ_WT_BUY_ONE_TIME = 263;
		/// <summary>
		/// Each side takes four ids in the order time, price, hands, tick, with buy at 263 to 266
		/// and sell at 267 to 270.
		/// </summary>
		public const uint SM_HQ_WT_BUY_ONE_PRICE = 264;
		public const uint SM_HQ_WT_BUY_ONE_HANDS = 265;
		public const uint SM_HQ_WT_BUY_ONE_TICK = 266;
		public const uint SM_HQ_WT_SELL_ONE_TIME = 267;
		public const uint SM_HQ_WT_SELL_ONE_PRICE = 268;
		public const uint SM_HQ_WT_SELL_ONE_HANDS = 269;
		public const uint SM_HQ_WT_SELL_ONE_TICK = 270;
		public const uint SM_HQ_YEARHIGHDATE = 271;
		public const uint SM_HQ_YEARLOWDATE = 272;
		public const uint SM_HQ_HISHIGHDATE = 273;
		public const uint SM_HQ_HISLOWDATE = 274;
		public const uint SM_HQ_STOCK_CATEGORY = 277;
		public const uint SM_HQ_US_PHXJ = 278;//美股盘后现价

		////////////////////////////////////////////////////////////////////
		public const uint SM_HQ_UNMATCHVOL	= 287; // 未匹配量
		////////////////////////////////////////////////////////////////////

		public const uint SM_HQ_LISTDATE = 1603; // 上市日期
		public const uint SM_HQ_ISSUEPRICEEARNINGSRATIO = 1609; // 发行市盈率

		/// <summary>
		/// 港股通蓝十档(用于十烂阵主推)
		/// </summary>
		public const uint SM_HQ_GGQQ_LSBDL = 723853;
		/// <summary>
		/// 港股通黄十档数量(用于十烂阵主推)
		/// </summary>
		public const uint SM_HQ_GGQQ_YHBDL = 920341;
		/// <summary>
		/// 港股通流出金(用于十烂阵主推)
		/// </summary>
		public const uint SM_HQ_GGQQ_LLJ = 920342;
		/// <summary>
		/// 期权希腊字母指标 Delta(用于核心指标主推)
		/// </summary>
		public const uint SM_HQ_GGQQ_DELTA = 723854;
		/// <summary>
		/// 期权希腊字母指标 Gamma(用于核心指标主推)
		/// </summary>
		public const uint SM_HQ_GGQQ_GAMMA = 723855;
		/// <summary>
		/// 期权希腊字母指标 Rho(用于核心指标主推)
		/// </summary>
		public const uint SM_HQ_GGQQ_RHO = 723856;
		/// <summary>
		/// 期权希腊字母指标 Theta(用于核心指标主推)
		/// </summary>
		public const uint SM_HQ_GGQQ_THETA = 723857;
		/// <summary>
		/// 期权希腊字母指标 Vega(用于核心指标主推)
		/// </summary>
		public const uint SM_HQ_GGQQ_VEGA = 723858;
		
		///<summary>
		/// 涨跌幅,仅用与板块指数
		///</summary>
		public const uint SM_HQ_ZDF = 199112;
		/// <summary>
		/// 市盈TTM(用于核心指标主推)
		/// </summary>
		public const uint SM_HQ_SYTTM = 68669;

		/// <summary>
		/// SF_ISHQ treats this as exclusive, so SM_HQ_ZDF (199112), SM_HQ_SYTTM and the SM_HQ_GGQQ_
		/// values fail that test despite their SM_HQ_ names.
		/// </summary>
		public const uint SM_HQ_END		= 300; //股票行情字段定义的范围

		/// <summary>
		/// SM_FD_BEGIN is 301, not 300, so item 300 itself falls in neither the quote nor the
		/// finance range.
		/// </summary>
		public const uint SM_FD_END = 2101;		//财务数据字段定义的范围
		public const uint SM_FD_BEGIN	= 301;		//财务数据字段定义的范围

		/// <summary>
		/// The SM_WT_ range starts right after the finance range, and SM_FUNC_BEGIN (2203) starts
		/// right after it, so the three ranges do not overlap.
		/// </summary>
		public const uint SM_WT_BEGIN		= 2102;		//成交剖度数据定义
		public const uint SM_WT_END		= 2202;		//成交剖度数据定义

		//////////////////////////////////////////////////////////////////////////
		public const uint SM_FUNC_BEGIN = 2203;
		
		/// <summary>
		/// Function ids 2483 to 2496 lie above SM_FUNC_BEGIN, and both SF_ISHQ and SF_ISFINANCE
		/// return false for them.
		/// </summary>
		public const uint SM_FUNC_ISBUYORDER	= 2483;		//是否买单
		public const uint SM_FUNC_ISSELLORDER	= 2484;		//是否卖单
		public const uint SM_FUNC_DCLOSE		= 2485;    //动态昨线
		public const uint SM_FUNC_DOPEN		= 2486;	//动态今开
		public const uint SM_FUNC_DHIGH		= 2487;	//动态最高
		public const uint SM_FUNC_DLOW		= 2488;	//动态最低
		public const uint SM_FUNC_DVOL		= 2489;	//动态成交量
		public const uint SM_FUNC_NAMELIKE	= 2490;	//是否包含某种名称
		public const uint SM_FUNC_CODELIKE	= 2491;	//是否包含某种代码
		public const uint SM_FUNC_PREDAYDATA	= 2492;	//前第几交易日数据
		public const uint SM_FUNC_DRAWKLINE	= 2494;	//绘制K线
		public const uint SM_FUNC_DRAWNUMBER	= 2495;	//绘制数字
		public const uint SM_FUNC_DRAWBAND	= 2496;	//绘制颜色带
		
	}
}
