using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Models
{
    /// <summary>
    /// Pushed option block trades.
    /// </summary>
    public interface IOptionPushData
    {
        List<OptionBlockPushItem> IndexInfos { get; }
    }
}
