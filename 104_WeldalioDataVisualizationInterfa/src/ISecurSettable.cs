using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Something that shows one security and is told when it changes.
    /// </summary>
    public interface ISecurSettable
    {
        Security security { get; set; }
    }
}
