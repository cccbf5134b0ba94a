/*
 * Builds one row of the topic tracking list: a date, a timeline marker, and the item's title above
 * a wrap of security tags. Each tag is added to the dictionary passed in by the parent, so quote
 * snapshots and pushes handled by the parent can find and update it. Single-clicking a tag sets
 * that security on every ISecuritySettable under the parent widget's module group. Double-clicking
 * a tag opens the quotation page with the item's securities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Api.Quotes;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System.Windows.Input;
using Weldalio.Table.BaseModel;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets
{
    public class TopicTrackingItem : UserControl
    {
        /// <summary>
        /// Owned by the parent widget; this class only adds tags to it and never removes any.
        /// </summary>
        private Dictionary<Core.Security,List<SecurityTag>> SharedDictionary;
        private Widget ParentWidget;
        public TopicTrackingItem(Widget parentWidget, ThisNewsItem item,Dictionary<Core.Security, List<SecurityTag>> dic)
        {
            ParentWidget = parentWidget;
            SharedDictionary = dic;
            DockPanel main = new DockPanel() { LastChildFill = false };
            // Date rendered in a year-month-day pattern with CJK unit characters, aligned to the
            // top of the row.
            main.AddChild(new TextBlock() { Text = item.Time.ToString("yyyy年MM月dd日"),VerticalAlignment=VerticalAlignment.Top }, Dock.Left);
            main.AddChild(MakeTimeLine(), Dock.Left);
            main.AddChild(MakeMain(item),Dock.Left);
            this.Content = main;
        }

        DockPanel MakeTimeLine()
        {
            DockPanel panel = new DockPanel() { Margin = new Thickness(4,0,0,0)};
            // A 5 by 5 dot, pushed down 9 units to sit beside the first line of text.
            var tag = new Ellipse { Width=5,Height=5, Margin = new Thickness(0, 9, 0, 0) };
            tag.SetResourceReference(Ellipse.StrokeProperty, BrushKeys.L2);
            panel.AddChild(tag, Dock.Top);
            // As the DockPanel's last child the line fills the remaining height, giving a vertical
            // line as tall as the row.
            var line = new Rectangle() { Width = 1};
            line.SetResourceReference(Rectangle.StrokeProperty, BrushKeys.L2);
            panel.AddChild(line, Dock.Top);
            return panel;
        }

        DockPanel MakeMain(ThisNewsItem item)
        {
            DockPanel panel = new DockPanel() { LastChildFill = false, Margin= new Thickness(4,0,0,4)};
            panel.AddChild(new TextBlock() { Text=item.Title}, Dock.Top);
            var wrap = new WrapPanel { Orientation = Orientation.Horizontal };
            foreach (Core.Security security in item.Securities)
            {
                SecurityTag tag = new SecurityTag(security, FieldValueFormat.rise_precentage,FieldValueColor.rise_compare_preclose, true, false) { Margin=new Thickness(0,5,0,0),Interval=4};
                // The item's whole security list travels with each tag, so a double-click can pass
                // it on as the set to browse.
                tag.Tag = item.Securities;
                tag.MouseEnter += Tag_MouseEnter;
                tag.MouseLeave += Tag_MouseLeave;
                tag.MouseLeftButtonDown += Tag_MouseLeftButtonDown;
                tag.MouseDoubleClick += Tag_MouseDoubleClick;
                tag.Width = 140;
                // This replaces the margin set in the initializer above, so every tag ends up with
                // 4 on all sides.
                tag.Margin = new Thickness(4);
                // A security already registered, by this item or an earlier one, gets another tag
                // appended rather than a new list.
                if (!SharedDictionary.ContainsKey(security))
                {
                    SharedDictionary[security] = new List<SecurityTag>();
                }
                SharedDictionary[security].Add(tag);
                wrap.Children.Add(tag);
            }
            panel.AddChild(wrap, Dock.Top);
            return panel;
        }

        private void Tag_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as FrameworkElement).Cursor = Cursors.Arrow;
        }

        private void Tag_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as FrameworkElement).Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Builds navigation arguments from the item's securities with the clicked one as current,
        /// switches to the quotation page, then runs the command against the main window.
        /// </summary>
        private void Tag_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SecurityTag tag = sender as SecurityTag;
            List<Core.Security> securities = tag.Tag as List<Core.Security>;
            Weldalio.Sdk.KeyboardElfResultCastArgs args = new Weldalio.Sdk.KeyboardElfResultCastArgs()
            {
                securities = securities,
                new_security = tag.Security,
                from_type = Weldalio.Sdk.where_from_type.KeyboardElf,
                total_count = securities.Count,
                block = new Core.Block(Blocks.local_securities.id, "主题追踪")
            };
            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }

        private void Tag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tag = sender as SecurityTag;
            // Every ISecuritySettable found under the parent module group gets the clicked
            // security.
            foreach (ISecuritySettable x in ParentWidget.ParentModuleGroupObject.FindVisualChildren<ISecuritySettable>())
            {
                x.Security = tag.Security;
            }
        }
    }
}
