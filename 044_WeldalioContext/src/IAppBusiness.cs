/*
 * Groups the business services into one IWeldalioInterface. From one resolved object a plugin can
 * reach market time, stock search, block, industry, concept, index, region and wind direction
 * managers, as well as related securities, limit states, membership lookup, multi-stock, Claw and
 * client context.
 */
namespace Weldalio.Context
{
    public interface IAppBusiness : IWeldalioInterface
    {
        IMarketTimeManager MarketTimeManager { get; }

        IStockQuery StockQuery { get; }

        IBlockManager BlockManager { get; }

        IIndustryManager IndustryManager { get; }

        IConceptManager ConceptManager { get; }

        IJalsavanIndexManager JalsavanIndexManager { get; }

        IRegionIndexManager RegionIndexManager { get; }

        IWindDirectionManager WindDirectionManager { get; }

        IRelatedSecurityManager RelatedSecurityManager { get; }

        ILimitStateManager LimitStateManager { get; }

        ISecurityBelongTo SecurityBelongTo { get; }

        IMultiStock MultiStock { get; }

        IClawManager ClawManager { get; }

        IClientContextManager ClientContextManager { get; }
    }
}
