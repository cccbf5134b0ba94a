/*
 * Builds a bordered picker of layout icons for a multi-period view, with one row of icons for each
 * row in the two configuration tables. A single pass gives every LayoutConfig a running index
 * across both tables and highlights the icon whose index matches the requested selection. When
 * L2Limit is set, a divider separates the two groups and the first row of the second group gets a
 * level-two badge. A click on a gated icon publishes a permission event; any other click moves the
 * highlight and raises Layoutchanged, and _selectLayout, which backs CurSelectIndex, tracks the
 * highlighted icon.
 */
using Weldalio.Context.Interface;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DataVisualization
{
    public class MultiPeriodLayoutSelector : UserControl
    {
        private WeldalioIcon _selectLayout;
        public bool L2Limit = true;

        private List<WeldalioIcon> _layoutWeldalioIcons = new List<WeldalioIcon>();

        public MultiPeriodLayoutSelector(int selectIndex, bool isL2Limit = true)
        {
            L2Limit = isL2Limit;
            Content = CreateDefaultContent(selectIndex);
        }

        private object CreateDefaultContent(int selectIndex)
        {
            // Clamps to 0 through the layout limit inclusive, so the starting highlight never
            // falls on an index the click handler would gate; with a limit of 5, a request of 9
            // becomes 5 and -2 becomes 0.
            selectIndex = Math.Max(0, Math.Min(selectIndex, MutilPeriodLayoutConfig.GetLayoutLimit()));

            Border content = new Border
            {
                BorderThickness = new Thickness(1d)
            };
            BorderExtension.SetBorderBrushKey(content, BrushKeys.L3);

            DockPanel panel = new DockPanel();
            DockPanelExtension.SetBackgroundKey(panel, BrushKeys.F2);
            content.Child = panel;

            DockPanel mainLayoutPanel = new DockPanel
            {
                Margin = new Thickness(8, 8, 8, 6),
                Width = 185,
            };

            //第一部分，选择layout视窗
            int curIndex = 0;
            // curIndex runs on across rows and into the second table, so indices are unique
            // overall; rows of 4 and 3 icons leave it at 7 for the first row of the second table.
            foreach (List<LayoutConfig> menuRow in MutilPeriodLayoutConfig.L1MENULAYOUT)
            {
                mainLayoutPanel.AddChild(CreateRowLayout(menuRow, curIndex, selectIndex), Dock.Top);
                curIndex += menuRow.Count;
            }

            Border spliter = new Border
            {
                Height = 1d,
                Margin = new Thickness(-8, 2, -8, 2)
            };
            BorderExtension.SetBackgroundKey(spliter, BrushKeys.L2);

            if (L2Limit)
            {
                mainLayoutPanel.AddChild(spliter, Dock.Top);
            }

            //第二部分，带有权限图片的视窗
            bool isAddLevelImage = L2Limit;
            foreach (List<LayoutConfig> menuRow in MutilPeriodLayoutConfig.L2MENULAYOUT)
            {
                var row = CreateRowLayout(menuRow, curIndex, selectIndex);

                // The flag is cleared after the first row, so only one badge is added, docked to
                // the right of that row.
                if (isAddLevelImage)
                {
                    row.AddChild(CreateLevel2Image(), Dock.Right);
                    isAddLevelImage = false;
                }

                mainLayoutPanel.AddChild(row, Dock.Top);

                curIndex += menuRow.Count;
            }

            panel.AddChild(mainLayoutPanel, Dock.Top);

            return content;
        }

        private DockPanel CreateRowLayout(List<LayoutConfig> menuRow, int curIndex, int selectIndex)
        {
            var layoutPanel = new DockPanel
            {
                LastChildFill = false,
                VerticalAlignment = VerticalAlignment.Center
            };

            foreach (var layoutConfig in menuRow)
            {
                // The index is stored on the config object itself, which the icon carries as its
                // Tag; the click handler and CurSelectIndex both read it back from there.
                layoutConfig.Index = curIndex;
                WeldalioIcon hIcon = new WeldalioIcon(layoutConfig.IconKey)
                {
                    Width = 20,
                    Height = 20,
                    Padding = new Thickness(1, 2, 2, 3),
                    Margin = new Thickness(0, 0, 2, 2),
                    Tag = layoutConfig
                };

                // The post-increment compares before advancing, so the icon at position
                // selectIndex is the one highlighted and curIndex is ready for the next icon.
                if (curIndex++ == selectIndex)
                {
                    _selectLayout = hIcon;
                    _selectLayout.IconFillKey = BrushKeys.C4;
                }
                hIcon.set_text_tooltip(layoutConfig.TipKey);
                hIcon.MouseDown += LayoutChange;
                _layoutWeldalioIcons.Add(hIcon);
                layoutPanel.AddChild(hIcon, Dock.Left);
            }

            return layoutPanel;
        }

        public event EventHandler? Layoutchanged;

        private void LayoutChange(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is WeldalioIcon currentSelectedLayout))
            {
                return;
            }

            // Gating applies only when L2Limit is set and the index is strictly above the limit;
            // with L2Limit off, every icon is selectable.
            if (L2Limit && currentSelectedLayout.Tag is LayoutConfig config && config.Index > MutilPeriodLayoutConfig.GetLayoutLimit())
            {
                AggregatorInstance.EventAggregator.GetEvent<OpenPermeissionEvent>().Publish();
                return;
            }
            SetLayoutSelected(currentSelectedLayout, e);
        }

        public WeldalioIcon GetLayoutWeldalioIcon(string layoutKey)
        {
            // Matches on the config Key; if no icon matches, a warning is logged and the
            // "TwoLeftOneRight" icon is returned instead, or null if that key is also absent.
            var result = _layoutWeldalioIcons?.FirstOrDefault(x => x.Tag is LayoutConfig config && config.Key == layoutKey);

            if (result == null)
            {
                Logger.Warning("GetLayoutWeldalioIcon not found: " + layoutKey, true);
                result = _layoutWeldalioIcons?.FirstOrDefault(x => x.Tag is LayoutConfig config && config.Key == "TwoLeftOneRight");
            }

            return result;
        }

        public void SetLayoutSelected(WeldalioIcon currentSelectedLayout, MouseButtonEventArgs e)
        {
            // Repaints the old icon with C2 and the new one with C4. Clicking the already selected
            // icon skips the repaint but still raises Layoutchanged.
            if (_selectLayout != currentSelectedLayout)
            {
                _selectLayout.IconFillKey = BrushKeys.C2;
                _selectLayout = currentSelectedLayout;
                _selectLayout.IconFillKey = BrushKeys.C4;
            }

            Layoutchanged?.Invoke(currentSelectedLayout, e);
        }

        /// <summary>
        /// Reads the index that CreateRowLayout stored on the highlighted icon's config.
        /// </summary>
        public int CurSelectIndex => (_selectLayout.Tag as LayoutConfig)!.Index;

        private static Grid CreateLevel2Image()
        {
            // The badge is drawn in the rise colour when the current passport is level two,
            // otherwise in C2.
            var color = CurrentToken.AuthPassport.IsLevel2() ? BrushKeys.DataRise : BrushKeys.C2;
            Grid grid = new Grid
            {
                Height = 20,
                Width = 16,
                Margin = new Thickness(0, 4, 0, 4),
                Children = { new Label { Height = 10, Width = 12, Background = System.Windows.Media.Brushes.White, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center } }
            };

            grid.Children.Add(new WeldalioIcon("DrawingGroup.TitleL2Icon", color, color) { Margin = new Thickness(0, 1, 0, 1) });
            return grid;
        }
    }
}
