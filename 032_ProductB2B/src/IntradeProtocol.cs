namespace Product.B2B
{
    /// <summary>
    /// The in-quote trading's request centre and the events its pages follow: the order client's mode pushes,
    /// the lock, the signed-in account, the hidden sensitive figures and a forced refresh (which the title bar
    /// raises itself).
    /// </summary>
    public static class IntradeProtocol
    {
        /// <summary>The centre the grids and panels send through, on the order-client windows of this machine.</summary>
        public static IntradeCenter Current { get; } = new IntradeCenter(IntradeCenter.SendToOrderWindow);

        public static PushedEventHandler ModeChanged;

        public static LockChangedEventHandler LockStateChanged;

        public static AccountChangedEventHandler AccountChanged;

        public static HideSensitiveInfoChangedEventHandler HideSensitiveStateChanged;

        public static StrongRefreshedEventHandler StrongRefreshed;
    }
}
