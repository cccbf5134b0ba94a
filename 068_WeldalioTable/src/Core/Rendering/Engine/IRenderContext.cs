/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace Weldalio.Table.Core.Rendering.Engine
{
    internal class IRenderContext
    {
    }
}
