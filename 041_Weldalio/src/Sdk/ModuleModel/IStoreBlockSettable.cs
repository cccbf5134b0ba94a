using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A grid that keeps its column layout under a block of its own (the block it stores its head under).
    /// </summary>
    public interface IStoreBlockSettable
    {
        Block SotreBlock { get; set; }
    }
}
