using System;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Product.Voyager
{
    /// <summary>
    /// The program's request channel as the side bar's mini-app buttons use it
    /// (<c>App.Irp.Ask(IrpCommands.MSDUrl, false, url)</c>).
    /// </summary>
    internal static class App
    {
        public static Irp Irp { get; } = new Irp();
    }

    /// <summary>The requests <see cref="Irp.Ask"/> answers.</summary>
    internal static class IrpCommands
    {
        /// <summary>Open a page (the argument is its address) in the program's shared web window.</summary>
        public const string MSDUrl = nameof(MSDUrl);
    }

    /// <summary>Answers the program's own requests by command name.</summary>
    internal sealed class Irp
    {
        /// <summary>
        /// Carries out the command with its argument; <paramref name="modal"/> shows a window it opens as
        /// a dialog. A command it does not know is logged and does nothing.
        /// </summary>
        public void Ask(string command, bool modal, string argument)
        {
            switch (command)
            {
                case IrpCommands.MSDUrl:
                    var window = WebWindowControl.OpenWebWindow(WebKeys.Common, argument);
                    if (window == null)
                    {
                        return;
                    }
                    if (modal)
                    {
                        window.ShowDialog();
                    }
                    else
                    {
                        window.Show();
                    }
                    break;
                default:
                    Logger.Error("unknown request: " + command);
                    break;
            }
        }
    }

    /// <summary>The parameters that every page the side bar links to gets.</summary>
    internal static class PageLinkHelper
    {
        /// <summary>The web theme of the applied scheme, as one escaped "theme=..." value.</summary>
        public static string CommonParam => Uri.EscapeDataString("theme=" + ThemeHelpers.GetWebTheme());
    }
}
