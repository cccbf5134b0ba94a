/*
 * Rebuilds the trailing block of a plugin's context menu: a group-setting item, a pop-out item and
 * a remove item, with a separator before them. LoadDefaultMenuItem first removes the items stored
 * on the ICustomBusiness by an earlier call, then creates new ones, adds them and stores them
 * back, so calling it again replaces the block rather than duplicating it. Each item carries the
 * business object in Tag, which the static handlers read to save settings and send actions, to
 * float the docking layout or to close it.
 */
using Weldalio.LayoutManager.Interface;
using Weldalio.LayoutManager.Model;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    public static class ICustomBusinessExtension
    {
        /// <summary>
        /// 加载扩展菜单默认项
        /// </summary>
        public static void LoadDefaultMenuItem(this ICustomBusiness customBusiness, DisplayModel DisplayModel)
        {
            // A null business is ignored.
            if (customBusiness == null) return;


            if (customBusiness.MTPluginContextMenu.Items.Contains(customBusiness.GroupSetMenuItem))
            {
                customBusiness.MTPluginContextMenu.Items.Remove(customBusiness.GroupSetMenuItem);
            }
            if (customBusiness.MTPluginContextMenu.Items.Contains(customBusiness.PopMenuItem))
            {
                customBusiness.MTPluginContextMenu.Items.Remove(customBusiness.PopMenuItem);
            }
            if (customBusiness.MTPluginContextMenu.Items.Contains(customBusiness.DeleteMenuItem))
            {
                customBusiness.MTPluginContextMenu.Items.Remove(customBusiness.DeleteMenuItem);
            }

            // Removing the separator too lets it be re-added at the end, just before the new
            // default items, and never twice.
            if (customBusiness.MTPluginContextMenu.Items.Contains(customBusiness.MTPluginSeparator))
            {
                customBusiness.MTPluginContextMenu.Items.Remove(customBusiness.MTPluginSeparator);
            }

            // The separator is added only when other items remain.
            if (customBusiness.MTPluginContextMenu.Items.Count > 0)
            {
                customBusiness.MTPluginContextMenu.Items.Add(customBusiness.MTPluginSeparator);
            }

            // The group-setting item reports changes through its own event rather than Click; its
            // header is looked up by key in Director.Environment.
            PluginGroupSetMenuItem GroupSetMenuItem = new PluginGroupSetMenuItem() { Tag = customBusiness, Header = customBusiness.Director.Environment["PluginGroupset"] };
            MenuItem PopMenuItem = new MenuItem() { Tag = customBusiness };
            MenuItem DeleteMenuItem = new MenuItem() { Tag = customBusiness };

            // Handlers are static and find their business through Tag, so one handler serves every
            // plugin's menu.
            GroupSetMenuItem.PluginGroupSettingChanged += GroupSetMenuItem_PluginGroupSettingChanged;

            PopMenuItem.Click += PopMenuItem_Click;
            DeleteMenuItem.Click += DeleteMenuItem_Click;

            PopMenuItem.Header = customBusiness.Director.Environment["PluginPopup"] + " " + customBusiness.Director.FriendlyName;
            DeleteMenuItem.Header = customBusiness.Director.Environment["PluginRemove"] + " " + customBusiness.Director.FriendlyName;

            customBusiness.MTPluginContextMenu.Items.Add(GroupSetMenuItem);
            customBusiness.MTPluginContextMenu.Items.Add(PopMenuItem);
            customBusiness.MTPluginContextMenu.Items.Add(DeleteMenuItem);

            // Storing the new items is what lets the next call find and remove them.
            customBusiness.GroupSetMenuItem = GroupSetMenuItem;
            customBusiness.PopMenuItem = PopMenuItem;
            customBusiness.DeleteMenuItem = DeleteMenuItem;

            // In BlankModel only pop-out and remove are disabled; group setting stays usable.
            if (DisplayModel == DisplayModel.BlankModel)
            {
                PopMenuItem.IsEnabled = false;
                DeleteMenuItem.IsEnabled = false;
            }
        }

        /// <summary>
        /// Saves settings when the tag is an IPluginBusiness; then, for a docked custom business,
        /// sends one action recording floating or tabbed state with the title and group number,
        /// followed by one with the title alone.
        /// </summary>
        private static void GroupSetMenuItem_PluginGroupSettingChanged(PluginGroupSetMenuItem menuItem)
        {
            // The two type checks are independent, so a tag that is both IPluginBusiness and
            // ICustomBusiness is both saved and reported.
            if (menuItem.Tag is IPluginBusiness pluginBusiness)
            {
                pluginBusiness.SaveSettings();
            }
            if (menuItem.Tag is ICustomBusiness customBusiness)
            {
                if (customBusiness.IsDockingLayout)
                {
                    // Floating and tabbed layouts send different action codes; the group label
                    // puts the numeric PluginGroupID after a fixed prefix.
                    if (customBusiness.DockingLayout.IsFloating)
                    {
                        WeldalioBratenor.Current.SendActionNew(24988, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse,
                            new[] { "组件库", customBusiness.DockingLayout.Title, $"分组{(int)menuItem.MenuItemSettings.PluginGroupID}" });
                    }
                    else
                    {
                        WeldalioBratenor.Current.SendActionNew(24989, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse,
                            new[] { "标签页", customBusiness.DockingLayout.Title, $"分组{(int)menuItem.MenuItemSettings.PluginGroupID}" });
                    }


                    // Sent for every docked layout, floating or not, after the state-specific
                    // action.
                    WeldalioBratenor.Current.SendActionNew(24990, WeldalioBratenor.NoneKey, WeldalioBratenor.NoneMouse,
                        new[] { customBusiness.DockingLayout.Title, "分组" });
                }
            }
        }

        /// <summary>
        /// 菜单弹出
        /// </summary>
        private static void PopMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the Tag is an IDockingWidget with a DockingLayout; otherwise the
            // click does nothing.
            if (sender is MenuItem item && item.Tag is not null)
            {
                if (item.Tag is IDockingWidget widget)
                {
                    widget.DockingLayout?.Float();
                }
            }
        }
        /// <summary>
        /// 菜单删除
        /// </summary>
        private static void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as pop-out, but closes the layout.
            if (sender is MenuItem item && item.Tag is not null)
            {
                if (item.Tag is IDockingWidget widget)
                {
                    widget.DockingLayout?.Close();
                }
            }
        }
    }
}
