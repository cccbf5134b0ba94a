/*
 * Pairs an OperationType with the set of drawline IDs it applies to; the set starts empty and
 * ignores duplicate IDs.
 */
using Weldalio.DataVisualization.Interface;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class OperationUnit
    {
        public OperationType OperationType { get; set; }

        public HashSet<long> DrawLineIDs { get; set; } = new HashSet<long>();
    }
}
