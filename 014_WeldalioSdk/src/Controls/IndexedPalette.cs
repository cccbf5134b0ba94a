/*
 * A colour-picker panel: a header label docked above a wrap panel of shapes, each filled from a
 * theme brush key. The static helpers turn an index or key name into a brush key, and the
 * dictionary maps a key back to its index. Clicking a shape stores its index in SelectedBrushIndex
 * and calls the handler given to the constructor. Hovering grows an unselected shape, and leaving
 * shrinks it again. The one-argument constructor shows the 20-colour palette, and the two-argument
 * one swaps it for the 12 trend colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;


namespace Weldalio.Sdk.Controls
{
    public class IndexedPalette : UserControl
    {
        /// <summary>
        /// -1 means nothing is selected; the focus helpers ignore indexes outside the shape list,
        /// so passing -1 to them does nothing.
        /// </summary>
        private int index = -1;
        public int SelectedBrushIndex
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// Called on every click, with the sender and meaning of each call set in the click handler
        /// below.
        /// </summary>
        private RoutedEventHandler SelectedBrushIndexChaged;
        /// <summary>
        /// With no selection this returns "-1", because the default case hands unknown text back
        /// unchanged.
        /// </summary>
        public string SelectedBrushKey
        {
            get { return IndexToBrushKey(SelectedBrushIndex); }
        }

        /// <summary>
        /// Formats the number as text and reuses the string mapping, so 3 becomes "3", then
        /// BrushKeys.Orange8, and that key is looked up in the theme.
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
            return IndexToBrushKey(string.Format("{0}", index));
        }

        /// <summary>
        /// Accepts either the palette position as decimal text or the literal text naming the key
        /// (for example "BrushKeys.Green8"); both give the same constant. So "7" returns
        /// BrushKeys.Green8, while "21", "-1" or an actual key value come back unchanged.
        /// </summary>
        public static string IndexToBrushKey(string _index)
        {
            switch (_index)
            {
                case "BrushKeys.Red6":
                case "0": return BrushKeys.Red6;

                case "BrushKeys.Red8":
                case "1": return BrushKeys.Red8;

                case "BrushKeys.Orange6":
                case "2": return BrushKeys.Orange6;

                case "BrushKeys.Orange8":
                case "3": return BrushKeys.Orange8;

                case "BrushKeys.Yellow6":
                case "4": return BrushKeys.Yellow6;

                case "BrushKeys.Yellow8":
                case "5": return BrushKeys.Yellow8;

                case "BrushKeys.Green6":
                case "6": return BrushKeys.Green6;

                case "BrushKeys.Green8":
                case "7": return BrushKeys.Green8;

                case "BrushKeys.Cyan6":
                case "8": return BrushKeys.Cyan6;

                case "BrushKeys.Cyan8":
                case "9": return BrushKeys.Cyan8;

                case "BrushKeys.Blue6":
                case "10": return BrushKeys.Blue6;

                case "BrushKeys.Blue8":
                case "11": return BrushKeys.Blue8;

                case "BrushKeys.DarkBlue6":
                case "12": return BrushKeys.DarkBlue6;

                case "BrushKeys.DarkBlue8":
                case "13": return BrushKeys.DarkBlue8;

                case "BrushKeys.Gray7":
                case "14": return BrushKeys.Gray7;

                case "BrushKeys.Gray9":
                case "15": return BrushKeys.Gray9;

                case "BrushKeys.Purple6":
                case "16": return BrushKeys.Purple6;

                case "BrushKeys.Purple8":
                case "17": return BrushKeys.Purple8;

                case "BrushKeys.Pink6":
                case "18": return BrushKeys.Pink6;

                case "BrushKeys.Pink8":
                case "19": return BrushKeys.Pink8;
                default: return _index;
            }
        }

        private DockPanel MainDoc = new DockPanel();
        private WrapPanel wrap_panel = new WrapPanel();

        private List<Shape> EllipseList = new List<Shape>();
        public Label TargetLable { get; set; } = new Label();

        public ColorModuleShape ColorModule { get; set; }

        /// <summary>
        /// Stores the handler, builds a header label from the "IndexedPalette.Pallet" resource,
        /// docks the label and the wrap panel at the top, and fills the panel with the 20 palette
        /// colours.
        /// </summary>
        public IndexedPalette(RoutedEventHandler hander)
        {
            SelectedBrushIndexChaged = hander;

            Label l = new Label() { Padding = new Thickness(5, 3, 5, 3) };
            l.SetResourceReference(ContentControl.ContentProperty, "IndexedPalette.Pallet");

            l.SetBackgroundKey(BrushKeys.F3);
            l.SetForegroundKey(BrushKeys.C2);

            this.SetBackgroundKey(BrushKeys.F3);
            this.SetBorderBrushKey(BrushKeys.L3);

            MainDoc.AddChild(l, Dock.Top);
            MainDoc.AddChild(wrap_panel, Dock.Top);

            this.BorderThickness = new Thickness(1);

            InitColor<Ellipse>();
            Content = MainDoc;
        }

        /// <summary>
        /// The 12-colour trend palette (TrendBrushKeys); the key argument is not read. The handler's
        /// sender is the clicked shape, whose Fill is the chosen brush.
        /// </summary>
        public IndexedPalette(RoutedEventHandler hander, string key) : this(hander)
        {
            // The chained constructor has already built the 20 shapes; InitColor clears the panel
            // and the list first, so the 12 trend shapes replace them.
            InitColor<Ellipse>(true);
        }

        /// <summary>
        /// Each border is 30 wide with a margin of 2 on each side, taking 34 in all. A width of 136
        /// fits 4 per row (20 shapes in 5 rows), and 102 fits 3 per row (12 shapes in 4 rows).
        /// </summary>
        private void InitColor<T>(bool trend = false) where T : Shape, new()
        {
            wrap_panel.Children.Clear();
            EllipseList.Clear();
            int start_index = 0, count = trend ? 12 : 20;
            wrap_panel.Width = trend ? 102 : 136;
            for (int i = start_index; i < start_index + count; i++)
            {
                Border out_circle = new Border()
                {
                    ClipToBounds = true,
                    Width = 30,
                    Height = 30,
                    Margin = new Thickness(2),
                    BorderThickness = new Thickness(0),
                };

                // IndexToBrushKey(9) gives BrushKeys.Cyan8. The ring stays hidden at thickness 0
                // until MakeFocus sets it to 2.
                out_circle.SetBorderBrushKey(IndexToBrushKey(9));

                // Tag holds the loop index, which every event handler reads back to find this
                // shape's position in EllipseList.
                var color_circle = new T
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Height = 25,
                    Width = 25,
                    Tag = i,
                    StrokeThickness = 2
                };

                out_circle.Child = color_circle;

                color_circle.MouseDown += (sender, e) =>
                {
                    // The previous selection is reset first. In block mode, clicking the selected
                    // shape again clears the selection to -1 and calls the handler with a null
                    // sender. Any other click selects the shape and passes the clicked shape as
                    // sender in trend mode, or TargetLable otherwise.
                    int brush_index = (int)color_circle.Tag;
                    MakeUnFocus(SelectedBrushIndex);
                    if (SelectedBrushIndex == brush_index && (ColorModule == ColorModuleShape.ColorModuleBlockFunc))
                    {
                        SelectedBrushIndex = -1;
                        SelectedBrushIndexChaged?.Invoke(null, new RoutedEventArgs());
                    }
                    else
                    {
                        SelectedBrushIndex = brush_index;
                        SelectedBrushIndexChaged?.Invoke(trend ? sender : TargetLable, new RoutedEventArgs());
                    }
                };

                color_circle.MouseEnter += (sender, e) =>
                {
                    int brush_index = (int)color_circle.Tag;
                    // The selected shape keeps its size, so hovering over it changes nothing.
                    if (SelectedBrushIndex == brush_index) return;
                    MakeEnterFocus(brush_index);
                };

                color_circle.MouseLeave += (sender, e) =>
                {
                    color_circle.Margin = new Thickness(0);
                    int brush_index = (int)color_circle.Tag;
                    // Returning early leaves the selected shape's state as the click handler set
                    // it.
                    if (SelectedBrushIndex == brush_index) return;
                    MakeUnFocus(brush_index);
                };

                // In trend mode i runs 0 to 11, matching the 12 entries of TrendBrushKeys.
                // Resource references keep the fill in step with theme changes.
                color_circle.SetResourceReference(Shape.FillProperty, trend ? TrendBrushKeys[i] : IndexToBrushKey(i));
                // The stroke stays transparent, so the thickness of 2 set above shows no visible
                // outline.
                color_circle.SetResourceReference(Shape.StrokeProperty, BrushKeys.Transparent);
                wrap_panel.Children.Add(out_circle);
                EllipseList.Add(color_circle);
            }
        }

        /// <summary>
        /// Shows the ring by giving the shape's parent Border a thickness of 2. Indexes outside the
        /// list, such as -1, are ignored.
        /// </summary>
        public void MakeFocus(int index)
        {
            if (index >= 0 && index < EllipseList.Count)
                ((EllipseList[index].Parent as Border)).BorderThickness = new Thickness(2);
        }

        /// <summary>
        /// Grows the shape from 25 to 30 so it fills its 30x30 border. Out-of-range indexes are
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
        /// Undoes both MakeFocus and MakeEnterFocus by hiding the ring and restoring the 25x25
        /// size.
        /// </summary>
        public void MakeUnFocus(int index)
        {
            if (index >= 0 && index < EllipseList.Count)
            {
                ((EllipseList[index].Parent as Border)).BorderThickness = new Thickness(0);
                EllipseList[index].Width = 25;
                EllipseList[index].Height = 25;
            }
        }

        /// <summary>
        /// Reverses the numeric cases of IndexToBrushKey; for example, BrushKeys.Green8 gives 7,
        /// and IndexToBrushKey(7) gives BrushKeys.Green8 again.
        /// </summary>
        public static Dictionary<string, int> PaletteBrushkeyToIndex = new Dictionary<string, int>()
        {
            { BrushKeys.Red6, 0 },
            { BrushKeys.Red8, 1 },
            { BrushKeys.Orange6, 2 },
            { BrushKeys.Orange8, 3 },
            { BrushKeys.Yellow6, 4 },
            { BrushKeys.Yellow8, 5 },
            { BrushKeys.Green6, 6 },
            { BrushKeys.Green8, 7 },
            { BrushKeys.Cyan6, 8 },
            { BrushKeys.Cyan8, 9 },
            { BrushKeys.Blue6, 10 },
            { BrushKeys.Blue8, 11 },
            { BrushKeys.DarkBlue6, 12 },
            { BrushKeys.DarkBlue8, 13 },
            { BrushKeys.Gray7, 14 },
            { BrushKeys.Gray9, 15 },
            { BrushKeys.Purple6, 16 },
            { BrushKeys.Purple8, 17},
            { BrushKeys.Pink6, 18 },
            { BrushKeys.Pink8, 19 },
        };

        /// <summary>
        /// Has 12 entries, the count InitColor uses in trend mode, and each shape's index reads
        /// this array directly.
        /// </summary>
        public static readonly string[] TrendBrushKeys = new string[]
        {
            BrushKeys.Red7,
            BrushKeys.Orange7,
            BrushKeys.Gold7,
            BrushKeys.Yellow7,
            BrushKeys.Green7,
            BrushKeys.Cyan7,
            BrushKeys.Blue7,
            BrushKeys.DarkBlue7,
            BrushKeys.Purple7,
            BrushKeys.Pink7,
            BrushKeys.Gray8,
            BrushKeys.Gray10,
        };
    }
}
