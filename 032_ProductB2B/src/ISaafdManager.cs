/*
 * Declares a callback that shows a tip message, with an optional owner window.
 */
using Weldalio.Core.Interfaces;
using System.Windows;
namespace Product.B2B
{
    public delegate void ShowTipMessageHandler(string message,Window owner=null);
}
