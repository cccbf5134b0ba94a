/*
 * Five kinds of expander item, from normal through deleted.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    public enum WeldalioExpanderItemType
    {
        normal,
        system,
        diy_type,
        test,
        deleted
    }
}
