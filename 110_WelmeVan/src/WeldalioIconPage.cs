/*
 * Shows a gallery of drawing resources on one scrolling page. On first load, four wrap panels are
 * filled with one icon or image per key found by a resource lookup, and each element carries its
 * key name in a text-box tooltip. A dock panel holds the left column, a middle column that stacks
 * the center and module panels, a search row and the right panel. Resizing gives each of the left,
 * center and module panels a third of the page width. The search button highlights the first
 * element in the left, center or right panel whose tooltip text equals the typed key.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using System.Windows.Shapes;

namespace WelmeVan
{
    internal class WeldalioIconPage : UserControl
    {
        /// <summary>
        /// Four horizontal wrap panels; each Init method fills one of them, and the search checks
        /// only the left, center and right panels.
        /// </summary>
        private WrapPanel
            LeftPanel = new WrapPanel()
            {
                Orientation = Orientation.Horizontal
            },
            CenterPanel = new WrapPanel()
            {
                Orientation = Orientation.Horizontal
            },
            RightPanel = new WrapPanel()
            {
                Orientation = Orientation.Horizontal
            },
            MoudleSvgPanel = new WrapPanel()
            {
                Orientation = Orientation.Horizontal
            };

        /// <summary>
        /// Wraps the whole layout, so content taller or wider than the page can be scrolled.
        /// </summary>
        private ScrollViewer viewer = new ScrollViewer();

        public WeldalioIconPage()
        {
            DockPanel root = new DockPanel();
            root.AddChild(LeftPanel, Dock.Left);
            var mc = new DockPanel();
            mc.AddChild(CenterPanel, Dock.Top);
            mc.AddChild(MoudleSvgPanel, Dock.Top);
            root.AddChild(mc, Dock.Left);

            // Docked after the two left columns, the search row spans only the remaining width to
            // their right, along the bottom.
            root.AddChild(InitFindLayout(), Dock.Bottom);

            // As the last child of a DockPanel that fills with its last child by default, the
            // right panel takes whatever space is left above the search row.
            root.AddChild(RightPanel, Dock.Left);

            Loaded += WeldalioIconPage_Loaded;
            SizeChanged += WeldalioIconPage_SizeChanged;
            viewer.Content = root;
            viewer.SetBackgroundKey(BrushKeys.F3);
            Content = viewer;
        }

        private void WeldalioIconPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // For example, a 900 px wide page gives 300 px each to the left, center and module
            // panels, and the right panel gets the rest. A zero width leaves the previous widths
            // unchanged.
            var width = e.NewSize.Width / 3;
            if (width > 0)
            {
                LeftPanel.Width = width;
                CenterPanel.Width = width;
                this.MoudleSvgPanel.Width = width;
            }
        }

        /// <summary>
        /// Loaded can fire more than once, for example when a hosting tab is shown again; this flag
        /// makes sure the panels are filled only once, so items are not added again.
        /// </summary>
        private bool IsFirstLoaded = true;

        private void WeldalioIconPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsFirstLoaded)
            {
                InitLeftLayout();
                InitCenterLayout();
                InitMoudleSvgPanel();
                InitRightLayout();
                IsFirstLoaded = false;
            }
            // Only the left and center panels are resized here; the module panel gets its width
            // from the SizeChanged handler.
            var width = this.ActualWidth / 3;
            if (width > 0)
            {
                LeftPanel.Width = width;
                CenterPanel.Width = width;
            }
        }

        /// <summary>
        /// Besides filling the left panel, this sets fixed cell sizes for all four panels: 50 by 50
        /// for each panel except the module panel, which uses 80 by 64.
        /// </summary>
        private void InitLeftLayout()
        {
            //初始化Wrap面板
            LeftPanel.ItemWidth = 50;
            LeftPanel.ItemHeight = 50;

            //初始化Wrap面板
            CenterPanel.ItemWidth = 50;
            CenterPanel.ItemHeight = 50;

            //初始化Wrap面板
            MoudleSvgPanel.ItemWidth = 80;
            MoudleSvgPanel.ItemHeight = 64;

            //初始化Wrap面板
            RightPanel.ItemWidth = 50;
            RightPanel.ItemHeight = 50;

            {
                // Every key in the dictionary returned for this lookup becomes one bordered 48x48
                // icon.
                var img_res = Pathes.FindDrawingResources("DrawingGroup.FullBattery");

                foreach (var item in img_res.Keys)
                {
                    try
                    {
                        // The key is cast to string; a key that cannot be cast, or an icon that
                        // cannot be built, jumps to the catch, and only that entry is skipped.
                        string name = (string)item;
                        var icon = new WeldalioIcon(name)
                        {
                            Margin = new Thickness(8),
                            BorderThickness = new Thickness(1),
                            SizePattern = IconSizePattern._48x48
                        };
                        icon.SetBorderBrushKey(BrushKeys.L2);

                        var tb = new TextBox()
                        {
                            BorderThickness = new Thickness(0),
                            Text = name,
                            TextAlignment = TextAlignment.Center,
                            Background = Brushes.Transparent
                        };
                        // The tooltip text box holds the key name, and FindBtn_Click compares the
                        // search text against this Text.
                        icon.ToolTip = tb;
                        LeftPanel.Children.Add(icon);
                    }
                    catch (System.Exception ex)
                    {
                        var item_key = item as string;
                    }
                }
            }
        }

        private void InitCenterLayout()
        {
            //初始化Wrap面板
            {
                var img_res = Pathes.FindDrawingResources("DrawingGroup.NewMarker");

                foreach (var item in img_res.Keys)
                {
                    try
                    {
                        string name = (string)item;

                        // Keys containing "Brush." are skipped, so only the remaining entries are
                        // shown as images.
                        if (name.Contains("Brush."))
                        {
                            continue;
                        }

                        // The image source is taken from Theme.Drawings under the same key, with a
                        // 20 px minimum size so small drawings remain visible.
                        var img = new Image()
                        {
                            Margin = new Thickness(8),
                            Source = Theme.Drawings[name],
                            MinWidth = 20,
                            MinHeight = 20
                        };
                        var tb = new TextBox()
                        {
                            BorderThickness = new Thickness(0),
                            Text = name,
                            TextAlignment = TextAlignment.Center,
                            Background = Brushes.Transparent
                        };
                        img.ToolTip = tb;
                        CenterPanel.Children.Add(img);
                    }
                    catch (System.Exception ex)
                    {
                        var item_key = item as string;
                    }
                }
            }
        }


        private void InitMoudleSvgPanel()
        {
            //初始化Wrap面板
            {
                var img_res = Pathes.FindDrawingResources("DrawingGroup.WuDangModule");

                foreach (var item in img_res.Keys)
                {
                    try
                    {
                        string name = (string)item;

                        // Module entries use the const icon type at 48x48 and, unlike the left
                        // panel, have no border.
                        var path = new WeldalioIconConst(name)
                        {
                            Margin = new Thickness(8),
                            SizePattern = IconSizePattern._48x48
                        };

                        var tb = new TextBox()
                        {
                            BorderThickness = new Thickness(0),
                            Text = name,
                            TextAlignment = TextAlignment.Center,
                            Background = Brushes.Transparent
                        };
                        path.ToolTip = tb;
                        MoudleSvgPanel.Children.Add(path);
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Starts with the same key string that InitLeftLayout uses for its resource lookup.
        /// </summary>
        private TextBox FindBox = new TextBox()
        {
            Text = "DrawingGroup.FullBattery",
            Margin = new Thickness(10),
        };

        /// <summary>
        /// Builds the search row: the text box followed by the button that runs FindBtn_Click.
        /// </summary>
        private StackPanel InitFindLayout()
        {
            StackPanel panel = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            Button button = new Button()
            {
                Content = "查找",
                Margin = new Thickness(10)
            };

            panel.Children.Add(FindBox);
            panel.Children.Add(button);
            button.Click += FindBtn_Click;
            return panel;
        }

        private void FindBtn_Click(object sender, RoutedEventArgs e)
        {
            // The panels are checked in the order left, center, right, and the method returns at
            // the first match. A left match gets a C1 background, a center match a 1 px L4 border,
            // and a right match a C1 border brush. Earlier highlights are never cleared, so each
            // search adds to them.
            foreach (var child in (LeftPanel.Children))
            {
                var child_control = child as UserControl;
                var tb_tooltip = (child as UserControl).ToolTip as TextBox;
                if (tb_tooltip != null && FindBox.Text.Equals(tb_tooltip.Text))
                {
                    child_control.SetBackgroundKey(BrushKeys.C1);
                    return;
                }
            }

            foreach (var child in (CenterPanel.Children))
            {
                // Center-panel children that are not UserControls are skipped by this type test.
                if (child is UserControl child_control)
                {
                    var tb_tooltip = (child as UserControl).ToolTip as TextBox;
                    if (tb_tooltip != null && FindBox.Text.Equals(tb_tooltip.Text))
                    {
                        child_control.BorderThickness = new Thickness(1);
                        child_control.SetBorderBrushKey(BrushKeys.L4);
                        return;
                    }
                }
            }

            foreach (var child in (RightPanel.Children))
            {
                if (child is UserControl child_control)
                {
                    var tb_tooltip = (child as UserControl).ToolTip as TextBox;
                    if (tb_tooltip != null && FindBox.Text.Equals(tb_tooltip.Text))
                    {
                        child_control.SetBorderBrushKey(BrushKeys.C1);
                        return;
                    }
                }
            }
        }

        private void InitRightLayout()
        {
            // Each key under this lookup normally becomes a 48x48 const icon. If building that
            // icon fails, the catch below tries to draw the entry as a plain geometry instead.
            var img_res = Pathes.FindDrawingResources("Icon.Logo");

            foreach (var item in img_res.Keys)
            {
                try
                {
                    string name = (string)item;
                    var icon = new WeldalioIconConst(name)
                    {
                        Margin = new Thickness(8),
                        SizePattern = IconSizePattern._48x48
                    };
                    var tb = new TextBox()
                    {
                        BorderThickness = new Thickness(0),
                        Text = name,
                        TextAlignment = TextAlignment.Center,
                        Background = Brushes.Transparent
                    };
                    icon.ToolTip = tb;
                    RightPanel.Children.Add(icon);
                }
                catch (System.Exception ex)
                {
                    var item_key = item as string;
                    // The fallback is used only when the key is a string and its value is a
                    // Geometry; otherwise the entry is skipped.
                    Geometry geometry = item_key != null ? img_res[item_key] as Geometry : null;

                    if (geometry != null)
                    {
                        var icon = new Path()
                        {
                            Margin = new Thickness(0),
                            Data = geometry,
                            HorizontalAlignment = HorizontalAlignment.Center,
                        };
                        // The fill is a dynamic resource reference, so the path follows changes to
                        // the C2 brush.
                        icon.SetResourceReference(Path.FillProperty, BrushKeys.C2);

                        var tb = new TextBox()
                        {
                            BorderThickness = new Thickness(0),
                            FontSize = 12,
                            Text = item_key ?? "",
                            TextAlignment = TextAlignment.Center,
                            Background = Brushes.Transparent
                        };

                        // The path is docked at the top with its label below it. These DockPanel
                        // entries are not UserControls, so the search never matches them.
                        DockPanel pa = new DockPanel()
                        {
                            Margin = new Thickness(0)
                        };
                        pa.AddChild(icon, Dock.Top);
                        pa.AddChild(tb, Dock.Top);
                        RightPanel.Children.Add(pa);
                    }
                }
            }
        }
    }
}
