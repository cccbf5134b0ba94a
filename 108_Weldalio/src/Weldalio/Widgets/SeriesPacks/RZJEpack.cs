namespace Weldalio.Widgets.SeriesPacks
{
    /// <summary>
    /// The daily financing net amount (the financing charts' pack): the
    /// day-on-day change of the financing balance, drawn as RQJEpack draws the securities-lending one.
    /// </summary>
    public class RZJEpack : RQJEpack
    {
        public RZJEpack(params GalvoLin.Abstractions.SeriesVisual[] packs) : base(packs)
        {
        }

        protected override Weldalio.Core.QuoteField money_field => Weldalio.Core.QuoteFields.rz_money;
    }
}
