using Weldalio.Core;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Told by the quotation layout when a security switches it to another sub-page.
    /// </summary>
    public interface ISubPageChanged
    {
        void ChangePage(Security code, string PageName);
    }
}
