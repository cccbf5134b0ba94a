/*
 * Serves as the application-wide service directory behind IBrisaLioContext. Nearly every property
 * calls Singleton<T>.GetInstance() for its implementation type on each read, and this class keeps
 * no reference to the result. The exceptions are GlobalTimer and DataAccessor, which come from
 * static members of GlobalTimers and DataCenter, and BlockManager, which is built lazily and
 * cached in a field of this instance. Members implemented explicitly can be read only through an
 * IBrisaLioContext reference. The public ones can also be read on the concrete class, which
 * WeldalioContext.AppContextImpl returns.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.ContextImpl;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.Context.Misc;

namespace Product.Voyager
{
    public class BrisaLioContext : IBrisaLioContext
    {
        /// <summary>
        /// This is an explicit implementation, so code holding a BrisaLioContext must cast to
        /// IBrisaLioContext to read it; the other explicit members below behave the same way.
        /// </summary>
        IAppInfo IBrisaLioContext.AppInfo
        {
            get
            {
                return Singleton<AppInfo>.GetInstance();
            }
        }

        IAppCommand IBrisaLioContext.AppCommand
        {
            get
            {
                return Singleton<BrisaLioCommand>.GetInstance();
            }
        }

        IComparableCompanyManager IBrisaLioContext.ComparableCompanyManager
        {
            get
            {
                return Singleton<ComparableCompanyManager>.GetInstance();
            }
        }

        IAiSimilarityManager IBrisaLioContext.AiSimilarityManager
        {
            get
            {
                return Singleton<AiSimilarityManager>.GetInstance();
            }
        }

        IDanmakuManager IBrisaLioContext.DanmakuManager
        {
            get
            {
                return Singleton<DanmakuManager>.GetInstance();
            }
        }

        ISimpleF10Manager IBrisaLioContext.SimpleF10Manager
        {
            get
            {
                return Singleton<SimpleF10Manager>.GetInstance();
            }
        }

        IStockMineManager IBrisaLioContext.StockMineManager
        {
            get
            {
                return Singleton<StockMineManager>.GetInstance();
            }
        }

        IMessageCenter IBrisaLioContext.MessageCenter
        {
            get
            {
                return Singleton<MessageCenter>.GetInstance();
            }
        }

        /// <summary>
        /// Because StockQuery is public rather than explicit, it can also be read straight from the
        /// concrete BrisaLioContext.
        /// </summary>
        public IStockQuery StockQuery
        {
            get
            {
                return Singleton<StockQuery>.GetInstance();
            }
        }
        /// <summary>
        /// 全局通用的显示设置管理器，所有显示设置的管理都在该接口内
        /// </summary>
        IDisplaySchemeManager IBrisaLioContext.DisplaySchemeManager
        {
            get
            {
                return Singleton<DisplaySchemeManager>.GetInstance();
            }
        }

        IGlobalTimer IBrisaLioContext.GlobalTimer
        {
            // The timer is not resolved through Singleton<T>; it comes from the static
            // GlobalTimers.Instance member instead.
            get { return GlobalTimers.Instance; }
        }

        IDataAccessor IBrisaLioContext.DataAccessor
        {
            get
            {
                // The accessor is likewise taken from the static DataCenter.DataAccessor rather
                // than from a Singleton<T> lookup.
                return DataCenter.DataAccessor;
            }
        }

        IServiceStatusCenter IBrisaLioContext.ServiceStatusCenter
        {
            get
            {
                // This goes through the public ServiceStatusCenterImpl getter, so the interface
                // view and the concrete view come from the same
                // Singleton<ServiceStatusCenter>.GetInstance() call.
                return ServiceStatusCenterImpl;
            }
        }

        IMeasurablity IBrisaLioContext.Measurablity
        {
            get
            {
                return Singleton<Measurablity>.GetInstance();
            }
        }

        ICloudStorage IBrisaLioContext.CloudStorage
        {
            get
            {
                return Singleton<CloudStorage>.GetInstance();
            }
        }

        /// <summary>
        /// Unlike the other services this one belongs to this context instance, so each
        /// BrisaLioContext gets its own BlockManager.
        /// </summary>
        private IBlockManager? _blockManager;
        public IBlockManager BlockManager
        {
            get
            {
                // The manager is created on the first read only, and every later read on this
                // instance returns the cached object, so any state it holds lasts as long as this
                // context.
                if (_blockManager == null)
                {
                    // A new holder is created here, but it still points at the static
                    // WeldalioContextInstance, so the manager reaches the process-wide context, not
                    // necessarily the one that owns this app context.
                    _blockManager = new BlockManager(new WeldalioContextHolder());
                }
                return _blockManager;
            }
        }

        IIndustryManager IBrisaLioContext.IndustryManager
        {
            get
            {
                return Singleton<IndustryManager>.GetInstance();
            }
        }

        /// <summary>
        /// This exposes the concrete ServiceStatusCenter type for callers that want it instead of
        /// IServiceStatusCenter; the explicit interface property above returns this same result.
        /// </summary>
        public ServiceStatusCenter ServiceStatusCenterImpl
        {
            get
            {
                return Singleton<ServiceStatusCenter>.GetInstance();
            }
        }

        /// <summary>
        /// From here on the members are public implementations, and each one still fetches its
        /// manager through Singleton&lt;T&gt;.GetInstance() on every read.
        /// </summary>
        public IBusinessSetting BusinessSetting
        {
            get
            {
                return Singleton<BusinessSetting>.GetInstance();
            }
        }

        public IToolSet ToolSet
        {
            get
            {
                return Singleton<ToolSet>.GetInstance();
            }
        }

        public IMarketTimeManager MarketTimeManager
        {
            get
            {
                return Singleton<MarketTimeManager>.GetInstance();
            }
        }

        public IConceptManager ConceptManager
        {
            get
            {
                return Singleton<ConceptManager>.GetInstance();
            }
        }

        public IJalsavanIndexManager JalsavanIndexManager
        {
            get
            {
                return Singleton<JalsavanIndexManager>.GetInstance();
            }
        }

        public IRegionIndexManager RegionIndexManager
        {
            get
            {
                return Singleton<RegionIndexManager>.GetInstance();
            }
        }

        public IWindDirectionManager WindDirectionManager
        {
            get
            {
                return Singleton<WindDirectionManager>.GetInstance();
            }
        }
        public IRelatedSecurityManager RelatedSecurityManager
        {
            get
            {
                return Singleton<RelatedSecurityManager>.GetInstance();
            }
        }

        public IMiscHelper MiscHelper
        {
            get
            {
                return Singleton<MiscHelper>.GetInstance();
            }
        }

        public IApmCenter ApmCenter
        {
            get
            {
                return Singleton<ApmCenter>.GetInstance();
            }
        }

        /// <summary>
        /// Hevo统计分析
        /// </summary>
        public IWeldalioBratenor WeldalioBratenor
        {
            get
            {
                return Singleton<WeldalioBratenor>.GetInstance();
            }
        }

        /// <summary>
        /// Like the rest, this getter holds no state of its own, so swapping the implementation
        /// means changing only the type argument here.
        /// </summary>
        public IContentSecurityChecker ContentSecurityChecker
        {
            get
            {
                return Singleton<ContentSecurityChecker>.GetInstance();
            }
        }
    }
}
