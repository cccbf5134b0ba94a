namespace Weldalio.Core
{
    /// <summary>
    /// The names the ops indicators' map (OpsIndicatorMapper) gives the option fields that stand above under
    /// their own names.
    /// </summary>
    public static partial class QuoteFields
    {
        public static QuoteField VolatilityField => history_volatility;
        public static QuoteField ImpliedVolatilityField => implied_volatility;
        public static QuoteField DELTAField => delta;
        public static QuoteField GAMMAField => gamma;
        public static QuoteField VEGAField => vega;
        public static QuoteField THETAField => theta;
        public static QuoteField RHOField => rho;
        /// <summary>The real leverage ratio (真实杠杆比率).</summary>
        public static QuoteField TLRField => real_lever_ratio;
        /// <summary>The leverage ratio (杠杆比率).</summary>
        public static QuoteField LRField => lever_ratio;
        /// <summary>The premium (溢价).</summary>
        public static QuoteField PRField => maturity_premia;
        public static QuoteField TPField => theory_price;
        public static QuoteField TVField => time_value;
        /// <summary>The intrinsic value (内在价值).</summary>
        public static QuoteField INVField => inner_value;
    }
}
