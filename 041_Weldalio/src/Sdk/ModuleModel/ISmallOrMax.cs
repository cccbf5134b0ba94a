using System.Windows.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A ranking widget that a page shows small or at full size (RankingIntegration switches it),
    /// with the border the page restyles.
    /// </summary>
    public interface ISmallOrMax
    {
        bool IsSmall { get; set; }

        Border outer_border { get; }
    }
}
