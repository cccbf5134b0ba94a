/*
 * Holds the per-user business managers behind IUserBusiness. Most are explicit get-only
 * auto-properties, so they can be read only through an IUserBusiness reference and assigned only
 * during construction of this class.
 */
using Weldalio.Context;
using Weldalio.Core.StockAlert;

namespace Product.Voyager
{
    public class UserBusiness : IUserBusiness
    {
        public Weldalio.Context.SelfStockManager SelfStockManagerImpl { get; }
        
        IMarkManager IUserBusiness.MarkManager { get; }

        IStickyNoteManager IUserBusiness.StickyNoteManager { get; }

        /// <summary>
        /// This returns the public SelfStockManagerImpl, so callers using the interface and callers
        /// using the concrete class see the same Weldalio.Context.SelfStockManager object.
        /// </summary>
        ISelfStockManager IUserBusiness.SelfStockManager
        {
            get
            {
                return SelfStockManagerImpl;
            }
        }

        ISelfBlockManager IUserBusiness.SelfBlockManager { get; }

        IStrategyBlockManager IUserBusiness.StrategyBlockManager { get; }

        ISpecialAttentionManager IUserBusiness.SpecialAttentionManager { get; }

        IDrawLineManager IUserBusiness.LineManager { get; }

        IStockAlertManager IUserBusiness.StockAlertManager { get; }

        IIndicatorManager IUserBusiness.IndicatorManager { get; }

        ITableHeaderManager IUserBusiness.TableHeaderManager { get; }

        ISelfFormulaManager IUserBusiness.SelfFormulaManager { get; }

        IHoldStockManager IUserBusiness.HoldStockManager { get; }

        IRecentSecurityManager IUserBusiness.RecentSecurityManager { get; }
    }
}
