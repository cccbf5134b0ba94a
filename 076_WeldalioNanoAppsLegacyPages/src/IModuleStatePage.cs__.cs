using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Weldalio.Core;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;

namespace Weldalio.NanoApps.LegacyPages
{
    public enum MessageType
    {
        CreateNewSubPage,
        L2SubPage,
        RightLayoutButtonClick,
        LeftLayoutButtonClick,
        CloseAll,
        OpenAll,
    }

    /// <summary>
    /// Handlers receive only the message kind; no sender or payload comes with it.
    /// </summary>
    public delegate void EventMessageNotify(MessageType type);
}
