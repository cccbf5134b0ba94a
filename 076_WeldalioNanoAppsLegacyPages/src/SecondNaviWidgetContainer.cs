using Weldalio.Sdk.ModuleModel;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The second-level navigation of a page: a widget container whose tabs are the page's sections. It is a
    /// type of its own so that the layout analyser can find a page's second-level tabs in the visual tree.
    /// </summary>
    public class SecondNaviWidgetContainer : WidgetContainer
    {
    }
}
