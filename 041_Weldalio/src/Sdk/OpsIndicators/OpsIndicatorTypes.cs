namespace Weldalio.Sdk.OpsIndicators
{
    /// <summary>
    /// The option indicators of the optioncalc service (OpsIndicatorMapper's map to the quote fields), in the
    /// map's order (numbered from 0).
    /// </summary>
    public enum OpsIndicator
    {
        Hisvdx,
        Ivix,
        Delta,
        Gamma,
        Vega,
        Theta,
        Rho,
        Rlvra,
        GearRatio,
        PremiumRate,
        TheoryPrice,
        TimeValue,
        IntrinsicValue,
    }

    /// <summary>The period kinds of the optioncalc protocol (PeriodEncoder), shortest first (numbered from 0).</summary>
    public enum PeriodType
    {
        Minute,
        Day,
        Week,
        Month,
        Quarter,
        Year,
    }
}
