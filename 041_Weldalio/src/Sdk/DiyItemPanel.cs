/*
 * Shows one related quotation definition as a row: the field's display name on the left, and on
 * the right either a value text block or a minus icon whose left-button press goes to a handler
 * the caller supplies. The first constructor builds this interactive row and gives it the next row
 * of a parent grid. The second constructor builds a display-only copy, which DragControl returns
 * as the drag visual. Edit_Mode switches between the icon and the value text, and it also sets
 * whether the row can be dragged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using System.Windows.Threading;
using Weldalio.Sdk.Controls;
using System.Windows.Input;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 自定义页面定义选择条目面板类
    /// </summary>
   public class DiyItemPanel :UserControl,IDragMoveAble
    {
        /// <summary>
        /// Its related_obj is read as an IwencaiField to get the display name and the trace-source
        /// flag.
        /// </summary>
        public Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition definition;
        /// <summary>
        /// Right-aligned value text. The page module writes formatted values into it and anchors
        /// its source popup on it.
        /// </summary>
        public ShowTipTextBlock datablock = new ShowTipTextBlock() { Width = 100, TextAlignment = TextAlignment.Right };
        public Grid ItemParent;
        /// <summary>
        /// Called with this panel as the sender when the icon is pressed.
        /// </summary>
        RoutedEventHandler RemoveHandler;
        WeldalioIcon delimage = new WeldalioIcon("DrawingGroup.WhiteCircleMinus");
        WeldalioIcon addimage = new WeldalioIcon("DrawingGroup.BlueCircleAdd","Brush.ImageBlue", "WeldalioIcon.MouseOver.Fill");
        private Security _security = Security.bad_value;
        public Label ImgLab;
        /// <summary>
        /// handler decides the layout: with a handler, the row shows the removal icon and a hand
        /// cursor; without one, it shows the value text.
        /// </summary>
        public DiyItemPanel(Grid grid, RelatedQuotationDefinition item, RoutedEventHandler handler = null)
        {
            this.VerticalAlignment = VerticalAlignment.Center;
            DockPanel dock = new DockPanel() { LastChildFill = false,HorizontalAlignment=HorizontalAlignment.Stretch };
            datablock.SetForegroundKey("Brush.Macro");
            delimage.Width = 14;
            addimage.Width = 14;
            definition = item;
            ItemParent = grid;
            RemoveHandler = handler;
            ImgLab = new Label()
            {
                Content = delimage,
                Margin = new Thickness(0,0,0,0),
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(0),
            };
            this.Margin = new Thickness(0, 0, 4, 0);
            ImgLab.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DoHandler);
            // item.related_obj must be an IwencaiField here, because the lines below read its
            // members directly.
            IwencaiField obj = item.related_obj as IwencaiField;
            // Fields flagged for trace source get an underlined value.
            if (obj.tracesource_flag)
            {
                datablock.TextDecorations = TextDecorations.Underline;
            }
            var namelbl = new ShowTipTextBlock()
            {
                Text = obj.DisplayName,
                Margin = new Thickness(5, 0, 0, 0),
                Width = 110,
            };
            // DockPanel docks children in the order they are added, so the right-docked element
            // added first takes the right edge. With LastChildFill off, the name keeps its fixed
            // width.
            DockPanel.SetDock(ImgLab, Dock.Right);
            DockPanel.SetDock(namelbl, Dock.Left);
            DockPanel.SetDock(datablock, Dock.Right);
            // The cursor from before the hand is applied. It is shown while the pointer is over
            // the icon and restored when edit mode is switched off.
            OldCursor = this.Cursor;
            if (handler != null)
            {
                dock.Children.Add(ImgLab);
                this.Cursor = WeldalioCours.Hand;
            }
            else
            {
                dock.Children.Add(datablock);
            }
            Grid.SetColumn(namelbl, 0);
            dock.Children.Add(namelbl);
            ImgLab.MouseEnter += delegate (object sender,MouseEventArgs e){
                this.Cursor = OldCursor;
            };
            ImgLab.MouseLeave += delegate (object sender, MouseEventArgs e)
            {
                this.Cursor = WeldalioCours.Hand;
            };
            this.Background = Brushes.Transparent;
            this.Content = dock;
            // Children.Count is read before the caller adds this panel, so it equals the panel's
            // zero-based row: the first panel in an empty grid gets row 0, and the third gets row
            // 2.
            int lastrowcount = ItemParent.Children.Count;
            Grid.SetRow(this, lastrowcount);
        }

        /// <summary>
        /// 单纯用于显示不加事件
        /// </summary>
        public DiyItemPanel(Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition item)
        {
               // Builds only the name and a 12-pixel icon, with no handlers, no value text and no
               // grid row.
               DockPanel dock = new DockPanel() { LastChildFill = false, Background= Brushes.Transparent };
            delimage.Width = 12;
            delimage.Height = 12;
            Label ImgLab = new Label()
            {
                Content = delimage,
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(0),
            };
            IwencaiField obj = item.related_obj as IwencaiField;

            var namelbl = new TextBlock() { Text = obj.DisplayName, Margin = new Thickness(5, 0, 0, 0), Width = 90 };
            DockPanel.SetDock(ImgLab, Dock.Right);
            DockPanel.SetDock(namelbl, Dock.Left);
            dock.Children.Add(ImgLab);
            dock.Children.Add(namelbl);
            this.Content = dock;
        }

        /// <summary>
        /// Forwards the icon press to the handler given to the first constructor, passing this
        /// panel as the sender.
        /// </summary>
        private void DoHandler(object sende, MouseEventArgs e)
        {
           RemoveHandler(this, e);
        }

        /// <summary>
        /// Each read builds a new display-only copy of this row, inset by 8 pixels and wrapped in a
        /// Border.
        /// </summary>
        public FrameworkElement DragControl
        {
            get
            {
                return new Border { Child = new DiyItemPanel(definition) { Margin = new Thickness(8, 0, 0, 0) } };
            }
        }

        private bool _dragable = true;

        /// <summary>
        /// Edit_Mode overwrites this, so a later Edit_Mode change replaces any value set here.
        /// </summary>
        public bool dragable
        {
            get
            {
                return _dragable;
            }
            set
            {
                _dragable = value;
            }
        }

        bool edit_mode = true;
        Cursor OldCursor;

        /// <summary>
        /// Setting it also sets dragable to the same value. True shows the icon, hides the value
        /// text and uses the hand cursor; false does the reverse and restores the saved cursor.
        /// Hidden, unlike Collapsed, keeps the hidden element's space in the row.
        /// </summary>
        public bool Edit_Mode
        {
            get
            {
                return edit_mode;
            }
            set
            {
                this.edit_mode = value;
                this._dragable = value;
                if (value)
                {
                    ImgLab.Visibility = Visibility.Visible;
                    datablock.Visibility = Visibility.Hidden;
                    this.Cursor = WeldalioCours.Hand;
                }
                else
                {
                    ImgLab.Visibility = Visibility.Hidden;
                    datablock.Visibility = Visibility.Visible;
                    this.Cursor = OldCursor;
                }
            }
        }

        bool _IsAddImg = false;
    }
}
