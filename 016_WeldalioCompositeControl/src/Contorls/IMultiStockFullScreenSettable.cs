namespace Weldalio.CompositeControl.Contorls;

/// <summary>
/// A panel of MultiRowColGrid that takes part in its full-screen switch: the grid asks whether the
/// panel may fill the grid and tells it when its frame is the full-screen one.
/// </summary>
public interface IMultiStockFullScreenSettable
{
    bool IsCanFullScreen { get; }

    bool IsFullScreenBorder { get; set; }
}
