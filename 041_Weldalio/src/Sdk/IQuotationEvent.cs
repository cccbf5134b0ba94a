using System.Windows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A quotation chart grid that tells its page when its candle chart is shown or hidden (the
    /// candle group's IsVisibleChanged handed on), so the page can show its chips button.
    /// </summary>
    public interface IQuotationEvent
    {
        event DependencyPropertyChangedEventHandler QuotationCandleNotify;
    }
}
