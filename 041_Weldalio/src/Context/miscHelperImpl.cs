/*
 * Registers a large set of services with an interface factory and hands them back through typed
 * properties. MiscHelperImpl.RegisterInterface keeps the factory and adds one resolver delegate
 * per interface; most return a Singleton<T> instance, and some return a static instance or Current
 * object from the SDK. It then registers itself as IMiscHelper. Most properties resolve through
 * the kept factory on every read, so they return null until RegisterInterface has run with a
 * non-null factory. The small classes after it are adapters that forward each call to an SDK or
 * common-library object and hold little or no state of their own.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Trade;
using Weldalio.Sdk.TradeProtocol;
using Weldalio.Util;
using System;
using System.Threading.Tasks;

namespace Weldalio.Context
{
    namespace Misc
    {
        partial class MiscHelperImpl : Singleton<MiscHelperImpl>, IMiscHelper
        {
            /// <summary>
            /// Stores the factory before any resolver is added, so the properties below read from
            /// the same factory that receives the registrations. If interfaceFactory is null, every
            /// ?. call is skipped and InterfaceFactory is set to null, so each factory-backed
            /// property then returns null. A second call replaces the stored factory and registers
            /// everything again on the new one; how a factory treats a repeated registration for
            /// the same interface is up to that factory.
            /// </summary>
            public void RegisterInterface(IInterfaceFactory interfaceFactory)
            {
                InterfaceFactory = interfaceFactory;

                // Each lambda captures nothing and only performs a lookup. No singleton is read
                // here: the GetInstance or static-property access runs only when the factory calls
                // the delegate, and it runs again on each call.
                interfaceFactory?.AddInterfaceResolver<IPersonalCenter>(() => { return Singleton<PersonalCenter>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ISpecialConfig>(() => { return Singleton<SpecialConfig>.GetInstance(); });
                // SDK-owned objects are resolved through their own static instance, Current or
                // get_instance members rather than Singleton<T>. The factory therefore hands out
                // whatever object those members return at the moment it calls the delegate.
                interfaceFactory?.AddInterfaceResolver<IWeldalioFunctionManager>(() => { return Weldalio.Sdk.WeldalioFunctionManager.instance; });
                interfaceFactory?.AddInterfaceResolver<ISelfBlockManager>(() => { return Singleton<SelfBlockManager>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IMessageDialog>(() => { return Singleton<MessageDialog>.GetInstance(); });
                // WenCaiHttpQuery, TradeClientControllerImpl, MiscInputHelper, BaseSet and
                // ListOperation are resolved through their own static GetInstance methods rather
                // than through Singleton<T>.
                interfaceFactory?.AddInterfaceResolver<IWencaiHttpQuery>(() => { return WenCaiHttpQuery.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IRealTimeDataRequester>(() => { return Singleton<RealTimeDataRequester>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ISecurityHelper>(() => { return Singleton<SecurityHelper>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ITipHelper>(() => { return Singleton<TipHelper>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ISelfStockHelper>(() => { return Singleton<SelfStockHelper>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IExplorerHelper>(() => { return Singleton<ExplorerHelper>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IMainMarketDomain>(() => { return Singleton<MainMarketDomain>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IStockLink>(() => { return Weldalio.Sdk.StockLinkClass.get_instance(); });
                interfaceFactory?.AddInterfaceResolver<ISystemInfoHelper>(() => { return Singleton<SystemInfoHelper>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ILanguageManager>(() => { return Singleton<LanguageManager>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IThemeManager>(() => { return Singleton<ThemeManager>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IStockNameCache>(() => { return Singleton<StockNameCache>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IOperationWeb>(() => { return Singleton<OperationWeb>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IUnitHelper>(() => { return Singleton<UnitHelper>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ILegalJudge>(() => { return Singleton<LegalJudge>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IGlobalTip>(() => { return Singleton<GlobalTip>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IEventAggregator>(() => { return Singleton<EventAggregator>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IFieldConvertors>(() => { return Singleton<FieldConvertors>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ISecurityToBlock>(() => { return Weldalio.Sdk.SecurityToBlock.instance; });
                interfaceFactory?.AddInterfaceResolver<IRelatedSecurityManager>(() => { return Singleton<RelatedSecurityManager>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<INotificationSetManger>(() => { return Weldalio.Sdk.NotificationSetManger.Current; });
                interfaceFactory?.AddInterfaceResolver<INotificationTypeManager>(() => { return Weldalio.Sdk.NotificationTypeManager.Instance; });
                interfaceFactory?.AddInterfaceResolver<IHuaCodeManager>(() => { return Weldalio.Sdk.HuaCodeManager.instance; });
                interfaceFactory?.AddInterfaceResolver<INotificationManager>(() => { return Weldalio.Sdk.NotificationManager.Current; });
                interfaceFactory?.AddInterfaceResolver<INotificationClient>(() => { return Weldalio.Sdk.NotificationClient.Current; });
                interfaceFactory?.AddInterfaceResolver<IStockWarnManager>(() => { return Singleton<StockWarnManager>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ITradeClientController>(() => { return TradeClientControllerImpl.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ISelfStockManager>(() => { return Singleton<SelfStockManager>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IInputHelper>(() => { return MiscInputHelper.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IHelpers>(() => { return Singleton<HelpersImpl>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ITimeZoneMarketInfoService>(() => { return Weldalio.Sdk.time_zone_market_info_service.instance; });
                interfaceFactory?.AddInterfaceResolver<ITimeHelper>(() => { return Singleton<TimeHelper>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ITrendDetailsDataCache>(() => { return Weldalio.Sdk.TrendDetailsDataCache.instance; });
                // The ITradeDataManager resolver returns TradeAccountManger.instance, whose type
                // name differs from the interface name. Searches for the interface name will not
                // find this class.
                interfaceFactory?.AddInterfaceResolver<ITradeDataManager>(() => { return TradeAccountManger.instance; });
                interfaceFactory?.AddInterfaceResolver<ITradeProtocolFactory>(() => { return Singleton<Weldalio.Sdk.TradeProtocol.TradeProtocolFactory>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IRegisterHotKey>(() => { return Weldalio.Sdk.RegisterHotKey.Current; });
                interfaceFactory?.AddInterfaceResolver<IAdRequester>(() => { return Singleton<AdRequester>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ISecurityExtension>(() => { return Singleton<SecurityExtension>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IBossKey>(() => { return Weldalio.Sdk.BossKey.Current; });
                interfaceFactory?.AddInterfaceResolver<IFormulas>(() => { return Singleton<Formulas>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IBaseSet>(() => { return BaseSet.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IListOperation>(() => { return ListOperation.GetInstance(); });
                // The property chain is evaluated each time the delegate runs, so the result
                // follows the current BaseSet object. If SystemConfig.Instance or its BaseSet is
                // null at that moment, the member access throws NullReferenceException. The
                // ISystemConfig resolver on the next line reaches a config object through
                // Singleton<SystemConfig> instead, which is a separate lookup route.
                interfaceFactory?.AddInterfaceResolver<IBossKeyConfig>(() => { return Weldalio.Sdk.Config.SystemConfig.Instance.BaseSet.BossKeyConfig; });
                interfaceFactory?.AddInterfaceResolver<ISystemConfig>(() => { return Singleton<SystemConfig>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IGridWidgetFactory>(() => { return Singleton<GridWidgetFactory>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IBlockStockFunc>(() => { return Singleton<BlockStockFunc>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IBelongBlock>(() => { return Singleton<BelongBlock>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IIpcHelper>(() => { return Singleton<IpcHelper>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IBlockStockHelper>(() => { return Singleton<BlockStockHelper>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IWindowHelper>(() => { return Singleton<WindowHelper>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IMainCapital>(() => { return Singleton<MainCapital>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<ILgtManager>(() => { return Singleton<LgtManager>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IInitTransXml>(() => { return Singleton<InitTransXml>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IAiTopBottom>(() => { return Singleton<AiTopBottom>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IMagicWave>(() => { return Singleton<MagicWave>.GetInstance(); });
                interfaceFactory?.AddInterfaceResolver<IWebAppManager>(() => { return Weldalio.Sdk.WebAppManager.instance; });
                interfaceFactory?.AddInterfaceResolver<IWebAppsData>(() => { return Weldalio.Sdk.WebAppsData.Accessor.instance; });
                interfaceFactory?.AddInterfaceResolver<IStockNameRequestManager>(() => { return Weldalio.Sdk.StockNameRequestManager.instance; });

                // This object is registered as a ready-made instance rather than through a
                // resolver, so resolving IMiscHelper from the factory returns this same object.
                // The class implements IMiscHelper, so the as-cast never yields null.
                interfaceFactory?.AddInterfaceInstance(this as IMiscHelper);
            }

            /// <summary>
            /// Set only by RegisterInterface, because the setter is private. It stays null until
            /// that method runs.
            /// </summary>
            public IInterfaceFactory InterfaceFactory { get; private set; }

            /// <summary>
            /// Each getter asks the factory on every read and caches nothing here. The result is
            /// whatever the factory returns for the interface at that moment, and it is null while
            /// InterfaceFactory is null.
            /// </summary>
            public IPersonalCenter PersonalCenter { get => InterfaceFactory?.GetInterface<IPersonalCenter>(); }
            public ISpecialConfig SpecialConfig { get => InterfaceFactory?.GetInterface<ISpecialConfig>(); }
            public IWeldalioFunctionManager WeldalioFunctionManager { get => InterfaceFactory?.GetInterface<IWeldalioFunctionManager>(); }
            public ISelfBlockManager SelfBlockManager { get => InterfaceFactory?.GetInterface<ISelfBlockManager>(); }
            public ISelfStockManager SelfStockManager { get => InterfaceFactory?.GetInterface<ISelfStockManager>(); }
            public IMessageDialog MessageDialog { get => InterfaceFactory?.GetInterface<IMessageDialog>(); }
            public IWencaiHttpQuery WencaiHttpQuery { get => InterfaceFactory?.GetInterface<IWencaiHttpQuery>(); }
            public IRealTimeDataRequester RealTimeDataRequester { get => InterfaceFactory?.GetInterface<IRealTimeDataRequester>(); }
            public ILgtManager LgtManager { get => InterfaceFactory?.GetInterface<ILgtManager>(); }
            public ISecurityHelper SecurityHelper { get => InterfaceFactory?.GetInterface<ISecurityHelper>(); }
            public ITipHelper TipHelper { get => InterfaceFactory?.GetInterface<ITipHelper>(); }
            public ISelfStockHelper SelfStockHelper { get => InterfaceFactory?.GetInterface<ISelfStockHelper>(); }
            public IExplorerHelper ExplorerHelper { get => InterfaceFactory?.GetInterface<IExplorerHelper>(); }
            public IMainMarketDomain MainMarketDomain { get => InterfaceFactory?.GetInterface<IMainMarketDomain>(); }
            public IBlockStockHelper BlockStockHelper { get => InterfaceFactory?.GetInterface<IBlockStockHelper>(); }
            public IStockLink StockLink { get => InterfaceFactory?.GetInterface<IStockLink>(); }
            public ISystemInfoHelper SystemInfoHelper { get => InterfaceFactory?.GetInterface<ISystemInfoHelper>(); }
            public IWindowHelper WindowHelper { get => InterfaceFactory?.GetInterface<IWindowHelper>(); }
            public ILanguageManager LanguageManager { get => InterfaceFactory?.GetInterface<ILanguageManager>(); }
            public IThemeManager ThemeManager { get => InterfaceFactory?.GetInterface<IThemeManager>(); }
            public IStockNameCache StockNameCache { get => InterfaceFactory?.GetInterface<IStockNameCache>(); }
            public IAdRequester AdRequester { get => InterfaceFactory?.GetInterface<IAdRequester>(); }
            public IOperationWeb OperationWeb { get => InterfaceFactory?.GetInterface<IOperationWeb>(); }
            public IUnitHelper UnitHelper { get => InterfaceFactory?.GetInterface<IUnitHelper>(); }
            public ILegalJudge LegalJudge { get => InterfaceFactory?.GetInterface<ILegalJudge>(); }
            public IGlobalTip GlobalTip { get => InterfaceFactory?.GetInterface<IGlobalTip>(); }
            public IEventAggregator EventAggregator { get => InterfaceFactory?.GetInterface<IEventAggregator>(); }
            public IFieldConvertors FieldConvertors { get => InterfaceFactory?.GetInterface<IFieldConvertors>(); }
            public ISecurityToBlock SecurityToBlock { get => InterfaceFactory?.GetInterface<ISecurityToBlock>(); }
            public IRelatedSecurityManager RelatedSecurityManager { get => InterfaceFactory?.GetInterface<IRelatedSecurityManager>(); }
            public INotificationSetManger NotificationSetManger { get => InterfaceFactory?.GetInterface<INotificationSetManger>(); }
            public INotificationManager NotificationManager { get => InterfaceFactory?.GetInterface<INotificationManager>(); }
            public INotificationClient NotificationClient { get => InterfaceFactory?.GetInterface<INotificationClient>(); }
            public INotificationTypeManager NotificationTypeManager { get => InterfaceFactory?.GetInterface<INotificationTypeManager>(); }
            public IInitTransXml InitTransXml { get => InterfaceFactory?.GetInterface<IInitTransXml>(); }
            public ISecurityExtension SecurityExtension { get => InterfaceFactory?.GetInterface<ISecurityExtension>(); }
            public IAiTopBottom AiTopBottom { get => InterfaceFactory?.GetInterface<IAiTopBottom>(); }
            public IMagicWave MagicWave { get => InterfaceFactory?.GetInterface<IMagicWave>(); }
            public IMainCapital MainCapital { get => InterfaceFactory?.GetInterface<IMainCapital>(); }
            public IWebAppManager WebAppManager { get => InterfaceFactory?.GetInterface<IWebAppManager>(); }
            public IWebAppsData WebAppsData { get => InterfaceFactory?.GetInterface<IWebAppsData>(); }
            public IInputHelper InputHelper { get => InterfaceFactory?.GetInterface<IInputHelper>(); }
            public IHelpers Helpers { get => InterfaceFactory?.GetInterface<IHelpers>(); }
            public IStockNameRequestManager StockNameRequestManager { get => InterfaceFactory?.GetInterface<IStockNameRequestManager>(); }
            public ITimeZoneMarketInfoService TimeZoneMarketInfoService { get => InterfaceFactory?.GetInterface<ITimeZoneMarketInfoService>(); }
            public IHuaCodeManager HuaCodeManager { get => InterfaceFactory?.GetInterface<IHuaCodeManager>(); }
            public ITimeHelper TimeHelper { get => InterfaceFactory?.GetInterface<ITimeHelper>(); }
            public IIpcHelper IpcHelper { get => InterfaceFactory?.GetInterface<IIpcHelper>(); }
            public ITradeClientController TradeClientController { get => InterfaceFactory?.GetInterface<ITradeClientController>(); }
            public ITrendDetailsDataCache TrendDetailsDataCache { get => InterfaceFactory?.GetInterface<ITrendDetailsDataCache>(); }
            public ITradeDataManager TradeDataManager { get => InterfaceFactory?.GetInterface<ITradeDataManager>(); }
            public ITradeProtocolFactory TradeProtocolFactory { get => InterfaceFactory?.GetInterface<ITradeProtocolFactory>(); }
            public IRegisterHotKey RegisterHotKey { get => InterfaceFactory?.GetInterface<IRegisterHotKey>(); }
            public IBossKey BossKey { get => InterfaceFactory?.GetInterface<IBossKey>(); }
            public IFormulas Formulas { get => InterfaceFactory?.GetInterface<IFormulas>(); }
            public ISystemConfig SystemConfig { get => InterfaceFactory?.GetInterface<ISystemConfig>(); }
            public IGridWidgetFactory GridWidgetFactory { get => InterfaceFactory?.GetInterface<IGridWidgetFactory>(); }
            /// <summary>
            /// Unlike its neighbours, this getter bypasses the factory and returns the
            /// Singleton&lt;BlockStockFunc&gt; instance directly. It works before RegisterInterface
            /// and with a null factory. A different IBlockStockFunc resolver registered on the
            /// factory elsewhere would not change what this property returns.
            /// </summary>
            public IBlockStockFunc BlockStockFunc { get => Singleton<BlockStockFunc>.GetInstance(); }
            public IStockWarnManager StockWarnManager { get => InterfaceFactory?.GetInterface<IStockWarnManager>(); }
            /// <summary>
            /// An auto-property initialized once when MiscHelperImpl is constructed. It never reads
            /// the factory. Because it has a public setter, assigning another implementation makes
            /// this property and the factory's IBelongBlock resolver return different objects.
            /// </summary>
            public IBelongBlock BelongBlock { get; set; } = Singleton<BelongBlock>.GetInstance();
        }


        /// <summary>
        /// Thin adapter over the operation server client (092's OperationWeb) for login, token and quit-window calls. Every
        /// member forwards to Weldalio.Common.OperationWeb.GetInstance().
        /// </summary>
        class OperationWeb : Singleton<OperationWeb>, IOperationWeb
        {
            /// <summary>
            /// Evaluated on every read by calling GetCurrentUserGroup. No value is cached in this
            /// adapter.
            /// </summary>
            public string CurrentUserGroup { get => Weldalio.Common.OperationWeb.GetInstance().GetCurrentUserGroup(); }
            /// <summary>
            /// Returns the library's Task unchanged and does not await it. Callers that await it
            /// therefore observe the library's completion and any exception it faults with.
            /// </summary>
            public Task GetTokenWithNoTokens()
            {
                return Weldalio.Common.OperationWeb.GetInstance().GetTokenWithNoTokens();
            }
            public void TelnoRexin()
            {
                Weldalio.Common.OperationWeb.GetInstance().TelnoRexin();
            }
            public void JudgeToken()
            {
                Weldalio.Common.OperationWeb.GetInstance().JudgeToken();
            }
            /// <summary>
            /// The arguments are passed through as given. The Window is returned exactly as the
            /// library builds it, with no extra setup here.
            /// </summary>
            public System.Windows.Window MakeQuitWindow(string title, string leftTitle, string imgFullPath)
            {
                return Weldalio.Common.OperationWeb.GetInstance().MakeQuitWindow(title, leftTitle, imgFullPath);
            }
        }

        /// <summary>
        /// Adapter over Weldalio.Sdk.personal_center.instance for string, bool and layout
        /// configuration values. It also re-raises that object's change notifications through its
        /// own events.
        /// </summary>
        class PersonalCenter : Singleton<PersonalCenter>, IPersonalCenter
        {
            /// <summary>
            /// Raised with the config key and its new string value, relayed from the SDK object's
            /// ConfigChanged event.
            /// </summary>
            public event Action<string, string> ConfigureValueChanged;
            /// <summary>
            /// Raised with the config key and its new bool value, relayed from the SDK object's
            /// BoolConfigChanged event.
            /// </summary>
            public event Action<string, bool> ConfigureBoolValueChanged;
            /// <summary>
            /// A fixed literal returned on every read. It is not obtained from the SDK object.
            /// </summary>
            public string BadValue { get => "bad_value"; }

            /// <summary>
            /// Protected, so no code outside this class or a class derived from it can call it
            /// directly. Both subscriptions are made here, so relaying starts when the instance is
            /// first created. A handler added to this class's events later does not receive changes
            /// raised before it attached. When no handler is attached, the ?.Invoke drops the
            /// notification.
            /// </summary>
            protected PersonalCenter()
            {
                Weldalio.Sdk.personal_center.instance.BoolConfigChanged += (config, value) =>
                {
                    ConfigureBoolValueChanged?.Invoke(config, value);
                };

                Weldalio.Sdk.personal_center.instance.ConfigChanged += (config, value) =>
                {
                    ConfigureValueChanged?.Invoke(config, value);
                };
            }

            /// <summary>
            /// defaultValue is passed through as-is. The meaning of a null default is decided by
            /// the SDK's GetBoolValue.
            /// </summary>
            public bool GetBoolValue(string strConfigKey, bool? defaultValue = null)
            {
                return Weldalio.Sdk.personal_center.instance.GetBoolValue(strConfigKey, defaultValue);
            }

            /// <summary>
            /// Both arguments are passed through unchanged. The returned string comes straight from
            /// the SDK's GetLayoutValue.
            /// </summary>
            public string GetLayoutValue(string PageInfo, string Key)
            {
                return Weldalio.Sdk.personal_center.instance.GetLayoutValue(PageInfo, Key);
            }

            /// <summary>
            /// Returns the SDK's string for the given key unchanged; no default or conversion is
            /// applied here.
            /// </summary>
            public string GetValue(string configuration)
            {
                return Weldalio.Sdk.personal_center.instance.GetValue(configuration);
            }

            /// <summary>
            /// Forwards to the SDK's resetvalue method under a differently cased name. The SDK's
            /// return value is passed back unchanged.
            /// </summary>
            public string ResetValue(string value)
            {
                return Weldalio.Sdk.personal_center.instance.resetvalue(value);
            }

            /// <summary>
            /// isNeedUpload defaults to true and is forwarded unchanged. The bool result is the
            /// SDK's own success value.
            /// </summary>
            public bool SetBoolValue(string configuration, bool value, bool isNeedUpload = true)
            {
                return Weldalio.Sdk.personal_center.instance.SetBoolValue(configuration, value, isNeedUpload);
            }

            /// <summary>
            /// isChecked is a string rather than a bool and is forwarded exactly as given.
            /// </summary>
            public bool SetLayoutValue(string configuration, string value, string isChecked)
            {
                return Weldalio.Sdk.personal_center.instance.SetLayoutValue(configuration, value, isChecked);
            }

            /// <summary>
            /// Same forwarding pattern as SetBoolValue, for string values. Any resulting change
            /// notification reaches subscribers through the ConfigureValueChanged relay set up in
            /// the constructor.
            /// </summary>
            public bool SetValue(string configuration, string value, bool isNeedUpload = true)
            {
                return Weldalio.Sdk.personal_center.instance.SetValue(configuration, value, isNeedUpload);
            }
        }

        /// <summary>
        /// Adapter that runs real-time field requests through the SDK, always passing the same
        /// requester list held by this instance.
        /// </summary>
        class RealTimeDataRequester : Singleton<RealTimeDataRequester>, IRealTimeDataRequester
        {
            /// <summary>
            /// The result maps each requested security to a dictionary of field values keyed by
            /// Field. The requester list is passed first; how the SDK splits fields among the
            /// requesters is decided inside RealTimeDataRequest.
            /// </summary>
            public Task<System.Collections.Generic.Dictionary<Weldalio.Core.Security, System.Collections.Generic.Dictionary<Weldalio.Core.Field, object>>> RequestRealTimeDataAsync(System.Collections.Generic.List<Weldalio.Core.Security> securityList, System.Collections.Generic.List<Weldalio.Core.Field> fields)
            {
                return Weldalio.Sdk.Biz.Request.RealTimeDataRequest.RequestRealTimeDataAsync(_fieldRquestInterfaces, securityList, fields);
            }

            /// <summary>
            /// Built once per instance and reused across calls. The same five requester objects
            /// serve every request, in this order: RequestTelsatix, RequestIWenCai,
            /// RequestV3Statscalc, RequestV2WithCache, RequestBelongIndustryNameV2. Any state they
            /// hold is shared between concurrent requests.
            /// </summary>
            System.Collections.Generic.List<Sdk.Biz.Request.IFieldRquestInterface> _fieldRquestInterfaces { get; } = new System.Collections.Generic.List<Sdk.Biz.Request.IFieldRquestInterface>()
            { new Sdk.Biz.Request.RequestTelsatix(), new Sdk.Biz.Request.RequestIWenCai(), new Sdk.Biz.Request.RequestV3Statscalc(), new Sdk.Biz.Request.RequestV2WithCache(), new Sdk.Biz.Request.RequestBelongIndustryNameV2() };
        }

        /// <summary>
        /// Stateless adapter over static functions of Weldalio.Sdk.releted_security_manager.
        /// </summary>
        class RelatedSecurityManager : Singleton<RelatedSecurityManager>, IRelatedSecurityManager
        {
            /// <summary>
            /// Returns the SDK's result for src unchanged; nothing in this method handles a null
            /// src or a null result.
            /// </summary>
            public Weldalio.Core.Security GetRelatedSecurity(Weldalio.Core.Security src)
            {
                return Weldalio.Sdk.releted_security_manager.get_releated_security(src);
            }

            /// <summary>
            /// Same forwarding as GetRelatedSecurity, returning the related security's name string
            /// from the SDK.
            /// </summary>
            public string GetRelatedSecurityName(Weldalio.Core.Security src)
            {
                return Weldalio.Sdk.releted_security_manager.get_releated_security_name(src);
            }
        }
    }
}
