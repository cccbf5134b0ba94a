/*
 * Builds a WPF colour picker: a title label above a wrap panel of circular swatches. The panel
 * holds either 20 swatches from the IndexToBrushKey table or 12 from TrendBrushKeys, depending on
 * which constructor runs. Every swatch's mouse handlers share SelectedBrushIndex and EllipseList.
 * Hovering enlarges a swatch through MakeEnterFocus, and leaving shrinks it through MakeUnFocus
 * unless it is the selected one. A click records the index and calls the handler given to the
 * constructor. The static members convert between index numbers, brush keys and theme brushes for
 * callers that have no palette instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using Weldalio.Interface;
using Weldalio.Bratenor;
using Weldalio.UI.Controls;
using Weldalio.UI;
using System.Windows.Shapes;
using Weldalio.Util;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 趋势风格的调色盘
    /// </summary>
    public class IndexedPalette : UserControl, ISetShape
    {
        /// <summary>
        /// Called on every click: with a null sender when the click clears the selection, and with
        /// a non-null sender when it picks a swatch.
        /// </summary>
        private RoutedEventHandler SelectedBrushIndexChaged;

        /// <summary>
        /// Formats the number as text and uses the string overload's table, so 3 gives the Orange8
        /// brush and any number outside 0 to 19, -1 included, gives the Gray10 one.
        /// </summary>
        public static SolidColorBrush IndexToBrush(int index)
        {
            return Theme.SolidColorBrushes[IndexToBrushKey(string.Format("{0}", index))];
        }

        public static SolidColorBrush IndexToBrush(string index)
        {
            return Theme.SolidColorBrushes[IndexToBrushKey(index)];
        }

        public static string IndexToBrushKey(int index)
        {
            return IndexToBrushKey(index.ToString());
        }

        /// <summary>
        /// Maps index text to a brush key two per hue: even numbers get the hue's 6 key and odd
        /// numbers its 8 key, except 14 and 15, which get Gray7 and Gray9. Matching is on exact
        /// text, so "03" or " 3" fall to the default.
        /// </summary>
        public static string IndexToBrushKey(string _index)
        {
            switch (_index)
            {
                case "0": return BrushKeys.Red6;
                case "1": return BrushKeys.Red8;

                case "2": return BrushKeys.Orange6;
                case "3": return BrushKeys.Orange8;

                case "4": return BrushKeys.Yellow6;
                case "5": return BrushKeys.Yellow8;

                case "6": return BrushKeys.Green6;
                case "7": return BrushKeys.Green8;

                case "8": return BrushKeys.Cyan6;
                case "9": return BrushKeys.Cyan8;

                case "10": return BrushKeys.Blue6;
                case "11": return BrushKeys.Blue8;

                case "12": return BrushKeys.DarkBlue6;
                case "13": return BrushKeys.DarkBlue8;

                case "14": return BrushKeys.Gray7;
                case "15": return BrushKeys.Gray9;

                case "16": return BrushKeys.Purple6;
                case "17": return BrushKeys.Purple8;

                case "18": return BrushKeys.Pink6;
                case "19": return BrushKeys.Pink8;

                default: return BrushKeys.Gray10;
            }
        }

        /// <summary>
        /// Always maps through the 20-entry IndexToBrushKey table, whichever constructor built the
        /// palette; with nothing selected (-1) it returns Gray10.
        /// </summary>
        public string SelectedBrushKey {
            get {
                return IndexToBrushKey(SelectedBrushIndex);
            }
        }

        /// <summary>
        /// -1 means no swatch is selected; the click handlers set it to a swatch's Tag or back to
        /// -1.
        /// </summary>
        public int SelectedBrushIndex { get; set; } = -1;

        /// <summary>
        /// The 20-swatch palette passes this label as the sender when it reports a selection.
        /// </summary>
        private Label _TargetLab = new Label();

        public Label TargetLable {
            get { return _TargetLab; }
            set { _TargetLab = value; }
        }

        /// <summary>
        /// Read only by the click handlers: when it is ColorModuleShape.Square, clicking the
        /// already selected swatch clears the selection instead of picking it again.
        /// </summary>
        private ColorModuleShape _ColorModule;
        public ColorModuleShape ColorModule {
            get { return _ColorModule; }
            set { _ColorModule = value; }
        }

        private DockPanel MainDoc = new DockPanel();
        private WrapPanel wrap_panel = new WrapPanel();
        /// <summary>
        /// Swatches in creation order, so a swatch's position here equals its Tag; the Focus
        /// methods index into this list and reach each swatch's Border through Parent.
        /// </summary>
        private List<Shape> EllipseList = new List<Shape>();

        public IndexedPalette(RoutedEventHandler hander)
        {
            SelectedBrushIndexChaged = hander;
            Label titleLabel = new Label()
            {
                Padding = new Thickness(5, 3, 5, 3),
            };
            titleLabel.SetUIText("IndexedPalette.Pallet");
            titleLabel.SetBackgroundKey(BrushKeys.F3);
            titleLabel.SetForegroundKey(BrushKeys.C2);

            this.SetBackgroundKey(BrushKeys.F3);
            this.SetBorderBrushKey(BrushKeys.L3);
            MainDoc.AddChild(titleLabel, Dock.Top);
            MainDoc.AddChild(wrap_panel, Dock.Top);

            BorderThickness = new Thickness(1);
            InitColor<Ellipse>();
            Content = MainDoc;
        }

        /// <summary>
        /// Same layout as the other constructor, but the panel is filled with the 12 TrendBrushKeys
        /// swatches.
        /// </summary>
        public IndexedPalette(RoutedEventHandler hander, string key)
        {
            SelectedBrushIndexChaged = hander;
            Label titleLabel = new Label()
            {
                Padding = new Thickness(5, 3, 5, 3),
            };
            titleLabel.SetUIText("IndexedPalette.Pallet");
            titleLabel.SetBackgroundKey(BrushKeys.F3);
            titleLabel.SetForegroundKey(BrushKeys.C2);

            this.SetBackgroundKey(BrushKeys.F3);
            this.SetBorderBrushKey(BrushKeys.L3);
            MainDoc.AddChild(titleLabel, Dock.Top);
            MainDoc.AddChild(wrap_panel, Dock.Top);

            BorderThickness = new Thickness(1);
            InitColor_Trend<Ellipse>();
            Content = MainDoc;
        }

        /// <summary>
        /// Reverse of IndexToBrushKey for 0 to 19; Gray10, the default key, has no entry, so
        /// indexing with it throws KeyNotFoundException while TryGetValue returns false.
        /// </summary>
        public static Dictionary<string, int> PaletteBrushkeyToIndex = new Dictionary<string, int>() {
                {BrushKeys.Red6, 0}, {BrushKeys.Red8, 1},
                {BrushKeys.Orange6, 2}, {BrushKeys.Orange8, 3},
                {BrushKeys.Yellow6, 4}, {BrushKeys.Yellow8, 5},
                {BrushKeys.Green6, 6}, {BrushKeys.Green8, 7},
                {BrushKeys.Cyan6, 8}, {BrushKeys.Cyan8, 9},
                {BrushKeys.Blue6, 10}, {BrushKeys.Blue8, 11},
                {BrushKeys.DarkBlue6, 12}, {BrushKeys.DarkBlue8, 13},
                {BrushKeys.Gray7, 14}, {BrushKeys.Gray9, 15},
                {BrushKeys.Purple6, 16}, {BrushKeys.Purple8, 17},
                {BrushKeys.Pink6, 18}, {BrushKeys.Pink8, 19}
            };


        /// <summary>
        /// Fill keys of the trend swatches by position; InitColor_Trend reads entries 0 to 11, so
        /// the array needs at least 12.
        /// </summary>
        public static readonly string[] TrendBrushKeys = new string[] { BrushKeys.Red7, BrushKeys.Orange7, BrushKeys.Gold7, BrushKeys.Yellow7, BrushKeys.Green7, BrushKeys.Cyan7, BrushKeys.Blue7,
            BrushKeys.DarkBlue7, BrushKeys.Purple7, BrushKeys.Pink7, BrushKeys.Gray8, BrushKeys.Gray10 };

        /// <summary>
        /// 每次挂载前清除panel中的原始椭圆
        /// </summary>
        private void InitColor<T>() where T : Shape, new()
        {
            // Clearing both collections first keeps EllipseList positions equal to the swatch Tags
            // when the panel is rebuilt.
            wrap_panel.Children.Clear();
            EllipseList.Clear();
            int start = 0;
            int len = 20;
            // Each swatch takes 30 plus a margin of 2 on both sides, 34 in all, so 136 fits four
            // per row and the 20 swatches form five rows.
            wrap_panel.Width = 136;
            for (int i = start; i < len; i++)
            {
                // Border thickness stays zero until MakeFocus sets it to 2; ClipToBounds keeps a
                // swatch grown to 30 inside its 30 by 30 box.
                Border container = new Border() { ClipToBounds = true, Width = 30, Height = 30, Margin = new Thickness(2), BorderThickness = ThickNessHelper.zero };
                container.SetBorderBrushKey(IndexToBrushKey(9));
                // Fill is set later through Ellipse.FillProperty, which is the Shape property, so
                // this works for any Shape type T.
                T color_circle = new T()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Height = 25,
                    Width = 25,
                    Tag = i,
                    StrokeThickness = 2,
                };

                container.Child = color_circle;
                color_circle.MouseDown += (sender, e) =>
                {
                    // The index comes from Tag and not from i, because a lambda capturing the for
                    // variable would see its final value, 20, in every handler.
                    int index = (int)color_circle.Tag;
                    // The previous selection is shrunk and its ring removed before deciding; when
                    // the index is -1 the range check makes this do nothing.
                    MakeUnFocus(SelectedBrushIndex);
                    // Example: in Square mode with swatch 4 selected, clicking 4 sets -1 and
                    // reports a null sender, while clicking 7 selects 7. In other modes, clicking
                    // 4 again shrinks it, selects it anew and calls the handler again.
                    if (SelectedBrushIndex == index && _ColorModule == ColorModuleShape.Square)
                    {
                        SelectedBrushIndex = -1;
                        SelectedBrushIndexChaged?.Invoke(null, new RoutedEventArgs());
                    }
                    else
                    {
                        SelectedBrushIndex = index;
                        SelectedBrushIndexChaged?.Invoke(TargetLable, new RoutedEventArgs());
                        // Only the 20-swatch palette sends this page action; the trend palette's
                        // click handler does not.
                        BratenorControl.SendActionInPage(25159, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new[] { "调色盘" });
                    }
                };
                color_circle.MouseEnter += (sender, e) =>
                {
                    int index = (int)color_circle.Tag;
                    if (SelectedBrushIndex == index)
                    {
                        // 保持原样
                        return;
                    }
                    MakeEnterFocus(index);
                };
                // The margin reset runs before the check, so it also applies to the selected
                // swatch. That swatch keeps the size of 30 it got on entering, and this keeps the
                // selection visible without MakeFocus.
                color_circle.MouseLeave += (sender, e) =>
                {
                    color_circle.Margin = ThickNessHelper.zero;
                    int index = (int)color_circle.Tag;
                    if (SelectedBrushIndex == index)
                    {
                        // 保持原样
                        return;
                    }
                    MakeUnFocus(index);
                };
                // Uses a resource reference rather than a fixed brush, so the fill follows theme
                // changes to the key.
                color_circle.SetResourceReference(Ellipse.FillProperty, IndexToBrushKey(i));
                color_circle.SetResourceReference(Shape.StrokeProperty, BrushKeys.Transparent);
                wrap_panel.Children.Add(container);
                EllipseList.Add(color_circle);
            }
        }

        /// <summary>
        /// 趋势风格调色盘使用的是按法则生成的颜色，需区别处理
        /// </summary>
        private void InitColor_Trend<T>() where T : Shape, new()
        {
            wrap_panel.Children.Clear();
            EllipseList.Clear();
            int start = 0;
            int len = 12;
            // 102 is three swatches of 34, so the 12 trend swatches form four rows.
            wrap_panel.Width = 102;
            for (int i = start; i < len; i++)
            {
                Border container = new Border() { ClipToBounds = true, Width = 30, Height = 30, Margin = new Thickness(2), BorderThickness = ThickNessHelper.zero };
                container.SetBorderBrushKey(IndexToBrushKey(9));
                T color_circle = new T()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Height = 25,
                    Width = 25,
                    Tag = i,
                    StrokeThickness = 2,
                };

                container.Child = color_circle;
                color_circle.MouseDown += (sender, e) =>
                {
                    int index = (int)color_circle.Tag;
                    MakeUnFocus(SelectedBrushIndex);
                    if (SelectedBrushIndex == index && _ColorModule == ColorModuleShape.Square)
                    {
                        SelectedBrushIndex = -1;
                        SelectedBrushIndexChaged?.Invoke(null, new RoutedEventArgs());
                    }
                    else
                    {
                        SelectedBrushIndex = index;
                        // Unlike the 20-swatch palette, this one passes the clicked shape as the
                        // sender instead of TargetLable.
                        SelectedBrushIndexChaged?.Invoke(sender, new RoutedEventArgs());
                    }
                };
                color_circle.MouseEnter += (sender, e) =>
                {
                    int index = (int)color_circle.Tag;
                    if (SelectedBrushIndex == index)
                    {
                        // 保持原样
                        return;
                    }
                    MakeEnterFocus(index);
                };
                color_circle.MouseLeave += (sender, e) =>
                {
                    color_circle.Margin = ThickNessHelper.zero;
                    int index = (int)color_circle.Tag;
                    if (SelectedBrushIndex == index)
                    {
                        // 保持原样
                        return;
                    }
                    MakeUnFocus(index);
                };
                // Takes the fill from TrendBrushKeys by position, so index 2 shows Gold7 here
                // while IndexToBrushKey(2) is Orange6.
                color_circle.SetResourceReference(Ellipse.FillProperty, TrendBrushKeys[i]);
                color_circle.SetResourceReference(Shape.StrokeProperty, BrushKeys.Transparent);
                wrap_panel.Children.Add(container);
                EllipseList.Add(color_circle);
            }
        }

        /// <summary>
        /// Shows the selection ring by giving the swatch's Border a thickness of 2; indexes outside
        /// EllipseList are ignored.
        /// </summary>
        public void MakeFocus(int index)
        {
            if (index >= 0 && index < EllipseList.Count)
            {
                (EllipseList[index].Parent as Border).BorderThickness = new Thickness(2);

            }
        }

        /// <summary>
        /// Grows the swatch from 25 to 30, the full size of its Border; indexes out of range are
        /// ignored.
        /// </summary>
        public void MakeEnterFocus(int index)
        {
            if (index >= 0 && index < EllipseList.Count)
            {
                EllipseList[index].Width = 30;
                EllipseList[index].Height = 30;
            }
        }

        /// <summary>
        /// Undoes both MakeFocus and MakeEnterFocus: the border goes back to zero and the size back
        /// to 25. Because indexes out of range are ignored, callers can pass -1.
        /// </summary>
        public void MakeUnFocus(int index)
        {
            if (index >= 0 && index < EllipseList.Count)
            {
                (EllipseList[index].Parent as Border).BorderThickness = ThickNessHelper.zero;
                EllipseList[index].Width = 25;
                EllipseList[index].Height = 25;
            }
        }
    }
}
