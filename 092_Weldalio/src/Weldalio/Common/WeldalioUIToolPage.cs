/*
 * Builds a WPF debugging page for theme brushes. The left side is a scrolling panel of editable
 * rows, one per brush key. The right side is a column of controls that rewrite the running theme.
 * Each row is a ToolItem that adds itself to the static ListToolItems list as the panels are
 * built, and the apply and reset buttons and HandleThemeColorChanged all work from that list.
 * Apply, reset and the derived-theme menu each clone the current theme's colour scheme, change
 * brushes on the clone, apply it to the application resources and then raise the theme-changed
 * notification.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Common
{
    /// <summary>
    /// Implements the theme-changed callback so that its rows can be brought back in line with the
    /// live brushes after a scheme has been applied.
    /// </summary>
    public class WeldalioUIToolPage : UserControl, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Built on the first click of the theme tag and reused after that; its check marks and
        /// headers are refreshed each time it opens.
        /// </summary>
        private ContextMenu TestMenu;
        /// <summary>
        /// Returns the bare brush name, without "Brush.", that a linked business brush follows in
        /// the current theme. Dark and Classic send CandleFall to Green5, Classic also sends
        /// DataTrendLine to Gray10, and Light sends SecurityName to Blue8. Every other key, and any
        /// theme not matched by name, falls back to the LinkBrushesDic entry, whose indexer throws
        /// for a key that is missing from it.
        /// </summary>
        public static string GetSpecilLinkBrushKey(string brushkey)
        {
            string key = string.Empty;
            if(ResourcesManager.Current.ThemeName == "ThemeDark")
            {
                if(brushkey.Equals(BrushKeys.CandleFall))
                {
                    key = BrushKeys.Green5.Replace("Brush.", "");
                }

            }
            else if (ResourcesManager.Current.ThemeName == "ThemeClassic")
            {
                if (brushkey.Equals(BrushKeys.CandleFall))
                {
                    key = BrushKeys.Green5.Replace("Brush.", "");
                }

                else if (brushkey.Equals(BrushKeys.DataTrendLine))
                {
                    key = BrushKeys.Gray10.Replace("Brush.", "");
                }
            }
            else if (ResourcesManager.Current.ThemeName == "ThemeLight")
            {
                if (brushkey.Equals(BrushKeys.SecurityName))
                {
                    key = BrushKeys.Blue8.Replace("Brush.", "");
                }
            }
            if (key == string.Empty)
            {
                // Replace removes the prefix wherever it occurs, so a default target "Brush.Name"
                // comes back as "Name"; callers put "=>" or "Brush." back in front.
                key = BrushKeys.LinkBrushesDic[brushkey].Replace("Brush.", "");
            }
            return key;

        }
        /// <summary>
        /// WeldalioUIToolPage
        /// </summary>

        public WeldalioUIToolPage()
        {
            // Field initialisers have already created viewer and LeftPanel, so the layout can
            // place them before Init fills LeftPanel.
            DockPanel root = new DockPanel();
           
            #region 右侧按键区域
            // LastChildFill is off, so the reset button docked last stays at the bottom instead of
            // stretching over the free space.
            DockPanel DP = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(4, 0, 0, 0)
            };

            TextBlock title = new TextBlock
            {
                Text = "UI调试区",
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin=new Thickness(4)
            };
            DP.AddChild(title, Dock.Top);
            DP.AddChild(MakeTestThemeTag(), Dock.Top);
            DP.AddChild(MakeApplyBtn(), Dock.Top);
            DP.AddChild(new CalcBrushControl() { Level = 10 }, Dock.Top);
            DP.AddChild(MakeRestBtn(), Dock.Bottom);
            #endregion

            #region 左侧颜色变更展示区域
            root.AddChild(DP, Dock.Right);
            root.AddChild(viewer, Dock.Left);
            viewer.Content = this.LeftPanel;
            // Init clears the static ListToolItems first, so constructing another page replaces
            // this page's rows in the list that the buttons and HandleThemeColorChanged work on.
            Init();
            #endregion
            root.SetBackgroundKey(BrushKeys.F3);
            this.Content = root;
        }

        private Label MakeTestThemeTag()
        {
            Label tag = new Label
            {
                Name = "衍生主题",
                BorderThickness = ThickNessHelper.zero,
                Content = new WeldalioIcon("DrawingGroup.Theme"),
                Focusable = false,
                Width = 30,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                ToolTip = "衍生主题",
                Margin=new Thickness(4)

            };
            tag.MouseLeftButtonDown += Tag_MouseLeftButtonDown;
            return tag;
        }

        /// <summary>
        /// Opens the derived-theme menu below the tag. Each item's Tag holds a brush family prefix.
        /// The item that matches SelectedThemeName is checked, and every header is re-read from the
        /// Light names while the Light theme is active and from the Dark names in any other theme.
        /// </summary>
        private void Tag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (TestMenu == null)
                TestMenu = MakeTestThemeMenu();
            foreach (var item in TestMenu.Items)
            {
                MenuItem mi = item as MenuItem;
                string tag = mi.Tag as string;
                if (tag == SelectedThemeName)
                    mi.IsChecked = true;
                else
                    mi.IsChecked = false;
                // tag + "1" rebuilds the dictionary key that MakeTestThemeMenu shortened by one
                // character, so the lookup finds its entry only while each key in both
                // dictionaries ends in "1".
                string header = ResourcesManager.Current.ThemeName == "ThemeLight" ? Theme.Languages.GetCurrentLanguageText(LightMenuItemNameDic[tag + "1"], true) : Theme.Languages.GetCurrentLanguageText(DarkMenuItemNameDic[tag + "1"], true);
                mi.Header = header;
            }
            TestMenu.PlacementTarget = sender as FrameworkElement;
            TestMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            TestMenu.IsOpen = true;
            // Marks the click as handled so it stops bubbling up the tree once the menu is open.
            e.Handled = true;
        }

        /// <summary>
        /// Builds one item per DarkMenuItemNameDic entry. Both name dictionaries hold the same ten
        /// keys, so the Light names can later be swapped in through the same Tag.
        /// </summary>
        private ContextMenu MakeTestThemeMenu()
        {
            ContextMenu menu = new ContextMenu();
            foreach (var item in DarkMenuItemNameDic)
            {
                // The Tag drops the key's last character, leaving the family prefix that
                // Item_Click extends with a shade digit.
                MenuItem mi = new MenuItem
                {
                    Header = item.Value ?? "",
                    Tag = item.Key.Substring(0, item.Key.Length - 1) ?? "",
                };
                mi.Click += Item_Click;
                menu.Items.Add(mi);
            }

            return menu;
        }

        /// <summary>
        /// Family prefix of the last derived theme picked from the menu; empty when none has been
        /// picked or after a reset.
        /// </summary>
        string SelectedThemeName = string.Empty;
        Dictionary<string, string> DarkMenuItemNameDic = new Dictionary<string, string>()
        {
            {  BrushKeys.Red1,"血色浪漫" },
            {  BrushKeys.Green1,"春意傲然" },
            {  BrushKeys.DarkBlue1,"午夜魔蓝" },
            {  BrushKeys.Blue1,"蓝色妖姬" },
            {  BrushKeys.Cyan1,"岁月丹青" },
            {  BrushKeys.Yellow1,"叶落知秋" },
            {  BrushKeys.Gold1,"金玉满堂" },
            {  BrushKeys.Orange1,"摩登香橙" },
            {  BrushKeys.Pink1,"少女时代" },
            {  BrushKeys.Purple1,"紫气东来" }
        };
        Dictionary<string, string> LightMenuItemNameDic = new Dictionary<string, string>()
        {
            {  BrushKeys.Red1,"清甜荔枝" },
            {  BrushKeys.Green1,"清凉薄荷" },
            {  BrushKeys.DarkBlue1,"蓝莓果汁" },
            {  BrushKeys.Blue1,"清蓝鸢尾" },
            {  BrushKeys.Cyan1,"百香青桔" },
            {  BrushKeys.Yellow1,"夏日柠檬" },
            {  BrushKeys.Gold1,"芒果冰沙" },
            {  BrushKeys.Orange1,"清香沃柑" },
            {  BrushKeys.Pink1,"樱花蜜粉" },
            {  BrushKeys.Purple1,"夏日薰衣" }
        };
        /// <summary>
        /// Applies a derived theme. With a tag T, F1 to F4 are given the key strings T1 to T4, and
        /// L1 and L2 reuse T3 and T4. The changes are made on a clone of the current theme's
        /// scheme, which is then applied to the application resources and announced through
        /// RaiseThemeColorChanged.
        /// </summary>
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            // string.Format turns a null Tag into an empty string instead of throwing.
            SelectedThemeName = string.Format("{0}", mi.Tag);

            ThemeColorScheme optemp = Theme.CloneColorScheme(ResourcesManager.Current.ThemeName);
            optemp.ModifyBrush(BrushKeys.F1, SelectedThemeName + "1");
            optemp.ModifyBrush(BrushKeys.F2, SelectedThemeName + "2");
            optemp.ModifyBrush(BrushKeys.F3, SelectedThemeName + "3");
            optemp.ModifyBrush(BrushKeys.F4, SelectedThemeName + "4");
            optemp.ModifyBrush(BrushKeys.L1, SelectedThemeName + "3");
            optemp.ModifyBrush(BrushKeys.L2, SelectedThemeName + "4");
            ResourcesManager.Current.ApplyColorScheme(Application.Current.Resources, optemp);
            Weldalio.UI.Theme.RaiseThemeColorChanged();
        }
        private Button MakeRestBtn()
        {
            Button RestBtn = new Button()
            {
                Content = "恢复默认",
                Margin = new Thickness(4, 4, 4, 30),
                MaxWidth = 110
            };
            RestBtn.Click += RestBtn_Click;
            return RestBtn;
        }
        private Button MakeApplyBtn()
        {
            Button ApplyBtn = new Button()
            {
                Content = "左侧修改应用",
                Margin = new Thickness(4), 
                MaxWidth = 110
            };
            ApplyBtn.Click += ApplyBtn_Click;
            return ApplyBtn;
        }

        /// <summary>
        /// Restores each row whose live brush no longer matches its OriginalBrush snapshot. Brushes
        /// are compared by ToString, which for a SolidColorBrush is its colour text such as
        /// "#FF000000", so two brushes with the same colour count as unchanged.
        /// </summary>
        private void RestBtn_Click(object sender, RoutedEventArgs e)
        {
            var tempUIcontrollist = ListToolItems.Where(i => i.OriginalBrush.ToString() != Theme.SolidColorBrushes[i.BrushKey].ToString());
            ThemeColorScheme optemp = Theme.CloneColorScheme(ResourcesManager.Current.ThemeName);
            foreach (var item in tempUIcontrollist)
            {
                // Colour resources follow the brush key with the prefix swapped, so "Brush.Name"
                // is written as "Color.Name". Both entries are written so that the colour and the
                // brush stay in step.
                string key = item.BrushKey.Replace("Brush.", "Color.");
                optemp.ModifyColor(key, item.OriginalBrush.Color);
                optemp.ModifyBrush(item.BrushKey, new SolidColorBrush(item.OriginalBrush.Color));
                item.UpdateUI();
            }
            // With the selection cleared, no derived-theme item is checked the next time the menu
            // opens.
            SelectedThemeName = string.Empty;
            ResourcesManager.Current.ApplyColorScheme(Application.Current.Resources, optemp);
            Weldalio.UI.Theme.RaiseThemeColorChanged();
        }
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // CurrentColor parses the text box on every read. Invalid text shows a message box and
            // yields the last colour that parsed; the apply then stops without writing anything.
            var tempUIcontrollist = ListToolItems.Where(i => i.OriginalBrush.ToString() != i.CurrentColor.ToString()).ToList();
            // Validation covers every row, not only the changed ones, so one bad entry anywhere
            // stops the whole apply.
            if (ListToolItems.Any(i => !IsValidColorText(i.BrushValueBox.Text)))
                return;
            ThemeColorScheme optemp = Theme.CloneColorScheme(ResourcesManager.Current.ThemeName);
            foreach (var item in tempUIcontrollist)
            {
                // Rows whose LinkBrushKey names this brush receive its text and are written as
                // well, which overwrites whatever was typed into them. Propagation goes one level
                // deep: a row linked to a linked row follows it only when that linked row was
                // itself in the changed set built above.
                foreach (var linkedItem in ListToolItems.Where(i => i.LinkBrushKey == item.BrushKey))
                {
                    linkedItem.BrushValueBox.Text = item.BrushValueBox.Text;
                    ModifyResource(linkedItem, optemp);
                }
                ModifyResource(item, optemp);
            }
            ResourcesManager.Current.ApplyColorScheme(Application.Current.Resources, optemp);
            Weldalio.UI.Theme.RaiseThemeColorChanged();
        }

        /// <summary>
        /// Returns true only when the text converts to a Color. A result that is not a Color and
        /// any conversion exception both give false, so callers need no try block of their own.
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
        /// Rows whose live brush differs from their snapshot are refreshed; rows whose brush
        /// matches the snapshot again are left as they are. The rows for the three theme-dependent
        /// link keys then have their label and LinkBrushKey rebuilt, with "Brush." put back on the
        /// bare name, so that Apply propagates to the current theme's target.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            foreach (var item in ListToolItems.Where(i => i.OriginalBrush.ToString() != Theme.SolidColorBrushes[i.BrushKey].ToString()))
            {
                item.UpdateUI(); 
            }
            foreach (var item in ListToolItems.Where(i => i.BrushKey.Equals(BrushKeys.SecurityName) ||i.BrushKey.Equals(BrushKeys.CandleFall) || i.BrushKey.Equals(BrushKeys.DataTrendLine)))
            {
                item.ColorBlock.Text = "=>" + GetSpecilLinkBrushKey(item.BrushKey);
                item.ColorBlock.ToolTip = item.ColorBlock.Text;
                item.LinkBrushKey = "Brush." + GetSpecilLinkBrushKey(item.BrushKey);
            }
            
        }
        #region 调试画刷PageUI相关
        /// <summary>
        /// 以下是关于调试画刷PageUI相关的
        /// </summary>
        public static List<ToolItem> ListToolItems = new List<ToolItem>();

        /// <summary>
        /// Writes the row's colour under both its Color and Brush keys on the given clone.
        /// CurrentColor re-parses the text box, and each call creates a new brush.
        /// </summary>
        void ModifyResource(ToolItem toolitem, ThemeColorScheme sc)
        {
            string key = toolitem.BrushKey.Replace("Brush.", "Color.");
            sc.ModifyColor(key, toolitem.CurrentColor);
            sc.ModifyBrush(toolitem.BrushKey, new SolidColorBrush(toolitem.CurrentColor));
        }

        /// <summary>
        /// A vertical WrapPanel capped at 1000 high, so rows run down a column and then wrap into a
        /// new column to the right; the ScrollViewer below scrolls sideways across those columns.
        /// </summary>
        WrapPanel LeftPanel = new WrapPanel
        {
            Orientation = Orientation.Vertical,
            MaxHeight = 1000
        };
        ScrollViewer viewer = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
        };

       
        /// <summary>
        /// Fills LeftPanel with one panel per template key family, then the linked business
        /// brushes, then one panel per basic colour family. Each ToolItem created along the way
        /// adds itself to ListToolItems.
        /// </summary>
        private void Init()
        {
            ListToolItems.Clear();
            // Copies the key collection into an array so the filtering below works on a fixed set
            // of names.
            string[] keyArray = new string[Theme.SolidColorBrushes.BrushesResources.Keys.Count];
            Theme.SolidColorBrushes.BrushesResources.Keys.CopyTo(keyArray, 0);
            List<string> TargetTemplateKeys = new List<string> { BrushKeys.F1, BrushKeys.T1, BrushKeys.C1, BrushKeys.L1 };
            List<string> TargetBasicKeys = new List<string> { BrushKeys.Red1, BrushKeys.Green1, BrushKeys.Blue1, BrushKeys.DarkBlue1, BrushKeys.Cyan1, BrushKeys.Yellow1, BrushKeys.Gold1, BrushKeys.Orange1, BrushKeys.Pink1, BrushKeys.Purple1, BrushKeys.Gray1 };
            var listTemplate = GetListKeys(TargetTemplateKeys, keyArray);
            var listBasic = GetListKeys(TargetBasicKeys, keyArray);

            foreach (var item in listTemplate)
            {
                ToolPanleItem panel =  new ToolPanleItem("模板色：", item);              
                this.LeftPanel.Children.Add(panel);
            }



            ToolPanleItem panelLinks = new ToolPanleItem("常用业务命名画刷，值指向基础色", BrushKeys.LinkBrushesDic);
            this.LeftPanel.Children.Add(panelLinks);

            // The default string sort places a two-digit shade second, so a family P reads P1,
            // P10, P2, …, P9. Moving entry 1 to the end gives P1, P2, …, P9, P10. This needs at
            // least two keys in each basic family, or RemoveAt throws.
            foreach (var item in listBasic)
            {
                string toregeste = item[1];
                item.RemoveAt(1);
                item.Add(toregeste);
                ToolPanleItem panel = new ToolPanleItem("基础色：", item);
                this.LeftPanel.Children.Add(panel);
            }


        }

        /// <summary>
        /// 根据目标key找出同一系列的画刷key，按名称排序
        /// </summary>
        /// <param name="TargetListKeys"></param>
        /// <param name="KeysArray"></param>
        /// <returns></returns>
        List<List<string>> GetListKeys(List<string> TargetListKeys, string[] KeysArray)
        {
            // A key joins a target's group when it contains the target minus its last character
            // and is at most one character longer than the target. For a prefix P, P1 and P10
            // pass, while P100 does not. Contains matches the prefix anywhere in the key, not only
            // at the start.
            List<List<string>> result = new List<List<string>>();
            foreach (var targetkey in TargetListKeys)
            {
                List<string> TempList = KeysArray.Where(k => k.Contains(targetkey.Substring(0, targetkey.Length - 1)) && k.Length <= targetkey.Length + 1).ToList();
                TempList.Sort();

                result.Add(TempList);
            }
            return result;
        }
        #endregion
    }
    /// <summary>
    /// 展示同一命名风格画刷的面板
    /// </summary>
    public class ToolPanleItem : UserControl
    {
        WrapPanel Panel = new WrapPanel
        {
            Orientation = Orientation.Vertical
        };
        /// <summary>
        /// Setting the property to true cuts the title back to the name given to the constructor,
        /// dropping the family prefix; setting it to false leaves the title unchanged.
        /// </summary>
        public bool IsReadonly
        {
            get { return _IsReadonly; }
            set
            {
                _IsReadonly = value;
                if (value == true)
                {
                    this.Titleblock.Text = TitleName;
                }
            }
        }
        string TitleName = string.Empty;
        bool _IsReadonly = false;
        TextBlock Titleblock = new TextBlock
        {
            Margin = new Thickness(0, 4, 0, 4),
            HorizontalAlignment = HorizontalAlignment.Center,
            FontWeight = FontWeights.Bold
        };

        public ToolPanleItem(string Name, List<string> Keys)
        {
            TitleName = Name;
            DockPanel DP = new DockPanel();
            DP.AddChild(Titleblock, Dock.Top);
            DP.AddChild(Panel, Dock.Top);
            this.BorderThickness = new Thickness(1, 0, 1, 1);
            this.SetBorderBrushKey(BrushKeys.L4);
            // The title is the name followed by the first key minus its last character; an empty
            // key list throws here.
            this.Titleblock.Text = Name + Keys[0].Substring(0, Keys[0].Length - 1);
            InitUI(Keys);
            this.Content = DP;
        }
        public ToolPanleItem(string Name, Dictionary<string,string> CommonDic)
        {
            TitleName = Name;
            DockPanel DP = new DockPanel();
            DP.AddChild(Titleblock, Dock.Top);
            DP.AddChild(Panel, Dock.Top);
            this.BorderThickness = new Thickness(1, 0, 1, 1);
            this.SetBorderBrushKey(BrushKeys.L4);
            this.Titleblock.Text = Name ?? "";
            InitUI(CommonDic);
            this.Content = DP;
        }
        /// <summary>
        /// Builds one row per link entry: the key is the row's own brush and the value is the brush
        /// it follows. LinkBrushKey takes the dictionary value even for the three theme-dependent
        /// rows whose labels show the override; HandleThemeColorChanged later sets their
        /// LinkBrushKey to that override.
        /// </summary>
        private void InitUI(Dictionary<string, string> CommonDic)
        {
            foreach (var item in CommonDic)
            {             
                ToolItem Test = new ToolItem(item.Key ?? "")
                {
                    
                };
                Test.ColorBlock.Text = "=>" + item.Value.Replace("Brush.", "");
                // The block's background is the row's own brush; rows whose target is Gray9 get
                // Gray2 text on it.
                if(item.Value == BrushKeys.Gray9)
                {
                    Test.ColorBlock.SetForegroundKey(BrushKeys.Gray2);
                }
                // These three labels are theme-dependent at build time.
                if (item.Key == BrushKeys.SecurityName || item.Key.Equals(BrushKeys.CandleFall) || item.Key.Equals(BrushKeys.DataTrendLine))
                {
                    Test.ColorBlock.Text = "=>" + WeldalioUIToolPage.GetSpecilLinkBrushKey(item.Key);
                }
                Test.ColorBlock.ToolTip = Test.ColorBlock.Text;
                Test.LinkBrushKey = item.Value ?? "";
                this.Panel.Children.Add(Test);
                WeldalioUIToolPage.ListToolItems.Add(Test);
            }

        }
        /// <summary>
        /// Inside this method, the parameter named BrushKeys hides the static BrushKeys class.
        /// </summary>
        private void InitUI( List<string> BrushKeys)
        {
            foreach (var item in BrushKeys)
            {               
                ToolItem Test = new ToolItem(item);
                
                this.Panel.Children.Add(Test);
                WeldalioUIToolPage.ListToolItems.Add(Test);
            }

        }
    }
    /// <summary>
    /// 自定义调色板的单项控件
    /// </summary>
    public class ToolItem : UserControl
    {
        /// <summary>
        /// Set only by the constructor that takes a key. The parameterless constructor leaves it
        /// empty, and UpdateUI then does nothing.
        /// </summary>
        public string BrushKey
        {
            get => _BrushKey;
            private set
            {
                _BrushKey = value;
            }
        }
        /// <summary>
        /// Lazily snapshots the brush that the registered scheme for the current theme holds under
        /// BrushKey, on first read rather than at construction. First throws when no registered
        /// scheme has the current theme's name. An entry that is not a SolidColorBrush leaves the
        /// field null, so it is looked up again on the next read. The clone keeps the snapshot
        /// apart from later changes to the scheme's brush.
        /// </summary>
        public SolidColorBrush OriginalBrush
        {
            get
            {
                if (_OriginalBrush == null)
                {
                    SolidColorBrush sc = Weldalio.UI.Theme.ColorSchemes.First(cs => cs.UniqueName == ResourcesManager.Current.ThemeName).ResourceDictionary[BrushKey] as SolidColorBrush;
                    _OriginalBrush = sc?.Clone();
                   
                }
                return _OriginalBrush;
            }
            private set
            {
                _OriginalBrush = value;
            }
        }
        /// <summary>
        /// Parses BrushValueBox.Text on every read, so any read can log an error and show a message
        /// box. A failed parse returns the last colour that parsed. Before any success, that is the
        /// field's start value, with every channel zero including alpha, which is transparent
        /// black.
        /// </summary>
        public Color CurrentColor
        {
            get
            {
                try
                {
                    _CurrentColor = (Color)ColorConverter.ConvertFromString(BrushValueBox.Text);
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError(ex.ToString());
                    MessageBox.Show(BrushKey + "对应的" + BrushValueBox.Text + "不是有效的颜色值");
                }

                return _CurrentColor;
            }
        }
        public TextBox KeyValueBox = new TextBox
        {
            Width = 110,
            VerticalAlignment = VerticalAlignment.Center,
            IsReadOnly = true
        };
        /// <summary>
        /// Its background is bound to the row's own brush key. Link rows also show "=&gt;" and the
        /// target name in its text.
        /// </summary>
        public TextBlock ColorBlock = new TextBlock
        {
            Width = 75,
            Margin = new Thickness(4),
        };
        /// <summary>
        /// Editable colour text that CurrentColor parses; Apply writes linked rows through this
        /// box.
        /// </summary>
        public TextBox BrushValueBox = new TextBox
        {
            Width = 110,
            Margin = new Thickness(0, 4, 4, 4),
        };
        /// <summary>
        /// Key of the brush this row follows. On Apply, a changed row copies its text into each row
        /// whose LinkBrushKey equals its BrushKey. It stays empty for rows built from a plain key
        /// list.
        /// </summary>
        public string LinkBrushKey = string.Empty;

        private SolidColorBrush _OriginalBrush;
        string _BrushKey = string.Empty;
        private Color _CurrentColor = new Color
        {
            R = 0,
            G = 0,
            B = 0
        };
        /// <summary>
        /// ToolItem
        /// </summary>
        /// <param name="brushKey"></param>
        public ToolItem(string brushKey)
        {
            BrushKey = brushKey;
            DockPanel DP = new DockPanel();
            DP.AddChild(KeyValueBox, Dock.Left);
            DP.AddChild(ColorBlock, Dock.Left);
            DP.AddChild(BrushValueBox, Dock.Left);
            // Starts the box from the live brush's colour as "#AARRGGBB" text, the same form that
            // UpdateUI writes and CurrentColor parses back.
            BrushValueBox.Text = string.Format("{0}", Theme.SolidColorBrushes[brushKey].Color);
            KeyValueBox.Text = brushKey ?? "";
            ColorBlock.SetBackgroundKey(brushKey);
            Padding = new Thickness(4, 2, 4, 2);
            this.Content = DP;
        }

        /// <summary>
        /// Builds the layout only: BrushKey stays empty and no text is filled in.
        /// </summary>
        public ToolItem()
        {
            DockPanel DP = new DockPanel();
            DP.AddChild(KeyValueBox, Dock.Left);
            DP.AddChild(ColorBlock, Dock.Left);
            DP.AddChild(BrushValueBox, Dock.Left);

            Padding = new Thickness(4, 2, 4, 2);
            this.Content = DP;
        }
        /// <summary>
        /// Copies the live brush's colour text into the box, which discards any edit not yet
        /// applied. It then reads OriginalBrush, which may take its first snapshot here, and
        /// compares it with the registered scheme's entry.
        /// </summary>
        public void UpdateUI()
        {
            if (BrushKey.Length > 0)
            {
                SolidColorBrush sc = Theme.SolidColorBrushes[BrushKey];
                if (sc != null)
                    BrushValueBox.Text = string.Format("{0}", sc);
                ThemeColorScheme target = Weldalio.UI.Theme.ColorSchemes.First(cs => cs.UniqueName == ResourcesManager.Current.ThemeName);
                if (target != null)
                {
                    SolidColorBrush ScInResourceDic = target.ResourceDictionary[BrushKey] as SolidColorBrush;
                    // Takes a new snapshot from the registered scheme's brush when it differs from
                    // the stored one.
                    if (ScInResourceDic != null && string.Format("{0}", OriginalBrush) != string.Format("{0}", ScInResourceDic))
                    {
                        OriginalBrush = ScInResourceDic.Clone();
                        
                    }
                }
            }
        }
    }
}
