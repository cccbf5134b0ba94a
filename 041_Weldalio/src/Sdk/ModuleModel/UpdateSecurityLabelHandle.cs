using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Tells how many securities a grid lists for its block, so the block's label can show it.
    /// </summary>
    public delegate void UpdateSecurityLabelHandle(int count, Block block);

    /// <summary>
    /// Tells the average rise percentage of the securities shown.
    /// </summary>
    public delegate void UpdateAverageHandle(double percentage);
}
