namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// The level-2 quotation pages that a down shift resets (the level-2 quotation page, its public
    /// and its standard form): <see cref="Level2DownShiftNotifyBox"/> asks the main container for
    /// each of them and resets it with the markets shifted down.
    /// </summary>
    public interface IL2QuotationPage : IDownShiftPage
    {
    }

    /// <summary>The public level-2 quotation page (see <see cref="IL2QuotationPage"/>).</summary>
    public interface IL2QuotationPublicPage : IDownShiftPage
    {
    }

    /// <summary>The standard level-2 quotation page (see <see cref="IL2QuotationPage"/>).</summary>
    public interface IL2QuotationStandardPage : IDownShiftPage
    {
    }
}
