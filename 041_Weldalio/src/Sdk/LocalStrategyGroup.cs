using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>A group of strategy blocks, in the order the list shows them, and whether it is expanded.</summary>
    public class LocalStrategyGroup
    {
        public Guid GroupId { get; set; } = Guid.NewGuid();

        public string Name { get; set; } = string.Empty;

        public bool IsExpand { get; set; } = true;

        public List<LocalStrategyBlock> Blocks { get; set; } = new List<LocalStrategyBlock>();
    }
}
