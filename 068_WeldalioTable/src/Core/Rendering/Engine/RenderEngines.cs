/*
 * Exposes one shared CellRenderEngine, created once when this static class first initialises.
 */
using Weldalio.Table.Core.Rendering.Engine.Cell;

namespace Weldalio.Table.Core.Rendering.Engine
{
    internal static class RenderEngines
    {
        public static readonly CellRenderEngine Cell = new CellRenderEngine();
    }
}
