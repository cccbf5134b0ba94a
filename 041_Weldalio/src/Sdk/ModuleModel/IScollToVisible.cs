using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget that scrolls with a grid of its group: the security grid of the money-flow function hands it the
    /// index its list scrolled to and the list's sort.
    /// </summary>
    public interface IScollToVisible
    {
        void SetScrollIndex(object sender, int index, SortArgs sortArgs);
    }
}
