using System.Windows;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Implemented by tip titles that can switch their content and report when browser settings are
    /// being applied.
    /// </summary>
    public interface TipTitlePresentable
    {
        /// <summary>
        /// With no argument the original content is shown.
        /// </summary>
        void SetContent(TipContentType type = TipContentType.Original);

        /// <summary>
        /// Raised while browser settings are being applied, so the owner can react.
        /// </summary>
        event RoutedEventHandler IEApplying;
    }
}
