namespace Weldalio.Sdk
{
    /// <summary>
    /// The futures terminal's features that the operation server can turn off; each is the
    /// operation switch of its own name.
    /// </summary>
    public enum FutureOperationType
    {
        IsEnableSerialOption = 0,
        IndicatorSquarePublish = 1,
        StrategyBacktest = 2,
    }

    /// <summary>
    /// A feature's operation configuration: the operation server's switch of the feature's name
    /// (OperationSwitches, fetched once for the run).
    /// </summary>
    public class OperationManager
    {
        private static readonly OperationManager _instance = new OperationManager();

        public static OperationManager Getinstance()
        {
            return _instance;
        }

        /// <summary>
        /// The feature's configuration as held now (IsAvailable 1 when its switch is open, 0 when
        /// closed); null while the switches are not held or the server lists no such switch.
        /// </summary>
        public OperationConfig GetOperationConfigSync(FutureOperationType type)
        {
            return OperationSwitches.Instance.GetOperationConfig(type.ToString());
        }
    }
}
