using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A chart widget whose period (minute, day, week ...) can be read and set.
    /// </summary>
    public interface IPeriodSettable
    {
        Period module_period { get; set; }

        /// <summary>
        /// Set while a page restores a saved period (002's multi-period page): a period set then is not saved as the user's choice.
        /// </summary>
        bool IsPeriodInit { get; set; }
    }
}
