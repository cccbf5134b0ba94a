/*
 * Declares a handler type that takes a key event and a string.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public delegate void F1F2Handler(System.Windows.Input.KeyEventArgs e, string pramat);
}
