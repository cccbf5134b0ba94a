/*
 * Declares the core's service contracts. IApplicationAbility hands out notification, block data,
 * compression, Base64 and cryptography helpers, while IDataParameterFactory groups one request
 * factory per quote kind: realtime, candle, trend, code, tick, order, sort, call auction, history
 * snapshot, Telsatix and business. The fluent builders make the pieces those factories take:
 * ITimeRangeBuilder yields the IBaseTimeRange accepted by the candle, tick, trend, order and
 * call-auction factories, and the Specific and Interval builders yield what
 * ITelsatixParameterFactory assembles. The enums name Base64 flavors, compression, log levels,
 * notification codes and V4 service numbers.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Ability.Block;

namespace Weldalio.Core.Interfaces
{
    /// <summary>
    /// Picks the flavor passed to IBase64. Normal, CommonDotNet and Base64 are all 0, which makes 0
    /// the default value; ToString on 0 may return any of the three names, and a switch can hold
    /// only one of them as a case.
    /// </summary>
    public enum Base64Type
    {
        Normal = 0,
        Garvitia = 1,
        /// <summary>Base64 with '-' and '_' in place of '+' and '/', as the user records are saved.</summary>
        URLSafe = 2,
        // The standard .NET Base64 under the names other callers give it.
        CommonDotNet = Normal,
        Base64 = Normal,
    }

    /// <summary>
    /// Decompress is 0, so a CompressAction left unset means Decompress.
    /// </summary>
    public enum CompressAction
    {
        Decompress = 0,
        Compress = 1,
    }

    /// <summary>
    /// Zlib is 0, the default value of a CompressType left unset.
    /// </summary>
    public enum CompressType
    {
        Zlib = 0,
        Snappy = 1,
        Gzip = 2,
    }

    /// <summary>
    /// Each helper is a get-only property, so consumers read the helpers but cannot replace them
    /// through this interface.
    /// </summary>
    public interface IApplicationAbility
    {
        INotifyAbility NotifyAbility { get; }
        
        /// <summary>
        /// Block lookups are reached through DataProcesser.BlockAbility.
        /// </summary>
        IDataProcessingAbility DataProcesser { get; }

        ICompressor Compressor { get; }
        IBase64 Base64 { get; }
        ICryptography Cryptography { get; }
    }

    /// <summary>
    /// Both calls take the flavor explicitly. Normal and URLSafe use different alphabets, so text
    /// should be decoded with the flavor that was used to encode it.
    /// </summary>
    public interface IBase64
    {
        string Encode(Base64Type type, byte[] data);
        byte[] Decode(Base64Type type, string data_string);
    }

    /// <summary>
    /// All four builders take the same security, fields and time range; they differ only in opening
    /// or closing auction and in live or history data. The range can come from
    /// ITimeRangeBuilder.Build.
    /// </summary>
    public interface ICallAuctionParameterFactory
    {
        Model.ICallAuctionParameters CreateOpeningAuction(Security security, IReadOnlyCollection<QuoteField> fields, Model.IBaseTimeRange timeRange);
        Model.ICallAuctionParameters CreateClosingAuction(Security security, IReadOnlyCollection<QuoteField> fields, Model.IBaseTimeRange timeRange);
        Model.ICallAuctionParameters CreateHistoryOpeningAuction(Security security, IReadOnlyCollection<QuoteField> fields, Model.IBaseTimeRange timeRange);
        Model.ICallAuctionParameters CreateHistoryClosingAuction(Security security, IReadOnlyCollection<QuoteField> fields, Model.IBaseTimeRange timeRange);
    }

    /// <summary>
    /// The overloads differ only in how the span is given: long begin and end, a period count with
    /// an end DateTime, a DateTime span, no span at all, or an IBaseTimeRange.
    /// </summary>
    public interface ICandleParameterFactory
    {
        /// <summary>
        /// Begin and end are long here, so only the argument type tells this overload from the
        /// DateTime one below.
        /// </summary>
        Model.ICandleQuoteParameters Create(Security security, IReadOnlyCollection<QuoteField> fields, RightStatus status, Period period, long beginTime, long endTime);

        /// <summary>
        /// The span is a uint count of periods plus an end DateTime, with no begin time.
        /// </summary>
        Model.ICandleQuoteParameters Create(Security security, IReadOnlyCollection<QuoteField> fields, RightStatus status, Period period, uint periodCount, DateTime endTime);

        Model.ICandleQuoteParameters Create(Security security, IReadOnlyCollection<QuoteField> fields, RightStatus status, Period period, DateTime beginTime, DateTime endTime);

        /// <summary>
        /// This overload takes no time bound of any kind.
        /// </summary>
        Model.ICandleQuoteParameters Create(Security security, IReadOnlyCollection<QuoteField> fields, RightStatus status, Period period);

        Model.ICandleQuoteParameters Create(Security security, IReadOnlyCollection<QuoteField> fields, RightStatus status, Period period, Model.IBaseTimeRange timeRange);

        /// <summary>
        /// 创建请求K线指标数据参数
        /// </summary>
        /// <param name="fieldsClassArray">指标</param>
        Model.ICandleIndicatorQuoteParameters CreateIndicator(Security security, RightStatus status, Period period, Weldalio.Core.Interfaces.Model.IBaseTimeRange timeRange, List<Model.CalcFieldsClass> fieldsClassArray);

    }

    /// <summary>
    /// Both overloads build one code request, from a collection of securities or from a single one.
    /// </summary>
    public interface ICodeParameterFactory
    {
        Model.ICodeParameters Create(IReadOnlyCollection<Security> securities);
        Model.ICodeParameters Create(Security security);
    }

    /// <summary>
    /// String in, string out. The AES pair takes the same key and iv parameters, and with AES the
    /// text comes back only with the key that encrypted it. SHA256Encrypt takes a single input;
    /// HmacSHA256 takes a message and a secret.
    /// </summary>
    public interface ICryptography
    {
        string AESEncrypt(string key, string value, string iv = "0000000000000000");
        string AESDecrypt(string key, string EncryptStr, string iv = "0000000000000000");
        string SHA256Encrypt(string input);
        string HmacSHA256(string message, string secret);
    }

    /// <summary>
    /// One property per request kind, so a caller reaches candle parameters through Candle.Create
    /// and so on. Order's factory is declared in Weldalio.Api.Quotes.Protocols.Factory.
    /// </summary>
    public interface IDataParameterFactory
    {
        IRealtimeParameterFactory Realtime { get; }
        ICandleParameterFactory Candle { get; }
        ITrendParameterFactory Trend { get; }
        ICodeParameterFactory Code { get; }
        ITickParameterFactory Tick { get; }
        Api.Quotes.Protocols.Factory.IOrderParameterFactory Order { get; }
        ISortParameterFactory Sort { get; }
        Interface.Factory.IBuildersFactory Builders { get; }
        Core.Interfaces.Factory.sub.IBusinessParametersFactory Business { get; }
        ITelsatixParameterFactory TelsatixBuilders { get; }
        ICallAuctionParameterFactory CallAuction { get; }
        IHistorySnapshotParameterFactory HistorySnapshot { get; }
    }

    public interface IDataProcessingAbility
    {
        Core.Interfaces.Ability.Block.IBlockAbility BlockAbility { get; }
    }

    /// <summary>
    /// Builds the two Telsatix query shapes: one by code selectors and indexes, one by time interval.
    /// </summary>
    public interface ITelsatixParameterFactory
    {
        /// <summary>
        /// PageInfo, Sort and Filters may be left out and then arrive as null; codeSelectors and
        /// Indexes have no default. ISpecificSortBuilder.Build already returns the
        /// List&lt;SpecificSort&gt; that Sort takes.
        /// </summary>
        DataAccess.Business.IQueryTelsatixSpecificParameters CreateSpecificParameters(DataAccess.Business.SpecificCodeSelectors codeSelectors,
         List<DataAccess.Business.SpecificIndexes> Indexes,
         DataAccess.Business.SpecificPageInfo PageInfo = null,
         List<DataAccess.Business.SpecificSort> Sort = null,
         DataAccess.Business.SpecificFilters Filters = null);

        /// <summary>
        /// Takes only a time range and an index list, the outputs of IIntervalTimeRangeBuilder and
        /// IIntervalIndexBuilder.
        /// </summary>
        DataAccess.Business.IQueryTelsatixIntervalParameters CreateIntervalParameters(DataAccess.Business.IntervalTimeRange TimeRange, List<DataAccess.Business.IntervalIndex> Indexes);
    }

    /// <summary>
    /// Both overloads take a snapshot date, fields and a sourceId string, for one security or for
    /// many.
    /// </summary>
    public interface IHistorySnapshotParameterFactory
    {
        Model.IHistorySnapshotParameters Create(DateTime snapshotDate, Security security, IReadOnlyCollection<QuoteField> fields, string sourceId);
        Model.IHistorySnapshotParameters Create(DateTime snapshotDate, IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields, string sourceId);
    }

    /// <summary>
    /// Each Add method returns the builder type, so calls chain until Build yields the
    /// IntervalIndex. Securities and codes can be added singly or as lists, and attributes may be
    /// left null.
    /// </summary>
    public interface IIntervalIndexBuilder
    {
        IIntervalIndexBuilder AddIntervalSecuritys(IList<Security> securities);
        IIntervalIndexBuilder AddIntervalCodes(IList<string> codes);
        IIntervalIndexBuilder AddIntervalSecurity(Security security);
        IIntervalIndexBuilder AddIntervalCode(string code);
        IIntervalIndexBuilder AddIntervalIndexinfo(string index_id, Dictionary<string, object> attributes = null);

        Core.Interfaces.DataAccess.Business.IntervalIndex Build();
    }

    /// <summary>
    /// FromOffSet takes an int here, while ITimeRangeBuilder.FromOffSet takes a uint. Build needs a
    /// timeType string and yields the range for CreateIntervalParameters.
    /// </summary>
    public interface IIntervalTimeRangeBuilder
    {
        IIntervalTimeRangeBuilder To(DateTime timeStamp);
        IIntervalTimeRangeBuilder From(DateTime timeStamp);
        IIntervalTimeRangeBuilder FromOffSet(int offset);

        Core.Interfaces.DataAccess.Business.IntervalTimeRange Build(string timeType);
    }

    /// <summary>
    /// Output takes a LogLevel and the text; which levels get written is up to the implementation.
    /// </summary>
    public interface ILogger
    {
        void Output(LogLevel level, string content);
    }

    /// <summary>
    /// Returns nothing. The args carry a NotifyEvents code and string parameters.
    /// </summary>
    public interface INotifyAbility
    {
        void NotifyEventTriggeredAsync(INotifyEventArgs args);
    }

    /// <summary>
    /// Code can only be read through this interface, while Params can also be replaced.
    /// </summary>
    public interface INotifyEventArgs
    {
        NotifyEvents Code { get; }
        IEnumerable<string> Params { get; set; }
    }

    /// <summary>
    /// Builds realtime parameters for one security or for a collection, with the fields asked for.
    /// </summary>
    public interface IRealtimeParameterFactory
    {
        Model.IRealtimeQuoteParameters Create(Security security, IReadOnlyCollection<QuoteField> fields);
        Model.IRealtimeQuoteParameters Create(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields);
    }

    /// <summary>
    /// The target can be a security collection, a Block or one security. Only the collection
    /// overload may leave out sortBegin and sortCount.
    /// </summary>
    public interface ISortParameterFactory
    {
        Model.ISortQuoteParmeters Create(IReadOnlyCollection<Security> securities, QuoteField sortField, SortOrder sortDirect, int sortBegin, int sortCount);

        Model.ISortQuoteParmeters Create(IReadOnlyCollection<Security> securities, QuoteField sortField, SortOrder sortDirect);

        Model.ISortQuoteParmeters Create(Block BlockId, QuoteField sortField, SortOrder sortDirect, int sortBegin, int sortCount);

        Model.ISortQuoteParmeters Create(Security security, QuoteField sortField, SortOrder sortDirect, int sortBegin, int sortCount);
    }

    /// <summary>
    /// Include, exclude and intersect each accept either a codeType string with code strings or a
    /// list of Security. Include also accepts a Block or a block Security. Build returns the
    /// SpecificCodeSelectors that CreateSpecificParameters takes.
    /// </summary>
    public interface ISpecificCodeSelectorsBuilder
    {
        //包含
        ISpecificCodeSelectorsBuilder IncludeCodes(string codeType, List<string> codes);
        ISpecificCodeSelectorsBuilder IncludeBlock(Block block);
        ISpecificCodeSelectorsBuilder IncludeBlockCode(Security blockCode);

        //排除
        ISpecificCodeSelectorsBuilder ExcludeCodes(string codeType, List<string> codes);

        //交集
        ISpecificCodeSelectorsBuilder IntersectionCodes(string codeType, List<string> codes);

        ISpecificCodeSelectorsBuilder IncludeCodes(List<Security> codes);
        ISpecificCodeSelectorsBuilder ExcludeCodes(List<Security> codes);
        ISpecificCodeSelectorsBuilder IntersectionCodes(List<Security> codes);

        Core.Interfaces.DataAccess.Business.SpecificCodeSelectors Build();
    }

    /// <summary>
    /// Build takes an int indexSubscript as well as the operators added with SpecificOperator,
    /// which pairs a symbol string with an object value.
    /// </summary>
    public interface ISpecificFiltersBuilder
    {
        ISpecificFiltersBuilder SpecificOperator(string symbol, object value);

        Core.Interfaces.DataAccess.Business.SpecificFilters Build(int indexSubscript);
    }

    /// <summary>
    /// TimeStamp and TimeType take strings here, not DateTime values; the indexId is given only at
    /// Build.
    /// </summary>
    public interface ISpecificIndexesBuilder
    {
        ISpecificIndexesBuilder TimeStamp(string timeStamp);

        ISpecificIndexesBuilder TimeType(string timeType);

        ISpecificIndexesBuilder Attributes(Dictionary<string, object> attributes);

        Core.Interfaces.DataAccess.Business.SpecificIndexes Build(string indexId);
    }

    /// <summary>
    /// PageSize and PageBegin chain, and Build makes the SpecificPageInfo.
    /// </summary>
    public interface ISpecificPageInfoBuilder
    {
        ISpecificPageInfoBuilder PageSize(int pageSize);

        ISpecificPageInfoBuilder PageBegin(int pageBegin);

        Core.Interfaces.DataAccess.Business.SpecificPageInfo Build();
    }

    /// <summary>
    /// Each AddSpecificSort adds an int idx with a type string. Build returns a list, ready for the
    /// Sort argument.
    /// </summary>
    public interface ISpecificSortBuilder
    {
        ISpecificSortBuilder AddSpecificSort(int idx, string type);

        List<Core.Interfaces.DataAccess.Business.SpecificSort> Build();
    }

    /// <summary>
    /// Six shapes: a count, nothing, a start and end, a start and end with a trade date, an
    /// IBaseTimeRange, or a count with a long end time. IOrderParameterFactory repeats the same six
    /// shapes.
    /// </summary>
    public interface ITickParameterFactory
    {
        Model.ITickQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count);

        Model.ITickQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields);

        Model.ITickQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime);

        Model.ITickQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime, DateTime tradeDate);

        Model.ITickQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, Model.IBaseTimeRange timeRange);

        Model.ITickQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count, long endTime);
    }

    /// <summary>
    /// Each end has a DateTime and a long overload, plus an open form through ToLatest and
    /// FromEarliest. OnToday and OnTradeDate select a trading day, given as a uint or a DateTime.
    /// FromOffSet takes a uint, so it cannot be passed a negative offset. Build gives the
    /// IBaseTimeRange that the candle, tick, trend, order and call-auction factories accept.
    /// </summary>
    public interface ITimeRangeBuilder
    {
        ITimeRangeBuilder To(DateTime timeStamp);

        ITimeRangeBuilder To(long timeStamp);

        ITimeRangeBuilder ToLatest();

        ITimeRangeBuilder FromEarliest();

        ITimeRangeBuilder From(long timeStamp);

        ITimeRangeBuilder From(DateTime timeStamp);

        ITimeRangeBuilder FromOffSet(uint offsetDuration);

        ITimeRangeBuilder OnToday();

        ITimeRangeBuilder OnTradeDate(uint tradeDate);

        ITimeRangeBuilder OnTradeDate(DateTime tradeDate);

        Model.IBaseTimeRange Build();
    }

    /// <summary>
    /// Builds trend parameters with no span, a DateTime span or an IBaseTimeRange.
    /// </summary>
    public interface ITrendParameterFactory
    {
        Model.ITrendQuotePamameters Create(Security security, IReadOnlyCollection<QuoteField> fields);
        Model.ITrendQuotePamameters Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime beginTime, DateTime endTime);
        Model.ITrendQuotePamameters Create(Security security, IReadOnlyCollection<QuoteField> fields, Core.Interfaces.Model.IBaseTimeRange timeRange);
    }

    /// <summary>
    /// Runs from Error at 0 to Debug at 4, so Error is the default value.
    /// </summary>
    public enum LogLevel
    {
        Error,
        Warning,
        Info,
        Prompt,
        Debug,
    }

    /// <summary>
    /// Success has the implicit value 0, and the other codes start at 10, so 1 to 9 are unused.
    /// PassportChanged, PassportUpdated and PASSPORT_UPDATE all equal AuthPassortUpdated (11). They
    /// therefore compare equal, only one of them can be a switch case, and ToString on 11 may
    /// return any of the four names.
    /// </summary>
    public enum NotifyEvents
    {
        Success,                // 成功
        AuthExpired = 10,       // passport失效
        AuthPassortUpdated = 11, // passport被刷新
        // The same passport refresh under the names its senders and receivers use.
        PassportChanged = AuthPassortUpdated,
        PassportUpdated = AuthPassortUpdated,
        PASSPORT_UPDATE = AuthPassortUpdated,
        ClientVersionIsSupport = 12,
        ConnectionFailed = 13,
        DataSessionDispose = 14,
        NODIFY_EVENT_FAVOURITE_TAB_CHANGED = 15,
        Notify_Kickout = 16,
        TCP_CONNCET_SUCCESS = 17,
    }

    /// <summary>
    /// Aliases share values, so names with the same number compare equal and cannot be separate
    /// cases in one switch. ToString on a shared number may return any of its names.
    /// </summary>
    public enum ServiceTypeV4
    {
        Login = 0,
        /// <summary>
        /// BasicQuotes, HqBase and CurveDataQueryService are all 10.
        /// </summary>
        BasicQuotes = 10,
        /// <summary>
        /// The quotes base service: its value is read from the V4 requests that pass the bare number 10
        /// with the same HqBase tag.
        /// </summary>
        HqBase = 10,
        Sort = 12,
        Indicator = 13,
        SnapshotSubscribe = 51,
        PushMsgs = 1000,
        PushReceipt = 1001,
        /// <summary>
        /// 307 and 310 come after 1000 and 1001 in the listing but are numerically smaller, so
        /// declaration order is not numeric order.
        /// </summary>
        StockWatchSubscribe = 307,
        OptionBlockSubscribe = 310,

        // The members below are named by callers. Where the same request is written in another copy
        // with a value or a number, that value is taken; each group of names that copies use for one
        // request shares one value.
        CurveDataQueryService = HqBase,
        StockWatch = StockWatchSubscribe,
        OptionBlock = OptionBlockSubscribe,
        Weldalio_DataServer = OptionBlockSubscribe,
        PersonalSubscribe = PushMsgs,
        PersonalPushReceipt = PushReceipt,
        /// <summary>
        /// From here the new values count up by one, from 1002 to 1020. A new member must take a
        /// number not yet used, or it becomes an alias of the member that holds that number.
        /// </summary>
        Realtime = 1002,
        Quote = Realtime,
        Weldalio_Quote = Realtime,
        RealtimeDataProvisionDDE = Realtime,
        SecuritiesTrend = Realtime,
        GmsGateway = Realtime,
        Trend = 1003,
        DmsCompute = 1004,
        TickQuote = 1005,
        BaseDataQuery = TickQuote,
        Candle = 1006,
        QuoteRealtimePreMarket = 1007,
        one_item_one_field = QuoteRealtimePreMarket,
        SortQuote = 1008,
        CandleV4 = 1009,
        CandleIndicatorV4 = 1010,
        CandleIndicator = 1011,
        RtSh = 1012,
        Code = 1013,
        HQue = 1014,
        HqQuotes = 1015,
        HqSub = 1016,
        DhsSubscribleData = 1017,
        Market = 1018,
        Caoke = 1019,
        Ssea = 1020,
    }
}
