/*
 * Event payload naming a UI path and whether it should be visible.
 */
namespace Weldalio.Sdk
{
    public struct NotifyUiVisableArgs
    {
        public string UiPath;
        public bool Visable;
    }
}
