using System.Collections.Generic;

namespace Weldalio.Plugins
{
    /// <summary>
    /// A key statistics view that is handed the items it shows.
    /// </summary>
    public interface IKeyStaticsItemListSettable
    {
        ICollection<KeyStaticsItem> KeyStaticsItems { get; set; }
    }
}
