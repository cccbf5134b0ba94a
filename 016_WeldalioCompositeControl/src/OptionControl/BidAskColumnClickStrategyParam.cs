/*
 * Carries an option trade control manager as a parameter for a field-associated component.
 */
namespace Weldalio.CompositeControl.OptionControl
{
    public class BidAskColumnClickStrategyParam : Weldalio.Interface.FieldAssociatedComponentParam
    {
        
        public OptionTradeSecurityCtlManager CtlManager { get; set; }
        public BidAskColumnClickStrategyParam()
        {
        }
    }
}
