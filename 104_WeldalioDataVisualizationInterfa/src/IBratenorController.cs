using System.Windows.Input;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The tracking events (clicks, shows, states) the line-drawing tool module reports through
    /// IDrawLineTool.BratenorController. The page and mouse kinds are the module's own values; the
    /// host passes them on without reading them.
    /// </summary>
    public interface IBratenorController
    {
        enum ActionPage
        {
        }

        enum MouseType
        {
        }

        void SendActionHandler(ActionPage actionPage, KeyEventArgs keyEventArgs, MouseType mouseType, params string[] action);

        void SendShowHandler(ActionPage actionPage, string[] action);

        void SendStatusHandler(ActionPage actionPage, params string[] action);
    }
}
