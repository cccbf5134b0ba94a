using System.Collections.Generic;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A chart group whose indicator packs are set from outside: every pack it builds, the packs
    /// it shows, and whether its indicator panel is shown.
    /// </summary>
    public interface IindictorKeysSettable
    {
        HashSet<string> AllIndicatorKeys { set; }

        HashSet<string> ShowIndicatorKeys { set; }

        bool ShowIndicatorPanel { set; }
    }
}
