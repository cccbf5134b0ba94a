namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Implemented by pages that must reset when a down-shift event occurs.
    /// </summary>
    public interface IDownShiftPage
    {
        void ResetQuotationPage(DownShiftEvent downShiftEvent);
    }
}
