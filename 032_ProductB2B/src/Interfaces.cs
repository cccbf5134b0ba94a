/*
 * Declares the contracts the program codes against for announcements, watch lists, phone binding,
 * notices, holdings, imports, in-trade calculation and text encoding. It also declares a generic
 * producer and customer pair for pooled items. Only signatures live here. Behavior, thread use and
 * error handling all come from whatever implementation a caller is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Product.B2B
{
    /// <summary>
    /// 公告管理
    /// </summary>
    public interface IAnnouncementManager
    {
        void ShowHistoryAnnouncementWindow();

        void ShowEffectiveAnnouncementWindow();

        /// <summary>
        /// Reminder state is looked up by announcement id. SetRemindToday writes the flag that
        /// IsRemindToday reads for the same id.
        /// </summary>
        bool IsRemindToday(int id);

        void SetRemindToday(int id, bool isremind);
    }

    public interface IAsyncWatchListParser
    {
        /// <summary>
        /// Because of params, callers may pass any number of paths, including none. The result maps
        /// each key string to a list of securities.
        /// </summary>
        Task<Dictionary<string, List<Security>>> ParseToAccountSecuritiesDictionaryAsync(params string[] filePaths);
    }

    public interface IAuthCenterSpecial
    {
        string GetSpecialAuthStr();
    }

    /// <summary>
    /// 手机绑定
    /// </summary>
    public interface IBindPhone
    {
        Task<CommonRespond> BindPhoneAsync(string phone, string verifyCode);

        Task<CommonRespond> UnBindPhoneAsync(string phone, string verifyCode);

        Task<BindedInfo> IsBindedAsync();

        Task<Stream> GetGraphCodeImageStreamAsync();

        Task<CommonRespond> InvokeSmsCodeSendAsync(string phone, string graphyCode, string type);
    }

    /// <summary>
    /// Both generic contracts constrain T to reference types. A producer and a customer over the
    /// same T therefore fit together: DoCustomeAndRemove is handed the producer it works on.
    /// </summary>
    public interface IConfigurableCustomer<T> where T : class
    {
        Task<bool> DoCustomeAndRemove(IProducer<T> producer, CustomeArgs<T> customeArgs);
    }

    public interface IHoldStockParse
    {
        void RequestHoldStock();

        void DealReplyInfo(object replyInfo);
    }

    internal interface IHttpNotify
    {
        void SetUserId(string userId);

        Task<string> GetInfoList();

        Task<string> GetMessageContent(string msgId);

        Task SetMessageRead(List<string> msgIds);
    }

    public interface IImportProject
    {
        void Import(string programName);
    }

    internal interface IInnerBase64
    {
        byte[] Decode(string data_string);

        string Encode(byte[] data);
    }

    public interface IIntradeCalculatorInterface
    {
        object Calculator(Security security, Dictionary<Field, object> dic);

        Field GetCalcField();
    }

    public interface IL2RightsItem
    {
        string LeftDays { get; set; }

        string LeftDate { get; set; }
    }

    internal interface ILatestVersionGetable
    {
        string lastOnlineVersion { get; }
    }

    public interface IOperation
    {
        void StartRequest();
    }

    /// <summary>
    /// Holds items until consumers take them. Consumers read through GetProducts and then hand back
    /// the used items to RemoveProducts. The two events report additions and removals.
    /// </summary>
    public interface IProducer<T> where T : class
    {
        Task AddProductAsync(T products, bool isAwaitable = true);

        bool RemoveProducts(IEnumerable<T> usedProducts);

        /// <summary>
        /// By default this asks for up to int.MaxValue items, gives no predicate, and leaves
        /// isNewerFirstUse off.
        /// </summary>
        IEnumerable<T> GetProducts(int productSize = int.MaxValue, Func<T, bool> filterPredicate = null, bool isNewerFirstUse = false);

        void InitProducts(IEnumerable<T> baseBehaviors);

        event Action ProductCreated;

        event Action ProductRemoved;

        /// <summary>
        /// Exposes a SemaphoreSlim that callers can wait on and release around their work with the
        /// items.
        /// </summary>
        SemaphoreSlim Semaphore { get; }
    }

    public interface IWatchListBlockDataSource
    {
        Task<PushSelfBlockNamesRespond> PushAllSelfBlockNames(BlockList blockList);

        Task<PushSelfBlockNamesRespond> UpdateBlockStockData(BlockList changedBlocks);

        Task<BlockList> FetchSelfBlocks(long blockVersion);
    }

    public interface IWatchListFilesFinder
    {
        SearceWatchListFilesResult SearceWatchListFiles(KeyValuePair<string, string> programInfo);
    }

    /// <summary>
    /// The cache folder and the cache file path are read-only here. Initialize takes the base URL
    /// and user info, while Query and Upload are asynchronous.
    /// </summary>
    public interface IWatchListOnlineProtocol
    {
        string WatchListCacheFolder { get; }

        string WatchListCacheFilePath { get; }

        void Initialize(string baseUrl, WatchListUserInfo userInfo);

        Task<SelfStockStamp> Query();

        Task<bool> Upload(IEnumerable<Weldalio.Sdk.UserSecurity> fullWatchlist);
    }
}
