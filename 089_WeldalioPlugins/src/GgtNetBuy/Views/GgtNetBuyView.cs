using Weldalio.Plugins;

namespace GgtNetBuy.Views
{
    /// <summary>The southbound net-buy plug-in's content: the bars of its GgtNetBuyViewModel.</summary>
    public class GgtNetBuyView : SimpleBarChartVisual
    {
    }
}
