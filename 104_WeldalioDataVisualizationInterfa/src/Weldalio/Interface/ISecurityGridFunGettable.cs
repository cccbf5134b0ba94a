using System.Collections.Concurrent;

namespace Weldalio.Interface
{
    /// <summary>
    /// A paint grid whose registered functions can be read by their component kind.
    /// </summary>
    public interface ISecurityGridFunGettable
    {
        ConcurrentDictionary<PaintGridComponentType, IPaintGridFunction> PaintGridComponentDic { get; set; }
    }
}
