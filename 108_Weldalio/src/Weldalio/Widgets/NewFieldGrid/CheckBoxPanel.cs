/*
 * Lays out field tiles (FieldBorder) in a WrapPanel, sized to ColumnCount equal columns from the
 * measured width, inside a grid that is inside a scroll viewer. Tiles are rebuilt from fields when
 * the measure constraint changes, or when fields is replaced after the first measure. Tiles can be
 * reordered by dragging through DragFieldWrapPanelBehavior. When HasChecked is true, a dotted line
 * is drawn InsertRowIndex rows down the grid. Tile icon clicks are relayed through
 * OnFieldBorderClick, and GetActualFields reads the tiles back in their on-screen order.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;
using System;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Widgets.NewFieldGrid {
        public class CheckBoxPanel : UserControl, IHasCheckedSettable, IFieldsSettable, IFiledBoardPosionChanged, ISecuritySettable {

        #region private memeber

        /// <summary>
        /// Fallback tile height, used for the wrap's minimum height and for the dotted line offset
        /// when no tile has been measured yet.
        /// </summary>
        const double FieldBorderHeight = 25;

        ScrollViewerNonSpace scroll_viewer;
        WrapPanel wrap;
        /// <summary>
        /// Width of one column, set in MeasureOverride. It stays zero until the first measure, and
        /// the fields setter uses that zero to put off building tiles.
        /// </summary>
        private double avg_wid;
        private Rectangle rectangleTop;        

        #endregion

        public bool HasChecked { get; set; }
        public int ColumnCount = 2;
        /// <summary>
        /// Rows of tiles above the dotted line; it also sets the wrap's minimum height, for example
        /// 3 * 25 = 75.
        /// </summary>
        public int InsertRowIndex = 3;

        ICollection<Weldalio.Core.Field> _fields = new List<Core.Field> ();
        public ICollection<Weldalio.Core.Field> fields {
            set {
                // This compares references only, so assigning the same collection again after
                // editing it does not rebuild the tiles.
                if (_fields != value) {
                    _fields = value;
                    if (avg_wid != 0)
                        AddChildren (_fields);
                }
            }
            get {
                return _fields;
            }
        }

        /// <summary>
        /// The setter ignores its value. The getter reports the drag behavior's flag, which that
        /// class sets once a tile has been moved by dragging.
        /// </summary>
        public bool ischanged {
            set {
            }
            get {
                return dragHandler.isChanged;
            }
        }

        DragFieldWrapPanelBehavior dragHandler = new DragFieldWrapPanelBehavior ();

        public Security Security { get; set; }

        public CheckBoxPanel () {
            scroll_viewer = new ScrollViewerNonSpace ();

            // A single star row is shared by the wrap and the dotted line, so the line overlays
            // the top of the same cell.
            grid.RowDefinitions.Add (new RowDefinition () { Height = new GridLength (1, GridUnitType.Star) });
            wrap = new WrapPanel () { MinHeight = InsertRowIndex * FieldBorderHeight };
            // Hooks the drag handlers onto the wrap's mouse events. dragHandler already exists
            // here because field initializers run before the constructor body.
            dragHandler.Attach (wrap);
            scroll_viewer.Content = grid;
            grid.Children.Add (wrap);
            Grid.SetRow (wrap, 0);
            // The wrap sits at z-index 1 and the dotted line at 999, so the line is drawn over the
            // tiles.
            Panel.SetZIndex (wrap, 1);
            this.Content = scroll_viewer;

            wrap.Loaded += Wrap_Loaded;

            rectangleTop = CreateRectangle ();
        }
        /// <summary>
        /// Declared after the constructor but still created before the constructor body runs, like
        /// every field initializer.
        /// </summary>
        Grid grid = new Grid ();

        /// <summary>
        /// 计算 分割线的高度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Wrap_Loaded (object sender, RoutedEventArgs e) {
            // Places the dotted line at InsertRowIndex rows, each the first tile's actual height
            // plus 4 for the tile's top and bottom margins of 2. For example, with no tile the
            // height is 25, giving 3 * 25 + 3 * 4 = 87.
            var wrapH = FieldBorderHeight;
            if (wrap.Children.Count > 0) {
                if (wrap.Children[ 0 ] is FieldBorder rect)
                    wrapH = rect.ActualHeight;
            }
            rectangleTop.Margin = new Thickness (0, InsertRowIndex * wrapH + InsertRowIndex * 4, 0, 0);
        }

        Point DownPoint = new Point (0, 0);

        Size Pre_Size = new Size (0, 0);
        /// <summary>
        /// Tiles are rebuilt only when the constraint differs from the last one, and a height
        /// change alone also triggers a rebuild. The width is truncated to int and then divided as
        /// integers, for example 401.7 → 401 / 2 = 200.
        /// </summary>
        protected override Size MeasureOverride (Size constraint) {
            if (Pre_Size != constraint) {
                Pre_Size = constraint;
                avg_wid = (int)constraint.Width / ColumnCount;
                AddChildren (fields);
            }
            return base.MeasureOverride (constraint);
        }

        public event OnFieldBorderClickHandle OnFieldBorderClick;

        /// <summary>
        /// Clears and recreates every tile from the given fields. Each tile is the column width
        /// minus 8, which leaves room for its left and right margins of 4, so two columns of 192 +
        /// 8 fit in 401. The dotted line is added, and its width set to two column widths plus 4,
        /// only on a build that finds it missing from the grid.
        /// </summary>
        void AddChildren (ICollection<Weldalio.Core.Field> fieldsColl) {
            wrap.Children.Clear ();
            foreach (var item in fieldsColl) {
                var fieldborder = new FieldBorder () {
                    field = item,
                    HasChecked = HasChecked,
                    Width = avg_wid - 8,
                    Margin = new Thickness (4, 2, 4, 2),
                };

                fieldborder.OnFieldBorderClic += new OnFieldBorderClickHandle (Fieldborder_OnFieldBorderClic);
                wrap.Children.Add (fieldborder);
            }

            if (HasChecked && !grid.Children.Contains (rectangleTop)) {
                rectangleTop.Width = avg_wid * 2 + 4;
                grid.Children.Add (rectangleTop);
                Grid.SetRow (rectangleTop, 0);
                Panel.SetZIndex (rectangleTop, 999);
            }
        }

        /// <summary>
        /// Relays a tile's add or delete click to this panel's subscribers; nothing happens when
        /// there are none.
        /// </summary>
        void Fieldborder_OnFieldBorderClic (Core.Field field, ActionType actionType) {
            OnFieldBorderClick?.Invoke (field, actionType);
        }

        /// <summary>
        /// Builds a one-pixel dotted line (1 on, 4 off), aligned to the top so its top margin sets
        /// its position. The stroke is bound by resource reference, so it follows later changes to
        /// that brush resource.
        /// </summary>
        Rectangle CreateRectangle () {
            var rectangle = new Rectangle {
                IsEnabled = true,
                Height = 1,
                StrokeDashArray = new DoubleCollection () { 1, 4 },
                VerticalAlignment = VerticalAlignment.Top,
            };
            rectangle.SetResourceReference (Rectangle.StrokeProperty, BrushKeys.Gray9);
            return rectangle;
        }




        /// <summary>
        /// Appends one tile, 21 high, at the end of the wrap without a rebuild. A later rebuild in
        /// MeasureOverride recreates the tiles only from fields, so a tile added here stays only if
        /// fields also holds its field.
        /// </summary>
        public void AddFiledBorder (Core.Field fieldB) {
            var fieldborder = new FieldBorder () {
                field = fieldB,
                HasChecked = HasChecked,
                Height = 21,
                Width = avg_wid - 8,
                Margin = new Thickness (4, 2, 4, 2),
            };
            fieldborder.dragable = HasChecked;
            fieldborder.OnFieldBorderClic += new OnFieldBorderClickHandle (Fieldborder_OnFieldBorderClic);

            wrap.Children.Add (fieldborder);
        }

        /// <summary>
        /// With HasChecked, nothing is removed while 6 or fewer tiles remain, and false is
        /// returned. Otherwise the last matching tile is removed (with HasChecked) or the first
        /// (without), and null is returned whether or not a match was found.
        /// </summary>
        public bool? DeleteFiledBorder (Core.Field fieldB) {
            if (HasChecked) {
                if (wrap.Children.Count <= 6)
                    return false;
                for (var i = wrap.Children.Count - 1; i >= 0; i--) {
                    if ((wrap.Children[ i ] as IFieldSettable)?.field == fieldB) {
                        wrap.Children.Remove (wrap.Children[ i ]);
                        break;
                    }
                }
            } else {
                for (var i = 0; i < wrap.Children.Count; i++) {
                    if ((wrap.Children[ i ] as IFieldSettable).field == fieldB) {
                        wrap.Children.Remove (wrap.Children[ i ]);
                        break;
                    }
                }
            }
            return null;
        }


        #region 获取实际坐标Fields

        /// <summary>
        /// Walks the wrap's children in their current order, so the result reflects drags,
        /// AddFiledBorder and DeleteFiledBorder, not necessarily fields.
        /// </summary>
        public ICollection<Core.Field> GetActualFields () {

            var resut = new List<Core.Field> ();

            foreach (var item in this.wrap.Children) {
                resut.Add ((item as IFieldSettable).field);
            }

            return resut;

        }

        #endregion



    }
}
