using System;
using System.Collections.Generic;
using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One block of the user's own strategy picks: its securities ("market+code" strings, in order)
    /// and the columns its grid shows (none: the normal scheme).
    /// </summary>
    public class LocalStrategyBlock
    {
        public Guid BlockId { get; set; } = Guid.NewGuid();

        public string Name { get; set; } = string.Empty;

        public List<string> Securities { get; set; } = new List<string>();

        public List<IDDtos> Scheme { get; set; }
    }
}
