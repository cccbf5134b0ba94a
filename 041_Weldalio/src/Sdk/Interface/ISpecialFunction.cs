using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.UI.Controls;
using System.Windows;

namespace Weldalio.Sdk.Interface
{
    /// <summary>
    /// Receives the result chosen in the keyboard assistant.
    /// </summary>
    public delegate void KeyboardHandler(KeyboardElfResultCastArgs args);

}
