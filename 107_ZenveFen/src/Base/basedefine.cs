#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Base {

  #region Enums
  /// <summary>
  /// The numbers are protobuf wire values shared with the native side, so renumbering breaks
  /// messages. Zero is the default when a field is unset.
  /// </summary>
  public enum ButtonTypeItem {
    /// <summary>
    /// 关闭
    /// </summary>
    [pbr::OriginalName("Close")] Close = 0,
    /// <summary>
    /// left&right依照Label区分
    /// </summary>
    [pbr::OriginalName("YesButton")] YesButton = 1,
    /// <summary>
    /// Like YesButton, this is told left from right by its Label.
    /// </summary>
    [pbr::OriginalName("NoButton")] NoButton = 2,
    /// <summary>
    /// left&right依照icon状态区分，flashing
    /// </summary>
    [pbr::OriginalName("LeftCheckBox")] LeftCheckBox = 3,
    /// <summary>
    /// Like LeftCheckBox, this is told left from right by its icon state.
    /// </summary>
    [pbr::OriginalName("RightCheckBox")] RightCheckBox = 4,
  }

  /// <summary>
  /// Zero, MenuJump, is what an unset action field reads as.
  /// </summary>
  public enum BehaviorControlAction {
    /// <summary>
    /// 菜单跳转
    /// </summary>
    [pbr::OriginalName("MenuJump")] MenuJump = 0,
    /// <summary>
    /// 下一个请求
    /// </summary>
    [pbr::OriginalName("NextReq")] NextReq = 1,
    /// <summary>
    /// 退出登录
    /// </summary>
    [pbr::OriginalName("Logout")] Logout = 2,
    /// <summary>
    /// 清除客户端Code，并uiresetcode流程
    /// </summary>
    [pbr::OriginalName("ClearCode")] ClearCode = 3,
    /// <summary>
    /// Oar弹网址
    /// </summary>
    [pbr::OriginalName("PopUrl")] PopUrl = 4,
    /// <summary>
    /// 重试
    /// </summary>
    [pbr::OriginalName("TryAgain")] TryAgain = 5,
    /// <summary>
    /// PassedWord如“SplitTab”分割
    /// </summary>
    [pbr::OriginalName("ChangeTab")] ChangeTab = 6,
  }

  /// <summary>
  /// 密码类型
  /// </summary>
  public enum PasswordType {
    /// <summary>
    /// Zero, Trade, is also what an unset password type reads as.
    /// </summary>
    [pbr::OriginalName("Trade")] Trade = 0,
    [pbr::OriginalName("Fund")] Fund = 1,
    [pbr::OriginalName("Bank")] Bank = 2,
  }

  /// <summary>
  /// 语言类型
  /// </summary>
  public enum Language {
    /// <summary>
    /// An unset language field reads as ZhCn.
    /// </summary>
    [pbr::OriginalName("ZH_CN")] ZhCn = 0,
    [pbr::OriginalName("ZH_TW")] ZhTw = 1,
    [pbr::OriginalName("EN_US")] EnUs = 2,
  }

  /// <summary>
  /// 服务器权限
  /// </summary>
  public enum ServerPermission {
    /// <summary>
    /// 无
    /// </summary>
    [pbr::OriginalName("No")] No = 0,
    /// <summary>
    /// 普通帐户
    /// </summary>
    [pbr::OriginalName("General")] General = 1,
    /// <summary>
    /// 融资融券
    /// </summary>
    [pbr::OriginalName("Margin")] Margin = 2,
    /// <summary>
    /// 股权激励
    /// </summary>
    [pbr::OriginalName("GGQQ")] Ggqq = 3,
    /// <summary>
    /// 港股通
    /// </summary>
    [pbr::OriginalName("GGT")] Ggt = 4,
    /// <summary>
    /// 期货
    /// </summary>
    [pbr::OriginalName("Futures")] Futures = 5,
    /// <summary>
    /// CTP期货
    /// </summary>
    [pbr::OriginalName("CTPFutures")] Ctpfutures = 6,
    /// <summary>
    /// 海外期货
    /// </summary>
    [pbr::OriginalName("Overseas")] Overseas = 7,
    /// <summary>
    /// 行情
    /// </summary>
    [pbr::OriginalName("Quotation")] Quotation = 8,
    /// <summary>
    /// The values run without gaps from 0 to 11 and then jump to All, so new single permissions can
    /// take 12 to 19.
    /// </summary>
    [pbr::OriginalName("TCP")] Tcp = 9,
    [pbr::OriginalName("SSL")] Ssl = 10,
    /// <summary>
    /// 数字证书
    /// </summary>
    [pbr::OriginalName("Certificate")] Certificate = 11,
    /// <summary>
    /// All sits apart at 20 and is not made by combining the other values.
    /// </summary>
    [pbr::OriginalName("All")] All = 20,
  }

  /// <summary>
  /// 认证类型
  /// </summary>
  public enum AuthType {
    /// <summary>
    /// An unset auth type field reads as AuthCode.
    /// </summary>
    [pbr::OriginalName("AuthCode")] AuthCode = 0,
    /// <summary>
    /// 通讯密碼
    /// </summary>
    [pbr::OriginalName("CommunicationPassword")] CommunicationPassword = 1,
    /// <summary>
    /// 证书
    /// </summary>
    [pbr::OriginalName("SSLType")] Ssltype = 2,
    [pbr::OriginalName("SMSCode")] Smscode = 3,
    /// <summary>
    /// Ukey认证
    /// </summary>
    [pbr::OriginalName("UKeyCode")] UkeyCode = 4,
  }

  /// <summary>
  /// An unset field reads as Login.
  /// </summary>
  public enum AuthCodeType {
    /// <summary>
    /// 登录
    /// </summary>
    [pbr::OriginalName("Login")] Login = 0,
    /// <summary>
    /// 修改验证码
    /// </summary>
    [pbr::OriginalName("ChangePassword")] ChangePassword = 1,
  }

  /// <summary>
  /// 账户类型
  /// </summary>
  public enum AccountType {
    /// <summary>
    /// An unset account type reads as FundAccount.
    /// </summary>
    [pbr::OriginalName("FundAccount")] FundAccount = 0,
    [pbr::OriginalName("ClientId")] ClientId = 1,
  }

  public enum NotificationDataType {
    /// <summary>
    /// An unset notification type reads as FromTrade, so a missing type is treated as a trade
    /// notice.
    /// </summary>
    [pbr::OriginalName("FromTrade")] FromTrade = 0,
    /// <summary>
    /// 来自行情服务的通知
    /// </summary>
    [pbr::OriginalName("FromQuotation")] FromQuotation = 1,
    /// <summary>
    /// 断线重连
    /// </summary>
    [pbr::OriginalName("Relogin")] Relogin = 2,
    /// <summary>
    /// 交易服务器离线
    /// </summary>
    [pbr::OriginalName("Offline")] Offline = 3,
    /// <summary>
    /// 交易服务器恢复上线
    /// </summary>
    [pbr::OriginalName("Online")] Online = 4,
    /// <summary>
    /// 断线重连，且密碼被修改
    /// </summary>
    [pbr::OriginalName("ReloginPwdChange")] ReloginPwdChange = 5,
    /// <summary>
    /// 交易行为控制
    /// </summary>
    [pbr::OriginalName("BehaviorControl")] BehaviorControl = 6,
    /// <summary>
    /// 交易所状态
    /// </summary>
    [pbr::OriginalName("ExchangeStatus")] ExchangeStatus = 7,
    /// <summary>
    /// 埠口有更新
    /// </summary>
    [pbr::OriginalName("BasicInfo")] BasicInfo = 8,
  }

  /// <summary>
  /// 操作结果
  /// </summary>
  public enum OperationResult {
    /// <summary>
    /// An unset result field reads as Ok, so success cannot be told apart from a missing value.
    /// </summary>
    [pbr::OriginalName("OK")] Ok = 0,
    [pbr::OriginalName("Cancel")] Cancel = 1,
    [pbr::OriginalName("Error")] Error = 2,
  }

  /// <summary>
  /// OperationDirection，'0'买/'1'卖
  /// </summary>
  public enum EntrustDirection {
    /// <summary>
    /// The wire values here are 0 and 1, not the characters '0' and '1' named in the summary above.
    /// </summary>
    [pbr::OriginalName("Buy")] Buy = 0,
    [pbr::OriginalName("Sell")] Sell = 1,
  }

  /// <summary>
  /// 委托类型
  /// </summary>
  public enum EntrustType {
    /// <summary>
    /// An unset entrust type reads as Normal.
    /// </summary>
    [pbr::OriginalName("Normal")] Normal = 0,
    [pbr::OriginalName("Collateral")] Collateral = 1,
    [pbr::OriginalName("Credit")] Credit = 2,
    [pbr::OriginalName("CreditReturn")] CreditReturn = 3,
  }

  /// <summary>
  /// 筛选类型
  /// </summary>
  public enum FilterType {
    /// <summary>
    /// An unset filter reads as Nothing.
    /// </summary>
    [pbr::OriginalName("Nothing")] Nothing = 0,
    /// <summary>
    /// 收盘后
    /// </summary>
    [pbr::OriginalName("AfterHour")] AfterHour = 1,
    /// <summary>
    /// 只看港股通
    /// </summary>
    [pbr::OriginalName("OnlyGGT")] OnlyGgt = 2,
  }

  /// <summary>
  /// 申报类型;0限价委托,1市价委托,2盘后定价委托
  /// </summary>
  public enum DeclarationType {
    /// <summary>
    /// The summary above covers only 0 to 2. GGTOrder and OddLotOrder were added after it as 3 and
    /// 4.
    /// </summary>
    [pbr::OriginalName("LimitOrder")] LimitOrder = 0,
    [pbr::OriginalName("MarketOrder")] MarketOrder = 1,
    [pbr::OriginalName("AfterHourOrder")] AfterHourOrder = 2,
    [pbr::OriginalName("GGTOrder")] Ggtorder = 3,
    [pbr::OriginalName("OddLotOrder")] OddLotOrder = 4,
  }

  /// <summary>
  /// An unset transfer reads as Bank2Stock.
  /// </summary>
  public enum FundsTransType {
    /// <summary>
    /// 银行转证券
    /// </summary>
    [pbr::OriginalName("Bank2Stock")] Bank2Stock = 0,
    /// <summary>
    /// 证券转银行
    /// </summary>
    [pbr::OriginalName("Stock2Bank")] Stock2Bank = 1,
  }

  /// <summary>
  /// 申购类型
  /// </summary>
  public enum IPOType {
    /// <summary>
    /// An unset IPO type reads as Stock.
    /// </summary>
    [pbr::OriginalName("Stock")] Stock = 0,
    [pbr::OriginalName("Bond")] Bond = 1,
  }

  /// <summary>
  /// 港股币种转换类型
  /// </summary>
  public enum ConvertMarketType {
    /// <summary>
    /// 旧币转新币
    /// </summary>
    [pbr::OriginalName("OldToNew")] OldToNew = 0,
    /// <summary>
    /// 新币转旧币
    /// </summary>
    [pbr::OriginalName("NewToOld")] NewToOld = 1,
  }

  /// <summary>
  /// 币种
  /// </summary>
  public enum Currency {
    /// <summary>
    /// 人民币
    /// </summary>
    [pbr::OriginalName("CNY")] Cny = 0,
    /// <summary>
    /// 美元
    /// </summary>
    [pbr::OriginalName("USD")] Usd = 1,
    /// <summary>
    /// 港币
    /// </summary>
    [pbr::OriginalName("HKD")] Hkd = 2,
    /// <summary>
    /// 日元
    /// </summary>
    [pbr::OriginalName("JPY")] Jpy = 3,
    /// <summary>
    /// 欧元
    /// </summary>
    [pbr::OriginalName("EUR")] Eur = 4,
    /// <summary>
    /// 英镑
    /// </summary>
    [pbr::OriginalName("GBP")] Gbp = 5,
    /// <summary>
    /// 马克
    /// </summary>
    [pbr::OriginalName("DEM")] Dem = 6,
    /// <summary>
    /// 瑞士法郎
    /// </summary>
    [pbr::OriginalName("CHF")] Chf = 7,
    /// <summary>
    /// 法国法郎
    /// </summary>
    [pbr::OriginalName("FRF")] Frf = 8,
    /// <summary>
    /// 加拿大元
    /// </summary>
    [pbr::OriginalName("CAD")] Cad = 9,
    /// <summary>
    /// 澳大利亚元
    /// </summary>
    [pbr::OriginalName("AUD")] Aud = 10,
    /// <summary>
    /// 奥地利先令
    /// </summary>
    [pbr::OriginalName("ATS")] Ats = 11,
    /// <summary>
    /// 馬克
    /// </summary>
    [pbr::OriginalName("FIM")] Fim = 12,
    /// <summary>
    /// 比利時金法郎
    /// </summary>
    [pbr::OriginalName("BEF")] Bef = 13,
    /// <summary>
    /// 愛爾蘭鎊(愛爾蘭)
    /// </summary>
    [pbr::OriginalName("IEP")] Iep = 14,
    /// <summary>
    /// 里拉(義大利)
    /// </summary>
    [pbr::OriginalName("ITL")] Itl = 15,
    /// <summary>
    /// 盧森堡法郎
    /// </summary>
    [pbr::OriginalName("LUF")] Luf = 16,
    /// <summary>
    /// 荷蘭盾
    /// </summary>
    [pbr::OriginalName("NLG")] Nlg = 17,
    /// <summary>
    /// 葡萄牙埃斯庫多
    /// </summary>
    [pbr::OriginalName("PTE")] Pte = 18,
    /// <summary>
    /// 西班牙幣
    /// </summary>
    [pbr::OriginalName("ESP")] Esp = 19,
    /// <summary>
    /// 印尼盾
    /// </summary>
    [pbr::OriginalName("IDR")] Idr = 20,
    /// <summary>
    /// 馬來西亞令吉
    /// </summary>
    [pbr::OriginalName("MYR")] Myr = 21,
    /// <summary>
    /// 紐元
    /// </summary>
    [pbr::OriginalName("NZD")] Nzd = 22,
    /// <summary>
    /// 菲律賓比索
    /// </summary>
    [pbr::OriginalName("PHP")] Php = 23,
    /// <summary>
    /// 俄羅斯盧布
    /// </summary>
    [pbr::OriginalName("SUR")] Sur = 24,
    /// <summary>
    /// 星幣
    /// </summary>
    [pbr::OriginalName("SGD")] Sgd = 25,
    /// <summary>
    /// 韓圜
    /// </summary>
    [pbr::OriginalName("KRW")] Krw = 26,
    /// <summary>
    /// 泰銖
    /// </summary>
    [pbr::OriginalName("THB")] Thb = 27,
    /// <summary>
    /// 台幣
    /// </summary>
    [pbr::OriginalName("TWD")] Twd = 28,
  }


  #endregion

}

#endregion Designer generated code
