/*
 * Builds a color-debugging page that shows each themed brush as an editable entry, writes edited
 * colors back into the running theme, switches to a derived color family, or reverts to the
 * baseline. Init fills the shared static ListToolItems through ToolPanleItem panels, with one
 * ToolItem per brush key. Apply, Reset and the derived-theme menu each clone the current theme's
 * color scheme, change it, apply it to the application resources and raise the theme-changed
 * event. HandleThemeColorChanged then reads the live brushes back into the entries. Each ToolItem
 * keeps a baseline brush from the theme scheme, and edits and resets are compared against it.
 */
using Weldalio.Common;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WelmeVan
{

    class WeldalioUIToolPage : UserControl,INewThemeColorChangedInterface
    {
        /// <summary>
        /// Rebuilt on every read, so it reflects the current theme name and rise/fall mode. Maps
        /// each special business brush key to the base brush key it links to. Under ThemeLight, for
        /// example, CandleFall links to Green5 instead of Cyan5, and SecurityName links to Blue8.
        /// </summary>
        public static Dictionary<string, string> LinkBrushesDic
        {
            get
            {
                var dic = new Dictionary<string, string>
                   {
                            {BrushKeys.DataRise,BrushKeys.Red6},
                            {BrushKeys.DataFall, BrushKeys.Green6},
                            { BrushKeys.CandleRise, BrushKeys.Red6},
                            {BrushKeys.CandleFall,BrushKeys.Cyan5},
                            { BrushKeys.DataUnchanged,BrushKeys.Gray9},
                            { BrushKeys.DataFieldValue,BrushKeys.Cyan6},
                            { BrushKeys.SelfSecurityName,BrushKeys.Gray9 },
                            {BrushKeys.SecurityName,BrushKeys.Gold8 },
                            {BrushKeys.DataTrendLine,BrushKeys.Blue7 }
                   };
                if (Theme.LastThemeName == "ThemeClassic")
                {
                    dic[BrushKeys.DataTrendLine] = BrushKeys.Gray10;
                }
                else if (Theme.LastThemeName == "ThemeLight")
                {
                    dic[BrushKeys.CandleFall] = BrushKeys.Green5;
                    dic[BrushKeys.SecurityName] = BrushKeys.Blue8;
                }
                // When the context or its setting is missing, the null-conditional chain yields
                // null and neither mode matches, so the theme-based links stay.
                var basegingset = WeldalioContexHelper.WeldalioConext?.GetInterface<Weldalio.Context.Misc.IBaseSet>();
                if (basegingset?.RaiseFallMode == "ColorHelpMode" || basegingset?.RaiseFallMode == "ColorGreenRiseRedFallMode")
                {
                    dic[BrushKeys.CandleFall] = BrushKeys.Green5;
                }
                return dic;
            }
        }
        /// <summary>
        /// Returns the linked key without its "Brush." prefix, or the key's own unprefixed name
        /// when it has no link. Under ThemeClassic, DataTrendLine gives Gray10 with the prefix
        /// removed.
        /// </summary>
        public static string GetSpecilLinkBrushKey(string brushkey)
        {
            var newkey = brushkey.Replace("Brush.", "");

            if (LinkBrushesDic.TryGetValue(brushkey, out var linkbrushkey))
            {
                newkey = linkbrushkey.Replace("Brush.", "");
            }
            return newkey;
        }

        /// <summary>
        /// The vertical WrapPanel is capped in height, so entries wrap into further columns that
        /// the horizontal scrollbar reaches.
        /// </summary>
        WrapPanel LeftPanel = new WrapPanel { Orientation = Orientation.Vertical, MaxHeight = 1000 };
        ScrollViewer viewer = new ScrollViewer() { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
        /// <summary>
        /// Static and shared by every page instance, and Init clears it. Apply, Reset and
        /// theme-change handling all work on whatever entries were last registered here.
        /// </summary>
        public static List<ToolItem> ListToolItems = new();
        /// <summary>
        /// Display names for the derived-theme menu under non-light themes, keyed by each color
        /// family's shade-1 key. LightMenuItemNameDic uses the same keys.
        /// </summary>
        Dictionary<string, string> DarkMenuItemNameDic = new Dictionary<string, string>()
        {
            {BrushKeys.Red1,"血色浪漫" },
            {BrushKeys.Green1 ,"春意傲然"},
            {BrushKeys.DarkBlue1,"午夜魔蓝"},
            {BrushKeys.Blue1 ,"蓝色妖姬"},
            {BrushKeys.Cyan1,"岁月丹青" },
            {BrushKeys.Yellow1,"叶落知秋"},
            {BrushKeys.Gold1,"金玉满堂" },
            {BrushKeys.Orange1,"摩登香橙" },
            {BrushKeys.Pink1 ,"少女时代"},
            {BrushKeys.Purple1,"紫气东来"}
        };
        Dictionary<string, string> LightMenuItemNameDic = new Dictionary<string, string>()
        {
            {BrushKeys.Red1,"清甜荔枝" },
            {BrushKeys.Green1 ,"清凉薄荷"},
            {BrushKeys.DarkBlue1,"蓝莓果汁"},
            {BrushKeys.Blue1 ,"清蓝鸢尾"},
            {BrushKeys.Cyan1,"百香青桔" },
            {BrushKeys.Yellow1,"夏日柠檬"},
            {BrushKeys.Gold1,"芒果冰沙" },
            {BrushKeys.Orange1,"清香沃柑" },
            {BrushKeys.Pink1 ,"樱花蜜粉"},
            {BrushKeys.Purple1,"夏日薰衣"}
        };
        /// <summary>
        /// The derived color family currently applied, stored as a shade key without its trailing
        /// digit. Empty means none is applied.
        /// </summary>
        string SelectedThemeName = string.Empty;
        /// <summary>
        /// The right column stacks a debug label, the derived-theme icon, the apply button and a
        /// CalcBrushControl, with the reset button docked at the bottom. The scroll viewer is added
        /// last, so it fills the remaining space.
        /// </summary>
        public WeldalioUIToolPage()
        {
            DockPanel root = new DockPanel();
            DockPanel leftbottompanel = new DockPanel() { LastChildFill = false, Margin = new Thickness(4,0,0,0)};
            var txt = new TextBlock() { Text = "产品和开发不得随意增加色号，如有需求请联系产品-张明", HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 12, 0, 12) };
            txt.SetForegroundKey(BrushKeys.Red6);
            Rectangle separator = new Rectangle { Height = 1, HorizontalAlignment = HorizontalAlignment.Stretch };
            separator.SetResourceReference(Shape.FillProperty, BrushKeys.L4);
            var debugtext = new TextBlock { Text = "UI调试区", HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(4) };
            root.AddChild(txt, Dock.Top);
            root.AddChild(separator, Dock.Top);
            leftbottompanel.AddChild(debugtext, Dock.Top);
            leftbottompanel.AddChild(MakeTestThemeTag(), Dock.Top);
            leftbottompanel.AddChild(MakeApplyBtn(), Dock.Top);
            leftbottompanel.AddChild(new CalcBrushControl() { Level = 10 }, Dock.Top);
            leftbottompanel.AddChild(MakeRestBtn(), Dock.Bottom);
            root.AddChild(leftbottompanel, Dock.Right);
            root.AddChild(viewer, Dock.Left);
            viewer.Content = LeftPanel;
            Init();
            root.SetBackgroundKey(BrushKeys.F3);
            Content = root;
        }
        Label MakeTestThemeTag()
        {
            var result = new Label
            {
                Name = "衍生主题",
                BorderThickness = new Thickness(0),
                Content = new WeldalioIcon("DrawingGroup.Theme"),
                Focusable = false,
                Width = 30,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                ToolTip = "衍生主题",
                Margin = new Thickness(4)

            };
            result.MouseLeftButtonDown += Tag_MouseLeftButtonDown;
            return result;
        }
        ContextMenu TestMenu = null;

        /// <summary>
        /// Builds the menu on the first click only. On every opening it refreshes the check marks
        /// and the localized headers, which follow whether the light theme is active. Marking the
        /// event handled stops it from routing further.
        /// </summary>
        private void Tag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (TestMenu == null)
            {
                TestMenu = MakeTestThemeMenu();
            }
            foreach (var item in TestMenu.Items)
            {
                MenuItem menuItem = item as MenuItem;
                var themename = menuItem.Tag as string;
                menuItem.IsChecked = (themename == SelectedThemeName);
                // Appending "1" to the Tag gives back the shade-1 key the menu was built from, as
                // long as that key ends in 1.
                var itemname = Theme.LastThemeName == "ThemeLight" ? Theme.Languages.GetCurrentLanguageText(LightMenuItemNameDic[themename + "1"], true, false) : Theme.Languages.GetCurrentLanguageText(DarkMenuItemNameDic[themename + "1"], true, false);
                menuItem.Header = itemname;
            }
            TestMenu.PlacementTarget = sender as FrameworkElement;
            TestMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            TestMenu.IsOpen = true;
            e.Handled = true;
        }

        ContextMenu MakeTestThemeMenu()
        {
            var result = new ContextMenu();
            // The dark dictionary is used only for the key order and the initial headers, because
            // headers are replaced each time the menu opens.
            foreach (var kv in DarkMenuItemNameDic)
            {
                var menuitem = new MenuItem
                {
                    Header = kv.Value ?? "",
                    Tag = kv.Key.Substring(0, kv.Key.Length - 1) ?? ""
                };
                menuitem.Click += Item_Click;
                result.Items.Add(menuitem);
            }
            return result;
        }
        /// <summary>
        ///应用衍生主题颜色 
        /// </summary>
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            // The Tag holds the family key without its last character, so appending a digit
            // selects one shade of that family.
            SelectedThemeName = $"{item.Tag}";
            var sc = Theme.CloneColorScheme(Theme.LastThemeName);
            // F1 to F4 take shades 1 to 4 of the chosen family. L1 and L2 reuse shades 3 and 4,
            // and L5 follows shade 3 except under ThemeClassic.
            sc.ModifyBrush(BrushKeys.F1, SelectedThemeName + "1");
            sc.ModifyBrush(BrushKeys.F2, SelectedThemeName + "2");
            sc.ModifyBrush(BrushKeys.F3, SelectedThemeName + "3");
            sc.ModifyBrush(BrushKeys.F4, SelectedThemeName + "4");
            sc.ModifyBrush(BrushKeys.L1, SelectedThemeName + "3");
            sc.ModifyBrush(BrushKeys.L2, SelectedThemeName + "4");
            if (Theme.LastThemeName != "ThemeClassic")
            {
                sc.ModifyBrush(BrushKeys.L5, SelectedThemeName + "3");
            }
            Theme.ApplyColorScheme(System.Windows.Application.Current.Resources, sc);
            Theme.RaiseThemeColorChanged(true);
        }
        Button MakeRestBtn()
        {
            var btn = new Button();
            btn.Content = "恢复默认";
            btn.Margin = new Thickness(4, 4, 4, 30);
            btn.MaxWidth = 110;
            btn.Click += RestBtn_Click;
            return btn;
        }
        Button MakeApplyBtn()
        {
            var btn = new Button();
            btn.Content = "左侧修改应用";
            btn.Margin = new Thickness(4);
            btn.MaxWidth = 110;
            btn.Click += ApplyBtn_Click;
            return btn;
        }

        /// <summary>
        /// 恢复默认
        /// </summary>
        private void RestBtn_Click(object sender, RoutedEventArgs e)
        {
            // Picks the entries whose baseline differs from the live brush, compared as color
            // strings, and writes the baseline back into a fresh clone of the scheme.
            var newitems = ListToolItems.Where(i => i.OriginalBrush.ToString() != Theme.SolidColorBrushes[i.BrushKey].ToString());
            var sc = Theme.CloneColorScheme(Theme.LastThemeName);
            foreach (var item in newitems)
            {
                // A matching "Color." resource, such as "Color.Red6" for "Brush.Red6", is reverted
                // too, but only when the scheme defines it.
                var colorkey = item.BrushKey.Replace("Brush.", "Color.");
                if (sc.ResourceDictionary.Contains(colorkey))
                {
                    sc.ModifyColor(colorkey, item.OriginalBrush.Color);
                }
                sc.ModifyBrush(item.BrushKey, new SolidColorBrush(item.OriginalBrush.Color));
            }
            // Clears the derived-theme selection, so no menu item is checked next time, and
            // reapplies the user's rise/fall mode before the scheme goes live.
            SelectedThemeName = string.Empty;
            FollowUserResource(sc);
            Theme.ApplyColorScheme(System.Windows.Application.Current.Resources, sc);
            Theme.RaiseThemeColorChanged(true);
        }
        /// <summary>
        /// 应用颜色
        /// </summary>
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Invalid text shows its message while the edits are collected, and then nothing is
            // written.
            var newitems = ListToolItems.Where(i => i.OriginalBrush.ToString() != i.CurrentColor.ToString()).ToList();
            if (ListToolItems.Any(i => !IsValidColorText(i.BrushValueBox.Text)))
                return;
            var sc = Theme.CloneColorScheme(Theme.LastThemeName);
            FollowUserResource(sc);
            foreach (var item in newitems)
            {

                // Entries that link to the edited key receive its text and are written too. With
                // the default links, editing Red6 also rewrites DataRise and CandleRise.
                var groupitems = ListToolItems.Where(i => i.LinkBrushKey == item.BrushKey);
                foreach (var itemitem in groupitems)
                {
                    itemitem.BrushValueBox.Text = item.BrushValueBox.Text;
                    ModifyResource(itemitem, sc);
                }
                ModifyResource(item, sc);
            }
            Theme.ApplyColorScheme(System.Windows.Application.Current.Resources, sc);
            Theme.RaiseThemeColorChanged(true);
        }

        /// <summary>
        /// ColorConverter throws on text it cannot parse, and that is turned into false here, so
        /// Apply can stop without writing.
        /// </summary>
        private static bool IsValidColorText(string text)
        {
            try
            {
                return ColorConverter.ConvertFromString(text) is Color;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 主题变化处理函数
        /// </summary>
        public void HandleThemeColorChanged()
        {
            // Refreshes the entries whose baseline no longer matches the live brush. When none
            // differ, it refreshes those whose text differs from the baseline instead.
            var newitems = ListToolItems.Where(i => i.OriginalBrush.ToString() != Theme.SolidColorBrushes[i.BrushKey].ToString());
            if (newitems.Count() == 0)
            {
                newitems = ListToolItems.Where(i => i.OriginalBrush.ToString() != i.CurrentColor.ToString());
            }
            foreach (var item in newitems)
            {
                item.UpdateUI();
            }
            // These three keys are the ones whose links LinkBrushesDic changes with the theme or
            // mode, so their link text and LinkBrushKey are recomputed.
            var newitemitems = ListToolItems.Where(i => i.BrushKey.Equals(BrushKeys.SecurityName) || i.BrushKey.Equals(BrushKeys.CandleFall) || i.BrushKey.Equals(BrushKeys.DataTrendLine));
            foreach (var item in newitemitems)
            {
                item.ColorBlock.Text = "=>" + GetSpecilLinkBrushKey(item.BrushKey);
                item.ColorBlock.ToolTip = item.ColorBlock.Text;
                if (LinkBrushesDic.TryGetValue(item.BrushKey, out var linkbrushkey))
                {
                    item.LinkBrushKey = linkbrushkey ?? "";
                }
            }


        }


        private void ModifyResource(ToolItem toolitem, ThemeColorScheme sc)
        {
            // Writes the entry's parsed color to the scheme's "Color." counterpart when one
            // exists, then replaces the brush with a new SolidColorBrush of that color.
            var colorkey = toolitem.BrushKey.Replace("Brush.", "Color.");
            if (sc.ResourceDictionary.Contains(colorkey))
            {
                sc.ModifyColor(colorkey, toolitem.CurrentColor);
            }
            sc.ModifyBrush(toolitem.BrushKey, new SolidColorBrush(toolitem.CurrentColor));
        }
        /// <summary>
        /// 修改任何资源字典新增的资源，都应跟随用户的颜色资源
        /// </summary>
        public static void FollowUserResource(ThemeColorScheme sc)
        {
            var basegingset = WeldalioContexHelper.WeldalioConext?.GetInterface<Weldalio.Context.Misc.IBaseSet>();
            // Falls back to ColorRedRiseGreenFallMode when the context or its setting is
            // unavailable.
            var rasiefall = basegingset?.RaiseFallMode ?? "ColorRedRiseGreenFallMode";
            sc.SetColorMode(rasiefall);
        }
        /// <summary>
        /// Clears the shared list before the panels re-register their entries, so entries from an
        /// earlier page do not linger.
        /// </summary>
        void Init()
        {
            ListToolItems.Clear();
            var KeysArray = new string[Weldalio.UI.Theme.SolidColorBrushes.BrushesResources.Keys.Count];
            Weldalio.UI.Theme.SolidColorBrushes.BrushesResources.Keys.CopyTo(KeysArray, 0);

            // Template families come first, then one panel for the linked business keys, then a
            // panel for each business color family.
            var firstkeys = new List<string> { BrushKeys.F1, BrushKeys.T1, BrushKeys.C1, BrushKeys.L1 };
            var firstlistkeys = GetListKeys(firstkeys, KeysArray);
            var keys = new List<string> { BrushKeys.Red1, BrushKeys.Green1, BrushKeys.Blue1, BrushKeys.DarkBlue1, BrushKeys.Cyan1, BrushKeys.Yellow1, BrushKeys.Gold1, BrushKeys.Orange1, BrushKeys.Pink1, BrushKeys.Purple1, BrushKeys.Gray1 };
            var listkeys = GetListKeys(keys, KeysArray);
            foreach (var item in firstlistkeys)
            {
                ToolPanleItem toolPanleItem = new ToolPanleItem("模板色：", item);
                LeftPanel.Children.Add(toolPanleItem);
            }
            var toolpanleitem=new ToolPanleItem("特殊业务色号慎用：和主题维度、绿涨红跌、色盲模式有关，如果需要使用，需要和产品-张明核对下", LinkBrushesDic);
            toolpanleitem.Titleblock.SetForegroundKey(BrushKeys.Red6);
            LeftPanel.Children.Add(toolpanleitem);
            foreach (var item in listkeys)
            {
                // The default string sort places a two-digit shade such as Red10 right after Red1.
                // Moving the second key to the end turns Red1, Red10, Red2 … Red9 into Red1 …
                // Red9, Red10.
                var key1 = item[1];
                item.RemoveAt(1);
                item.Add(key1);
                ToolPanleItem toolPanleItem = new ToolPanleItem("业务色：", item);
                LeftPanel.Children.Add(toolPanleItem);
            }



        }


        /// <summary>
        /// For each target key, the prefix is the key minus its last character. The method keeps
        /// the resource keys that contain that prefix and are at most one character longer than the
        /// target, which allows one- or two-digit shades, and sorts them.
        /// </summary>
        List<List<string>> GetListKeys(List<string> TargetListKeys, string[] KeysArray)
        {
            List<List<string>> listkeys = new List<List<string>>();
            foreach (var targetkey in TargetListKeys)
            {
                var listkey = KeysArray.Where(k => k.Contains(targetkey.Substring(0, targetkey.Length - 1)) && k.Length <= targetkey.Length + 1).ToList();
                listkey.Sort();
                listkeys.Add(listkey);
            }
            return listkeys;
        }
    }

    /// <summary>
    /// Titled group of ToolItems. Each constructor adds its items to the panel and to the shared
    /// ListToolItems.
    /// </summary>
    class ToolPanleItem : UserControl
    {
        WrapPanel Panel = new WrapPanel { Orientation = Orientation.Vertical };
        public TextBlock Titleblock = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 296, Margin = new Thickness(0, 4, 0, 4), HorizontalAlignment = HorizontalAlignment.Center, FontWeight = FontWeights.Bold };
        private string TitleName = string.Empty;
        private bool _IsReadonly = false;

        public ToolPanleItem(string Name, List<string> Keys)
        {
            TitleName = Name;
            DockPanel dockPanel = new DockPanel();
            dockPanel.AddChild(Titleblock, Dock.Top);
            dockPanel.AddChild(Panel, Dock.Top);
            this.BorderThickness = new Thickness(1, 0, 1, 1);
            this.SetBorderBrushKey(BrushKeys.L4);
            // The title is the given label followed by the first key minus its last digit, which
            // names the color family.
            this.Titleblock.Text = Name + Keys[0].Substring(0, Keys[0].Length - 1);
            this.Titleblock.SetForegroundKey(BrushKeys.C1);
            InitUI(Keys);
            Content = dockPanel;
        }
        public ToolPanleItem(string Name, Dictionary<string, string> CommonDic)
        {
            TitleName = Name;
            DockPanel dockPanel = new DockPanel();
            dockPanel.AddChild(Titleblock, Dock.Top);
            dockPanel.AddChild(Panel, Dock.Top);
            this.BorderThickness = new Thickness(1, 0, 1, 1);
            this.SetBorderBrushKey(BrushKeys.L4);
            this.Titleblock.Text = Name ?? "";
            InitUI(CommonDic);
            Content = dockPanel;
        }
        /// <summary>
        /// Setting true resets the title to the bare label. Setting false leaves the title
        /// unchanged.
        /// </summary>
        public bool IsReadonly
        {
            get { return _IsReadonly; }
            set
            {
                _IsReadonly = value;
                if (value)
                {
                    this.Titleblock.Text = TitleName;
                }
            }
        }
        /// <summary>
        /// Builds one entry per linked key, showing "=&gt;" and the base key it currently links to,
        /// and records that base key in LinkBrushKey so Apply can propagate edits.
        /// </summary>
        void InitUI(Dictionary<string, string> CommonDic)
        {
            foreach (var kv in CommonDic)
            {
                ToolItem item = new ToolItem(kv.Key ?? "");
                item.ColorBlock.Text = "=>" + kv.Value.Replace("Brush.", "");
                // Links to Gray9 get a Gray2 foreground on the marker text.
                if (kv.Value == BrushKeys.Gray9)
                {
                    item.ColorBlock.SetForegroundKey(BrushKeys.Gray2);
                }
                item.ColorBlock.Text = "=>" + WeldalioUIToolPage.GetSpecilLinkBrushKey(kv.Key);
                item.ColorBlock.ToolTip = item.ColorBlock.Text;
                item.LinkBrushKey = kv.Value ?? "";

                Panel.Children.Add(item);
                WeldalioUIToolPage.ListToolItems.Add(item);
            }

        }

        /// <summary>
        /// Each key becomes a plain entry with no LinkBrushKey.
        /// </summary>
        void InitUI(List<string> BrushKeys)
        {
            foreach (var item in BrushKeys)
            {
                ToolItem toolItem = new ToolItem(item);
                Panel.Children.Add(toolItem);
                WeldalioUIToolPage.ListToolItems.Add(toolItem);
            }
        }
    }
    partial class ToolItem : UserControl
    {
        public string BrushKey { get; set; }

        public TextBox KeyValueBox;
        public TextBlock ColorBlock;
        public TextBox BrushValueBox;
        /// <summary>
        /// Baseline brush taken from the theme scheme. Apply and Reset detect changes by comparing
        /// against it.
        /// </summary>
        SolidColorBrush _OriginalBrush;
        /// <summary>
        /// 链接的基础颜色
        /// </summary>
        public string LinkBrushKey;
        public SolidColorBrush OriginalBrush
        {
            get
            {
                // Loaded lazily from a fresh clone of the current theme's scheme and cloned again,
                // so later edits to that scheme do not change the baseline. It stays null when the
                // resource is not a SolidColorBrush.
                if (_OriginalBrush == null)
                {
                    var sc = Theme.CloneColorScheme(Theme.LastThemeName);
                    var brush = sc.ResourceDictionary[BrushKey] as SolidColorBrush;
                    _OriginalBrush = brush?.Clone();
                }

                return _OriginalBrush;
            }
            private set { _OriginalBrush = value; }
        }
        Color _CurrentColor;
        /// <summary>
        /// Parses BrushValueBox on every read. On bad text it shows a message and returns the last
        /// successfully parsed color. Before any successful parse, that is the default Color with
        /// all channels zero.
        /// </summary>
        public Color CurrentColor
        {
            get
            {
                try
                {
                    _CurrentColor = (Color)ColorConverter.ConvertFromString(BrushValueBox.Text);
                }
                catch (Exception)
                {
                    MessageBox.Show(BrushKey + "对应的" + BrushValueBox.Text + "不是有效的颜色值");
                }
                return _CurrentColor;
            }
        }

        public void UpdateUI()
        {
            // An empty key is skipped, which leaves the text and the baseline untouched.
            if (BrushKey.Length > 0)
            {
                var brush = Theme.SolidColorBrushes[BrushKey];
                if (brush != null)
                {
                    // The text box receives the live brush's string form, such as #FFRRGGBB.
                    this.BrushValueBox.Text = $"{brush}";
                }
                var sc = Theme.CloneColorScheme(Theme.LastThemeName);
                if (sc != null)
                {
                    var brusharray = sc.ResourceDictionary[BrushKey] as SolidColorBrush;
                    // When the theme's own scheme value differs from the stored baseline, for
                    // example after switching themes, the baseline is replaced with a copy of it.
                    if (brusharray != null && $"{this.OriginalBrush}" != $"{brusharray}")
                    {
                        this.OriginalBrush = brusharray.Clone();
                    }
                }
            }
        }
    }
}
