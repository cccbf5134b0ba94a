using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Securities and blocks left out of a sort request.
    /// </summary>
    public interface ISortRange
    {
        IReadOnlyList<object> Infos { get; }

        void AddInfo(IEnumerable<Security> securities);

        void AddInfo(Block block);
    }
}
