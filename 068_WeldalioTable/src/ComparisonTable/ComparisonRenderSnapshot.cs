/*
 * Holds one render request for the comparison table: a version stamp used to spot stale results,
 * the CellVisual to draw into, and the cell data captured when the request was made.
 */
using System.Collections.Generic;
using Weldalio.Table.Core.Rendering.Engine.Cell;

namespace Weldalio.Table.ComparisonTable
{
    internal sealed class ComparisonRenderSnapshot
    {
        public ComparisonRenderSnapshot(int version, CellVisual visual, IReadOnlyList<ComparisonCellSnapshot> cells)
        {
            Version = version;
            Visual = visual;
            Cells = cells;
        }

        public int Version { get; }
        public CellVisual Visual { get; }
        public IReadOnlyList<ComparisonCellSnapshot> Cells { get; }
    }
}
