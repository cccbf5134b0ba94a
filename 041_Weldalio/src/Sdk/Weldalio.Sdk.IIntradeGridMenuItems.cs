/*
 * Single-method contract for adding a WPF MenuItem to a grid menu.
 */
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    public interface IIntradeGridMenuItems
    {
        void AddMenuItem(MenuItem menuItem);
    }
}
