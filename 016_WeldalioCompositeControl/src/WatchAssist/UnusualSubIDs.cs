/*
 * Holds one integer ID for each kind of unusual-movement event as static readonly fields, so
 * callers read the values at run time and do not get them copied in at compile time, and the
 * fields cannot be used as constant case labels in a switch.
 */
namespace Weldalio.CompositeControl.WatchAssist
{
    public static class UnusualSubIDs
    {
        /// <summary>
        /// The four lock and unlock IDs run consecutively from LockTopRise, rise before fall and
        /// lock before unlock.
        /// </summary>
        public static readonly int LockTopRise = 1074269400;
        public static readonly int UnlockTopRise = 1074269401;
        public static readonly int LockTopFall = 1074269402;
        public static readonly int UnlockTopFall = 1074269403;
        public static readonly int BigBuy = 1074269398;
        public static readonly int BigSell = 1074269399;
        public static readonly int RiseQuickly = 1074269404;
        public static readonly int FallQuickly = 1074269405;
        /// <summary>
        /// The super-big, tractor and very low or high order IDs sit in ranges much smaller than
        /// the 1074269xxx group.
        /// </summary>
        public static readonly int SuperBigBuyInitiative = 592572;
        public static readonly int SuperBigBuyPassive = 592573;
        public static readonly int SuperBigSellInitiative = 592574;
        public static readonly int SuperBigSellPassive = 592575;
        public static readonly int SuperBigBidPassive = 133990;
        public static readonly int SuperBigAskInitiative = 133991;
        public static readonly int TractorBid = 133794;
        public static readonly int TractorAsk = 133795;
        public static readonly int VeryLowBid = 133796;
        public static readonly int VeryHighAsk = 133797;
        public static readonly int RangeVolumeRise = 1074269393;
        public static readonly int RangeVolumeFall = 1074269394;
        public static readonly int RangeVolumeBalance = 1074269395;
        public static readonly int SingleSurge = 1074269396;
        public static readonly int SingleSlump = 1074269397;
        public static readonly int TopFallVolumeSlump = 1074269410;
        public static readonly int TopRiseVolumeSlump = 1074269411;
        /// <summary>
        /// Option events have their own four consecutive IDs, which mirror the big trade and quick
        /// move events above.
        /// </summary>
        public static readonly int OptionBigBuy = 723901;
        public static readonly int OptionBigSell = 723902;
        public static readonly int OptionRiseQuickly = 723903;
        public static readonly int OptionFallQuickly = 723904;
    }

}
