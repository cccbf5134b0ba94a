using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A tabbed browser whose tabs are set as (caption, address) pairs: one tab per pair.
    /// </summary>
    public interface IUrlsSettable
    {
        ICollection<Tuple<TextMapping, string>> urls { get; set; }
    }
}
