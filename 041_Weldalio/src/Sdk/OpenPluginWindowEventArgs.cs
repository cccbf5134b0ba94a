using System.Windows;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The parameter of ConsoleCommands.OpenPluginWindowCommand: the plug-in whose floating window
    /// opens, the security it is set to and the window that asked for it.
    /// </summary>
    public class OpenPluginWindowEventArgs
    {
        public string PluginId { get; set; }

        public Security Security { get; set; }

        public Window Owner { get; set; }
    }
}
