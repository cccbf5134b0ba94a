/*
 * Builds a small-font TabItem whose header is bound to a resource key and whose content is
 * optional.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    public static class TabItemHelp
    {
        /// <summary>
        /// The header is a resource reference, so it follows changes to that resource. An empty key
        /// leaves the header empty, null content leaves the content unset, and container is not
        /// read.
        /// </summary>
        public static TabItem MakeTemp(string header_name_key, object content, WidgetContainer container)
        {
            TabItem tempTabItem = new TabItem { Header = string.Empty };
            tempTabItem.SetResourceReference(TabItem.FontSizeProperty, FontKeys.Small);
            if (!string.IsNullOrEmpty(header_name_key))
            {
                tempTabItem.SetResourceReference(TabItem.HeaderProperty, header_name_key);
            }
            if (null != content)
            {
                tempTabItem.Content = content;
            }

            return tempTabItem;
        }
    }
}
