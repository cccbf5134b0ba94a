namespace Flight.Sdk
{
    /// <summary>
    /// The keys of the trade settings in SettingManager; each is its own name.
    /// </summary>
    public static class ConfigureKeys
    {
        /// <summary>Whether an order is confirmed in a dialog before it is sent.</summary>
        public const string OrderConfirm = nameof(OrderConfirm);

        /// <summary>Whether a double click on a position asks before it acts.</summary>
        public const string DoubleCllickOp = nameof(DoubleCllickOp);

        /// <summary>Whether a change of an order's price is confirmed.</summary>
        public const string ModifyPriceConfirm = nameof(ModifyPriceConfirm);
    }
}
