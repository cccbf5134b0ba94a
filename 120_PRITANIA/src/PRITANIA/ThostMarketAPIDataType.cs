/*
 * Names the values used by the PRITANIA types. One enum is int-based, with implicit values 0, 1
 * and 2. All the others are byte-based, with explicit members that are character codes, so casting
 * a member to char gives one printable character. For example, (char)EnumPositionTypeType.Net is
 * '1' (49) and (char)EnumTradeParamIDType.RiskMode is 'R' (82). None of the byte enums names 0, so
 * default(T), or a field of such a type that was never assigned, holds an unnamed value for which
 * Enum.IsDefined returns false.
 */
using System;

namespace PRITANIA
{
    /// <summary>
    /// No underlying type is given here, unlike every other enum in this file, so it is int. Only
    /// the first member is assigned and the rest count up from it. Because 0 is named,
    /// default(EnumTeResumeType) is THOST_TERT_RESTART.
    /// </summary>
    public enum EnumTeResumeType
    {
        THOST_TERT_RESTART = 0,
        /// <summary>
        /// Implicitly 1, and THOST_TERT_QUICK is 2. Inserting a member above this line shifts both
        /// values, so any int already stored or passed for them would then name a different member.
        /// </summary>
        THOST_TERT_RESUME,
        THOST_TERT_QUICK
    };

    /// 处理类别类型
    public enum EnumProcessTypeType : byte
    {
        /// 交易编码申请
        ApplyTradingCode = 49,
        /// 交易编码撤销
        CancelTradingCode = 50,
        /// 身份证校验件类型修改
        ModifyIDCard = 51,
        /// 无身份证校验件类型修改
        ModifyNoIDCard = 52,
        /// 后台正常开户撤销
        ExchOpenBak = 53,
        /// 后台正常销户撤销
        ExchCancelBak = 54
    };

    ///处理状态类型
    public enum EnumProcessStatusType : byte
    {
        /// 未处理
        NotProcess = 48,
        /// 开始处理
        StartProcess = 49,
        /// 处理完毕
        Finished = 50
    };

    ///特殊创建规则类型
    public enum EnumSpecialCreateRuleType : byte
    {
        /// 没有特殊创建规则
        NoSpecialRule = 48,
        /// 不包含春节
        NoSpringFestival = 49
    };

    /// <summary>
    /// LastPrice casts to '0' and SalePrice to '1'. LastPrice has the same value, 48, in
    /// EnumPriceSourceType.
    /// </summary>
    public enum EnumSpringTypeType : byte
    {
        /// 最新价
        LastPrice = 48,
        /// 申报价
        SalePrice = 49
    };

    ///持仓类型
    public enum EnumPositionTypeType : byte
    {
        /// <summary>
        /// Starts at 49 ('1'), so a byte of 48 cast to this type is not a named member.
        /// </summary>
        Net = 49,
        Gross = 50
    };

    ///价格来源类型
    public enum EnumPriceSourceType : byte
    {
        LastPrice = 48,
        Buy = 49,
        Sell = 50
    };

    ///产品类型
    public enum EnumProductClassType : byte
    {
        Futures = 49,
        Options = 50,
        Combination = 51,
        Spot = 52,
        EFP = 53,
        SpotOption = 54,
        TAS = 55,
        Stock = 56,
        ETFOpition = 57,
        /// <summary>
        /// The values run 49 to 57 ('1' to '9') in steps of one, then MI jumps to 73 ('I'). A range
        /// test such as value &lt;= 57 therefore excludes MI, and 58 to 72 are unnamed.
        /// </summary>
        MI = 73
    };

    ///产品生命周期状态类型
    public enum EnumProductLifePhaseType : byte
    {
        Active = 49,
        NonActive = 50,
        Canceled = 51
    };

    ///协议类型
    public enum EnumProtocalIDType : byte
    {
        FutureProtocal = 48,
        ICBCProtocal = 49,
        ABCProtocal = 50,
        CBCProtocal = 51,
        CCBProtocal = 52,
        BOCOMProtocal = 53,
        /// <summary>
        /// 88 ('X') breaks the 48 to 53 run above it, leaving 54 to 87 unnamed.
        /// </summary>
        FBTPlateFormProtocal = 88
    };

    ///发布状态类型
    public enum EnumPublishStatusType : byte
    {
        None = 49,
        Publishing = 50,
        Published = 51
    };

    ///密码核对标志类型
    public enum EnumPwdFlagType : byte
    {
        NoCheck = 48,
        BlankCheck = 49,
        EncryptCheck = 50
    };

    ///查询投资者范围类型
    public enum EnumQueryInvestorRangeType : byte
    {
        All = 49,
        Group = 50,
        Single = 51
    };

    ///问题类型
    public enum EnumQuestionTypeType : byte
    {
        Radio = 49,
        Option = 50,
        Blank = 51
    };

    ///费率类型
    public enum EnumRateTypeType : byte
    {
        /// <summary>
        /// Members are declared in descending order: MarginRate 50, CommRate 49, AllRate 48.
        /// Comparisons, sorting and Enum.GetValues go by value, so AllRate comes first even though
        /// it is listed last.
        /// </summary>
        MarginRate = 50,
        CommRate = 49,
        AllRate = 48
    };

    ///比率属性类型
    public enum EnumRatioAttrType : byte
    {
        Trade = 48,
        Settlement = 49
    };

    ///原因类型
    public enum EnumReasonType : byte
    {
        CD = 48,
        ZT = 49,
        QT = 50
    };

    ///请求应答类型
    public enum EnumReqRspTypeType : byte
    {
        Request = 48,
        Response = 49
    };

    ///返还级别类型
    public enum EnumReturnLevelType : byte
    {
        Level1 = 49,
        Level2 = 50,
        Level3 = 51,
        Level4 = 52,
        Level5 = 53,
        Level6 = 54,
        Level7 = 55,
        Level8 = 56,
        Level9 = 57
    };

    ///返还模式类型
    public enum EnumReturnPatternType : byte
    {
        ByVolume = 49,
        ByFeeOnHand = 50
    };

    ///返还标准类型
    public enum EnumReturnStandardType : byte
    {
        ByPeriod = 49,
        ByStandard = 50
    };

    ///返还方式类型
    public enum EnumReturnStyleType : byte
    {
        All = 49,
        ByProduct = 50
    };

    ///风险级别类型
    public enum EnumRiskLevelType : byte
    {
        Low = 49,
        Normal = 50,
        Focus = 51,
        Risk = 52
    };

    ///风险通知途径类型
    public enum EnumRiskNotifyMethodType : byte
    {
        System = 48,
        SMS = 49,
        EMail = 50,
        Manual = 51
    };

    ///风险通知状态类型
    public enum EnumRiskNotifyStatusType : byte
    {
        NotGen = 48,
        Generated = 49,
        SendError = 50,
        SendOk = 51,
        Received = 52,
        Confirmed = 53
    };

    ///风控用户操作事件类型
    public enum EnumRiskUserEventType : byte
    {
        ExportData = 48
    };

    ///证券账户类型
    public enum EnumSecuAccTypeType : byte
    {
        AccountID = 49,
        CardID = 50,
        SHStockholderID = 51,
        SZStockholderID = 52
    };

    ///发送方式类型
    public enum EnumSendMethodType : byte
    {
        ByAPI = 49,
        ByFile = 50
    };

    ///发送状态类型
    public enum EnumSendTypeType : byte
    {
        /// <summary>
        /// The seven members are consecutive, 48 to 54 ('0' to '6'), so a range check from NoSend
        /// to Cancel covers every member.
        /// </summary>
        NoSend = 48,
        Sended = 49,
        Generated = 50,
        SendFail = 51,
        Success = 52,
        Fail = 53,
        Cancel = 54
    };

    ///结算单类型
    public enum EnumSettlementBillTypeType : byte
    {
        Day = 48,
        Month = 49
    };

    ///结算状态类型
    public enum EnumSettlementStatusType : byte
    {
        Initialize = 48,
        Settlementing = 49,
        Settlemented = 50,
        Finished = 51
    };

    ///结算方式类型
    public enum EnumSettlementStyleType : byte
    {
        /// <summary>
        /// Day is 49 here but 48 in EnumSettlementBillTypeType, so the two Day members cannot be
        /// cast into each other with the same meaning.
        /// </summary>
        Day = 49,
        Volume = 50
    };

    ///性别类型
    public enum EnumSexType : byte
    {
        None = 48,
        Man = 49,
        Woman = 50
    };

    ///发起方类型
    public enum EnumSponsorTypeType : byte
    {
        Broker = 48,
        Bank = 49
    };

    ///统计方式类型
    public enum EnumStatModeType : byte
    {
        Non = 48,
        Instrument = 49,
        Product = 50,
        Investor = 51
    };

    ///同步方式类型
    public enum EnumSyncModeType : byte
    {
        ASync = 48,
        Sync = 49
    };

    ///系统结算状态类型
    public enum EnumSysSettlementStatusType : byte
    {
        NonActive = 49,
        Startup = 50,
        Operating = 51,
        Settlement = 52,
        SettlementFinished = 53
    };

    ///系统参数代码类型
    public enum EnumSystemParamIDType : byte
    {
        /// <summary>
        /// Only the first six values are consecutive, 49 to 54 ('1' to '6'). The rest are letter
        /// codes in no numeric order: UploadSettlementFile is 85 ('U') and CSRCOthersFile is 67
        /// ('C'). No member's value follows from its position in the list.
        /// </summary>
        InvestorIDMinLength = 49,
        AccountIDMinLength = 50,
        UserRightLogon = 51,
        SettlementBillTrade = 52,
        TradingCode = 53,
        CheckFund = 54,
        UploadSettlementFile = 85,
        DownloadCSRCFile = 68,
        SettlementBillFile = 83,
        CSRCOthersFile = 67,
        InvestorPhoto = 80,
        CSRCData = 82,
        InvestorPwdModel = 73
    };

    ///系统状态类型
    public enum EnumSystemStatusType : byte
    {
        NonActive = 49,
        Startup = 50,
        Initialize = 51,
        Initialized = 52,
        Close = 53,
        Closed = 54,
        Settlement = 55
    };

    ///系统类型
    public enum EnumSystemTypeType : byte
    {
        FutureBankTransfer = 48,
        StockBankTransfer = 49,
        TheThirdPartStore = 50
    };

    ///有效期类型
    public enum EnumTimeConditionType : byte
    {
        /// <summary>
        /// The six members are consecutive, 49 to 54 ('1' to '6'), in declaration order.
        /// </summary>
        IOC = 49,
        GFS = 50,
        GFD = 51,
        GTD = 52,
        GTC = 53,
        GFA = 54
    };

    ///交易参数代码类型
    public enum EnumTradeParamIDType : byte
    {
        /// <summary>
        /// All three values are letters, not digits: 69 ('E'), 82 ('R') and 71 ('G'). Their
        /// declared order does not match their numeric order.
        /// </summary>
        EncryptionStandard = 69,
        RiskMode = 82,
        RiskModeGlobal = 71
    };

    ///成交来源类型
    public enum EnumTradeSourceType : byte
    {
        NORMAL = 48,
        QUERY = 49
    };

    ///成交统计方式类型
    public enum EnumTradeSumStatModeType : byte
    {
        Instrument = 49,
        Product = 50,
        Exchange = 51
    };

    ///成交类型
    public enum EnumTradeTypeType : byte
    {
        /// <summary>
        /// SplitCombination is 35 ('#'), below Common at 48, so it is the smallest value of this
        /// type even though it is not a digit code.
        /// </summary>
        SplitCombination = 35,
        Common = 48,
        OptionsExecution = 49,
        OTC = 50,
        EFPDerived = 51,
        CombinationDerived = 52
    };

    ///交易员连接状态类型
    public enum EnumTraderConnectStatusType : byte
    {
        NotConnected = 49,
        Connected = 50,
        QryInstrumentSent = 51,
        SubPrivateFlow = 52
    };

    ///交易权限类型
    public enum EnumTradingRightType : byte
    {
        Allow = 48,
        CloseOnly = 49,
        Forbidden = 50
    };

    ///交易角色类型
    public enum EnumTradingRoleType : byte
    {
        Broker = 49,
        Host = 50,
        Maker = 51
    };

    ///转账方向类型
    public enum EnumTransferDirectionType : byte
    {
        Out = 48,
        In = 49
    };

    ///转账交易状态类型
    public enum EnumTransferStatusType : byte
    {
        Normal = 48,
        Repealed = 49
    };

    ///转账类型
    public enum EnumTransferTypeType : byte
    {
        BankToFuture = 48,
        FutureToBank = 49
    };

    ///转账有效标志类型
    public enum EnumTransferValidFlagType : byte
    {
        Invalid = 48,
        Valid = 49,
        Reverse = 50
    };

    ///交易结束标志类型
    public enum EnumTxnEndFlagType : byte
    {
        /// <summary>
        /// Seven consecutive values, 48 to 54 ('0' to '6'), starting at NormalProcessing.
        /// </summary>
        NormalProcessing = 48,
        Success = 49,
        Failed = 50,
        Abnormal = 51,
        ManualProcessedForException = 52,
        CommuFailedNeedManualProcess = 53,
        SysErrorNeedManualProcess = 54
    };

    ///统一开户自动发送类型
    public enum EnumUOAAutoSendType : byte
    {
        ASR = 49,
        ASNR = 50,
        NSAR = 51,
        NSR = 52
    };

    ///更新标志类型
    public enum EnumUpdateFlagType : byte
    {
        NoUpdate = 48,
        Success = 49,
        Fail = 50,
        TCSuccess = 51,
        TCFail = 52,
        Cancel = 53
    };

    ///使用状态类型
    public enum EnumUsedStatusType : byte
    {
        Unused = 48,
        Used = 49,
        Fail = 50
    };

    ///用户事件类型
    public enum EnumUserEventTypeType : byte
    {
        /// <summary>
        /// All is 32, a space character, which is the smallest member value anywhere in this file.
        /// Other is 57, which leaves 55 and 56 unnamed.
        /// </summary>
        All = 32,
        Login = 49,
        Logout = 50,
        Trading = 51,
        TradingError = 52,
        UpdatePassword = 53,
        Authenticate = 54,
        Other = 57
    };

    ///用户范围类型
    public enum EnumUserRangeType : byte
    {
        /// <summary>
        /// All is 48 here, 49 in EnumQueryInvestorRangeType and EnumReturnStyleType, and 32 in
        /// EnumUserEventTypeType. Members that share a name are not interchangeable across types by
        /// value.
        /// </summary>
        All = 48,
        Single = 49
    };

    ///用户权限类型
    public enum EnumUserRightTypeType : byte
    {
        Logon = 49,
        Transfer = 50,
        EMail = 51,
        Fax = 52,
        /// <summary>
        /// The five members run 49 to 53 ('1' to '5') in steps of one.
        /// </summary>
        ConditionOrder = 53
    };

    ///用户类型
    public enum EnumUserTypeType : byte
    {
        Investor = 48,
        Operator = 49,
        SuperUser = 50
    };

    ///银行账户类型
    public enum EnumVirBankAccTypeType : byte
    {
        BankBook = 49,
        BankCard = 50,
        CreditCard = 51
    };

    ///处理状态类型
    public enum EnumVirDealStatusType : byte
    {
        Dealing = 49,
        DeaclSucceed = 50
    };

    ///交易状态类型
    public enum EnumVirTradeStatusType : byte
    {
        NaturalDeal = 48,
        SucceedEnd = 49,
        FailedEND = 50,
        Exception = 51,
        ManualDeal = 52,
        MesException = 53,
        SysException = 54
    };

    ///有效标志类型
    public enum EnumVirementAvailAbilityType : byte
    {
        NoAvailAbility = 48,
        AvailAbility = 49,
        Repeal = 50
    };

    ///转账状态类型
    public enum EnumVirementStatusType : byte
    {
        Natural = 48,
        /// <summary>
        /// Canceled jumps from 48 straight to 57 ('9'), so 49 to 56 are unnamed for this type.
        /// </summary>
        Canceled = 57
    };

    ///转账交易代码类型
    public enum EnumVirementTradeCodeType : byte
    {
        /// <summary>
        /// The numeric suffix in each name is not its value. The values are 49 to 52 ('1' to '4'),
        /// in the order listed.
        /// </summary>
        BankBankToFuture_102001 = 49,
        BankFutureToBank_102002 = 50,
        FutureBankToFuture_202001 = 51,
        FutureFutureToBank_202002 = 52
    };

    ///成交量类型
    public enum EnumVolumeConditionType : byte
    {
        AV = 49,
        MV = 50,
        CV = 51
    };

    ///是否标志类型
    public enum EnumYesNoIndicatorType : byte
    {
        /// <summary>
        /// Yes is 48 ('0') and No is 49 ('1'), so the smaller code means yes. A check that maps '1'
        /// to true lands on the No member.
        /// </summary>
        Yes = 48,
        No = 49
    };
}
