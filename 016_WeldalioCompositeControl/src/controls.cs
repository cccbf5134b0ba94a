/*
 * Supplies small WPF building blocks: label factories, a grid-definition reset used by the message
 * box layouts, and MiniChartLabel, which hosts a mini trend widget created by the module host.
 * MiniChartLabel passes the security from CellData set through its dependency property on to the
 * widget, filtering which updates get through, and keeps its inner grid matched to its own size.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Interface;
using System.Windows.Markup;

namespace Weldalio.Sdk.Controls
{
    public class controls_helper
    {
        /// <summary>
        /// Height is set only when positive; zero or a negative value leaves WPF's automatic
        /// height. The Thickness becomes the label's padding, not its margin.
        /// </summary>
        public static Label CreateQuickLabel(object content, double height,
            Thickness th,
            HorizontalAlignment hor_type,
            VerticalAlignment ver_type = VerticalAlignment.Center
            )
        {
            Label label = new Label();
            if (height > 0)
                label.Height = height;
            label.Padding = th;
            label.HorizontalContentAlignment = hor_type;
            label.VerticalContentAlignment = ver_type;
            label.Content = content;
            return label;
        }
        /// <summary>
        /// Same as CreateQuickLabel, except the content comes from a resource key through
        /// SetContentKey rather than from a direct object.
        /// </summary>
        public static Label CreateResourceLabel(string resource_key, double height,
            Thickness th,
            HorizontalAlignment hor_type,
            VerticalAlignment ver_type = VerticalAlignment.Center
            )
        {
           Label label = new Label();
            if (height > 0)
                label.Height = height;
            label.Padding = th;
            label.HorizontalContentAlignment = hor_type;
            label.VerticalContentAlignment = ver_type;
            label.SetContentKey(resource_key);
            return label;
        }

        /// <summary>
        /// Clears both collections and adds default star-sized definitions, so callers change sizes
        /// by index afterwards and each index must stay below the given count. For example, (grid,
        /// 1, 4) leaves rows 0 to 3 and a single column.
        /// </summary>
        public static void set_grid_column_row(Grid grid, int column_count, int row_count)
        {
            grid.RowDefinitions.Clear();
            for (int i = 0; i < row_count; i++)
            {
                RowDefinition rt = new RowDefinition();
                grid.RowDefinitions.Add(rt);
            }
            grid.ColumnDefinitions.Clear();
            for (int i = 0; i < column_count; i++)
            {
                ColumnDefinition column = new ColumnDefinition();
                grid.ColumnDefinitions.Add(column);
            }
        }
    }
}

namespace Weldalio.CompositeControl
{
    [ContentProperty("VisualTree")]
    public class MiniChartLabel : UserControl
    {
        /// <summary>
        /// The change callback forwards the new value's security to the hosted widget; the default
        /// CellData has an empty value.
        /// </summary>
        public static DependencyProperty CellDataTextProperty =
        DependencyProperty.Register("CellDataText", typeof(CellData), typeof(MiniChartLabel),
        new FrameworkPropertyMetadata(
            new CellData("", BrushKeys.DataRise),
            
            FrameworkPropertyMetadataOptions.None, OnCellDataTextPropertyChanged));

        public CellData CellDataText
        {
            get
            {
                return (CellData)GetValue(CellDataTextProperty);
            }
            set
            {
                SetValue(CellDataTextProperty, value);
            }
        }
        public Grid MainGrid = new Grid()
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Visibility = Visibility.Visible,

        };
        Widget control;
        /// <summary>
        /// Assigning this field directly skips the widget, while the security property updates both
        /// the field and the widget.
        /// </summary>
        public Security _security = Core.Security.BadSecurity;
        public MiniChartLabel()
        {
            // Copies each new size of the control onto the centered MainGrid, so the widget area
            // follows the control's size.
            this.SizeChanged += (sender, e) =>
            {
                MainGrid.Width = e.NewSize.Width;
                MainGrid.Height = e.NewSize.Height;

            };
            // 增加MINI行情显示
            control = ModuleHost.CreateWidget(WidgetKeys.FuturesMiniTrend) as Widget;
            // Created once per instance; the widget sits in MainGrid, which becomes this control's
            // content.
            control.SetBackgroundKey(BrushKeys.Transparent);
            MainGrid.Children.Add(control);
            this.Content = MainGrid;
        }
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // The field is stored first and then pushed to the widget through
                // ISecuritySettable, so reads of security return the same object the widget
                // received.
                _security = value;
                (control as ISecuritySettable).Security = _security;
            }
        }
        private static void OnCellDataTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Any exception raised inside is swallowed and never reaches the property system.
            try
            {
                CellData data = e.NewValue as CellData;
                if (data != null && data != null)
                {
                    MiniChartLabel mlb = obj as MiniChartLabel;
                    // Passes on a security that IsNullOrBad accepts; one it flags passes only when
                    // data.value is empty. For example, a flagged security with value "1.2" is
                    // ignored, and the widget keeps its previous security.
                    if(!data.security.IsNullOrBad() || (data.security.IsNullOrBad() && string.IsNullOrEmpty(data.value)))
                        mlb.security = data.security;
                }
                    
            }
            catch
            {
            }
        }
    }
}
