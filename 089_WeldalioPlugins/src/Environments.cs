/*
 * Builds and caches plugin environments keyed by EnvironmentNames through one private static
 * instance. GetEnvironment checks the cache first. On a miss it calls CreateEnvironment, which
 * looks up the mapped Type, instantiates it with Activator and gives EnvironmentBase instances the
 * enum name. Only non-null results are cached. GetResourceString resolves an environment the same
 * way and reads a resource from it, falling back to the key itself.
 */
using System;
using System.Collections.Generic;
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    ///     插件包所有环境的工厂类
    /// </summary>
    public class Environments
    {
        /// <summary>
        /// Holds one shared instance per name once GetEnvironment has created it; the shown code
        /// only adds entries and never removes them.
        /// </summary>
        protected readonly Dictionary<EnvironmentNames, IEnvironment> MTPluginEnvironmentDicCaches =
            new Dictionary<EnvironmentNames, IEnvironment>();

        /// <summary>
        /// Maps each name to the concrete class to instantiate. Every EnvironmentNames member has
        /// an entry, and CefWebMTEnvironment maps to WebMTEnvironment.
        /// </summary>
        protected Dictionary<EnvironmentNames, Type> EnvironmentsDic = new Dictionary<EnvironmentNames, Type>
        {
            {EnvironmentNames.CommonMTEnvironment, typeof(CommonMTEnvironment)},
            {EnvironmentNames.DataAnalysisMTEnvironment, typeof(DataAnalysisMTEnvironment)},
            {EnvironmentNames.FinancePageMTEnvironment, typeof(FinancePageMTEnvironment)},
            {EnvironmentNames.LimitupGeneMTEnvironment, typeof(LimitupGeneMTEnvironment)},
            {EnvironmentNames.IntelligentDiagnosisMTEnvironment, typeof(IntelligentDiagnosisMTEnvironment)},
            {EnvironmentNames.WatchAssistMTEnvironment, typeof(WatchAssistMTEnvironment)},
            {EnvironmentNames.NewBidAskBoardMTEnvironment, typeof(NewBidAskBoardMTEnvironment)},
            {EnvironmentNames.NewWatchMTEnvironment, typeof(NewWatchMTEnvironment)},
            {EnvironmentNames.TradingHistoryMTEnvironment, typeof(TradingHistoryMTEnvironment)},
            {EnvironmentNames.CapitalFlowMTEnvironment, typeof(CapitalFlowMTEnvironment)},
            {EnvironmentNames.MiniChartGroupMTEnvironment, typeof(MiniChartGroupMTEnvironment)},
            {EnvironmentNames.FavoriteBlockMTEnvironment, typeof(FavoriteBlockMTEnvironment)},
            {EnvironmentNames.AllASharesMTEnvironment, typeof(AllASharesMTEnvironment)},
            {EnvironmentNames.TransactionDetailsMTEnvironment, typeof(TransactionDetailsMTEnvironment)},
            {EnvironmentNames.FinanceNetBuyMTEnvironment, typeof(FinanceNetBuyMTEnvironment)},
            {EnvironmentNames.FinanceNetSellMTEnvironment, typeof(FinanceNetSellMTEnvironment)},
            {EnvironmentNames.LimitupIntensityMTEnvironment, typeof(LimitupIntensityMTEnvironment)},
            {EnvironmentNames.CefWebMTEnvironment, typeof(WebMTEnvironment)},
            {EnvironmentNames.IndexHeatmapMTEnvironment,typeof(IndexHeatmapMTEnvironment)},
            {EnvironmentNames.FlashNewsMTEnvironment, typeof(FlashNewsMTEnvironment)},
            {EnvironmentNames.MarketVolatilityMTEnvironment, typeof(MarketVolatilityMTEnvironment)},
            {EnvironmentNames.SummaryRankMTEnvironment,typeof(SummaryRankMTEnvironment)},
            {EnvironmentNames.IndustryStyleMTEnvironment, typeof(IndustryStyleMTEnvironment)},
            { EnvironmentNames.PerformanceTrendMTEnvironment,typeof(PerformanceTrendMTEnvironment)}

        };

        /// <summary>
        ///     根据指定环境名称创建一个环境实例
        /// </summary>
        public IEnvironment CreateEnvironment(EnvironmentNames environmentName)
        {
            IEnvironment iEnvironment = null;
            Type t;
            // A name without an entry leaves iEnvironment null, and a mapped type that does not
            // implement IEnvironment also yields null through the as-cast.
            // Activator.CreateInstance throws if the type has no public parameterless constructor.
            if (EnvironmentsDic.TryGetValue(environmentName, out t))
                iEnvironment = Activator.CreateInstance(t) as IEnvironment;

            // Only EnvironmentBase instances get a name; for example, CapitalFlowMTEnvironment
            // yields the EnvironmentName "CapitalFlowMTEnvironment".
            var environmentBase = iEnvironment as EnvironmentBase;
            if (environmentBase != null) environmentBase.EnvironmentName = environmentName.ToString();

            return iEnvironment;
        }

        /// <summary>
        /// The constructor is private, so the static _current is the only instance and all caching
        /// goes through it.
        /// </summary>
        private Environments()
        {
        }

        public static IEnvironment GetEnvironment(EnvironmentNames environmentName)
        {
            IEnvironment environment = null;
            // A cache hit returns the same instance on each call, so every caller shares its
            // state.
            if (_current.MTPluginEnvironmentDicCaches.TryGetValue(environmentName, out environment))
            {
                return environment;
            }

            environment = _current.CreateEnvironment(environmentName);
            // A null result is not cached, so a later call for that name tries to create it again.
            if (environment != null)
            {
                _current.MTPluginEnvironmentDicCaches[environmentName] = environment;
            }
            return environment;
        }

        public  static  string GetResourceString(EnvironmentNames environmentName,string resourcekey)
        {
          IEnvironment environment= GetEnvironment(environmentName);
            if (environment == null)
            {
                // When no environment exists, the key itself is returned in place of a resource
                // value.
                return resourcekey;
            }
            else
            {
              return environment[resourcekey];
            }

        }

        private static Environments _current
        {
            get;
            set;
        } = new Environments();
    }
}
