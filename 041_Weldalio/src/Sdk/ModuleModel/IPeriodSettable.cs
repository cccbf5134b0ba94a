using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A chart widget whose period (minute, day, week ...) can be read and set.
    /// </summary>
    public interface IPeriodSettable
    {
        Period module_period { get; set; }
    }
}
