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

        /// <summary>
        /// What a led ranking lists, set once by RankingIntegration: 0 not yet, 1 industries, 2 concepts.
        /// </summary>
        int creat_concept_industy { get; set; }
    }
}
