namespace Weldalio.Sdk
{
    /// <summary>
    /// The operation server's switches as the security header reads them.
    /// </summary>
    public class OperationClass
    {
        /// <summary>The operation switch that turns on the quote-delayed mark.</summary>
        public const string ShowQuoteDelayedSwitch = "ShowQuoteDelayed";

        private static readonly OperationClass _instance = new OperationClass();

        public static OperationClass Getinstance()
        {
            return _instance;
        }

        /// <summary>
        /// Whether the delayed-quote mark is shown: the operation switch of this name is open
        /// (false while the switches are not held or the server lists no such switch).
        /// </summary>
        public bool ShowQuoteDelayed()
        {
            return OperationSwitches.Instance.GetOperationConfig(ShowQuoteDelayedSwitch)?.IsAvailable == 1;
        }
    }
}
