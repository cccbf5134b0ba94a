/*
 * A ComboBoxItem subclass whose empty constructor adds nothing to the base item's behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Weldalio.Sdk;
using Weldalio.Core;

namespace Module.SecurityGrid
    {
    public class HeaderComboBoxItem:ComboBoxItem
        {
        public HeaderComboBoxItem()
            {
            }
        }
    }
