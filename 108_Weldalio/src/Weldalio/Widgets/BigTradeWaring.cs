using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The full-market big-trade push widget that <see cref="BigTradeWaringModule"/> makes: the chart grid's tools menu
    /// and 063's bidding-price menu create it once by its key and then only set its switches. It drives the SDK's push
    /// list (<see cref="Weldalio.Sdk.BigTradeWaring"/>), whose own window opens with the subscription.
    /// </summary>
    public class BigTradeWaring : Widget, IBigTradeWaringSub
    {
        private readonly Weldalio.Sdk.BigTradeWaring _pushList;

        public BigTradeWaring(ViewableModule module) : base(module)
        {
            _pushList = new Weldalio.Sdk.BigTradeWaring();
        }

        /// <summary>Set on opening: subscribes the two markets' big trades again and opens the list's window.</summary>
        public bool IsFirstDoSub
        {
            set => _pushList.DoSubScibe(value, true);
        }

        /// <summary>Set true on closing from the menu: the subscriptions stop.</summary>
        public bool IsCancel
        {
            set
            {
                if (value)
                {
                    _pushList.CancelSubScibe();
                }
            }
        }
    }
}
