/*
 * Setting IsVisible on any instance also updates the static CurrentIsVisible, which starts as true
 * before any event is created.
 */
namespace Weldalio.Sdk.Config;

public class LeftSideContainerStateChangedEvent
{
    public static bool CurrentIsVisible { get; private set; } = true;
    private bool _isVisible;
    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            _isVisible = value;
            CurrentIsVisible = value;
        }
    }
}
