/*
 * Hosts a trend chart widget and a candle chart widget in one bordered grid. A small combo box,
 * pinned to the grid's top-right corner, chooses which of the two is visible and whether it
 * follows the security itself or its related index. The constructor stacks both widgets and an
 * overlay canvas in the grid and fills the combo box through initCombox. It then wires the
 * selection handler and sets the default index, which runs that handler once. The security
 * property only stores a value, and the widgets receive it on the next selection change.
 */
using Weldalio.Sdk.ModuleModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
namespace Weldalio.Sdk
{
    public class DiyChartGroup : UserControl, ISecuritySettable, IGroupable
    {
        /// <summary>
        /// Chooses the combo items built by initCombox: normal gets four entries (stock and index,
        /// trend and candle), hotblock gets two block entries, and hotblockStock keeps only the two
        /// stock entries.
        /// </summary>
        public enum type
        {
            normal,
            hotblock,
            hotblockStock
        }
        /// <summary>
        /// 存放分时，k线图控件
        /// </summary>
        private Border grid_border = new Border () { BorderThickness = new Thickness ( 1 ) };
        private Border combox_border = new Border ();
        private Grid grid = new Grid ();
        /// <summary>
        /// 用于选择分时图，k线图的下拉框
        /// </summary>
        public WeldalioComboBox comboBox = new WeldalioComboBox ();
        private Canvas canvas = new Canvas ();
        private Security _security = null;
        public int layout_index = 0;
        bool is_first_load = true;
        public Widget canlde_widget = null;
        public Widget trend_widget = null;
        private type _type = type.normal;
        /// <summary>
        /// Defaults to WidgetGroups.Standalone through the backing field; the constructor switches
        /// it to WidgetGroups.InLayout.
        /// </summary>
        public WidgetGroup CastGroup
        {
            get { return _cast_group; }
            set
            {
                _cast_group = value;
            }
        }
        /// <summary>
        /// Only stores the value; the shown widget gets it when the combo selection next changes,
        /// and for hotblock or hotblockStock the index 0 and 1 branches never pass it on.
        /// </summary>
        public Security security
        {
            set { _security = value; }
            get { return _security; }
        }
        #region ISecuritySettable 成员
        protected WidgetGroup _cast_group = WidgetGroups.Standalone;
        #endregion
        public DiyChartGroup(Widget _trend_widget, Widget _canlde_widget, int defaultindex, int layoutIndex, type ty)
        {
            layout_index = layoutIndex;
            trend_widget = _trend_widget;
            canlde_widget = _canlde_widget;
            _type = ty;
            CastGroup = WidgetGroups.InLayout;
            grid_border.Child = grid;
            Content = grid_border;
            // Both widgets fill the same grid cell; the candle widget starts collapsed so the
            // trend chart shows first.
            grid.Children.Add(trend_widget);
            grid.Children.Add(canlde_widget);
            grid_border.SetBorderBrushKey("Brush.ContainerBorder");
            canlde_widget.Visibility = Visibility.Collapsed;
            combox_border.Child = comboBox;
            // The canvas is added after the widgets, so the combo box draws on top of the charts.
            grid.Children.Add(canvas);
            canvas.Children.Add(combox_border);
            initCombox();
            comboBox.VerticalContentAlignment = VerticalAlignment.Center;
            comboBox.VerticalAlignment = VerticalAlignment.Center;
            // Both widgets are used through as-casts, so each must implement
            // IRelativeSecurityType, ISecuritySettable and IChartGroupConfigurable, or a
            // NullReferenceException follows. Indices 0 and 1 set the default related type and 2
            // and 3 the related index type. Even indices show the trend widget and odd ones the
            // candle widget, and only the shown widget gets the stored security.
            comboBox.SelectionChanged += (sender, e) =>
             {
                 if (comboBox.SelectedIndex == 0)
                 {
                     trend_widget.Visibility = Visibility.Visible;
                     canlde_widget.Visibility = Visibility.Collapsed;
                     (trend_widget as IRelativeSecurityType).releted_type = security_releted_type.default_type;
                     (canlde_widget as IRelativeSecurityType).releted_type = security_releted_type.default_type;
                     if(ty!= type.hotblock && ty!=type.hotblockStock) (trend_widget as ISecuritySettable).security = _security;
                 }
                     
                 else if (comboBox.SelectedIndex == 1)
                 {
                     trend_widget.Visibility = Visibility.Collapsed;
                     canlde_widget.Visibility = Visibility.Visible;
                     (trend_widget as IRelativeSecurityType).releted_type = security_releted_type.default_type;
                     (canlde_widget as IRelativeSecurityType).releted_type = security_releted_type.default_type;
                     if (ty != type.hotblock && ty != type.hotblockStock) (canlde_widget as ISecuritySettable).security = _security;
                 }
                     
                 else if (comboBox.SelectedIndex == 2)
                 {
                     trend_widget.Visibility = Visibility.Visible;
                     canlde_widget.Visibility = Visibility.Collapsed;
                     (trend_widget as IRelativeSecurityType).releted_type = security_releted_type.releted_index;
                     (canlde_widget as IRelativeSecurityType).releted_type = security_releted_type.releted_index;
                     (trend_widget as ISecuritySettable).security = _security;
                 }
                     
                 else if (comboBox.SelectedIndex == 3)
                 {
                     trend_widget.Visibility = Visibility.Collapsed;
                     canlde_widget.Visibility = Visibility.Visible;
                     (trend_widget as IRelativeSecurityType).releted_type = security_releted_type.releted_index;
                     (canlde_widget as IRelativeSecurityType).releted_type = security_releted_type.releted_index;
                     (canlde_widget as ISecuritySettable).security = _security;
                 }
                     
                 (trend_widget as IChartGroupConfigurable).menu_is_show_cross_line = false;
                 (canlde_widget as IChartGroupConfigurable).menu_is_show_cross_line = false;
             };
            // Set after initCombox and the handler are in place, so this first selection runs the
            // handler; at that point no security has been assigned yet.
            comboBox.SelectedIndex = defaultindex;
            // The combo box width is only known after layout, so the first Loaded places its
            // border at the top-right: with an ActualWidth of 400 and a combo width of 80, the
            // left edge goes to 320.
            Loaded += (sender, e) =>
            {
                if (is_first_load)
                {
                    is_first_load = false;
                    Canvas.SetTop(combox_border, 0);
                    Canvas.SetLeft(combox_border, ActualWidth - comboBox.ActualWidth);
                }
            };
            // Keeps the combo box right-aligned when the control is resized; the top stays at the
            // 0 set on first load.
            canvas.SizeChanged += (sender, e) =>
            {
                Canvas.SetLeft(combox_border, ActualWidth - comboBox.ActualWidth);
            };
        }
        private void initCombox()
        {
            ComboBoxItem item = new ComboBoxItem () { Content = "个股分时" };
            ComboBoxItem item2 = new ComboBoxItem () { Content = "个股日K" };
            ComboBoxItem item3 = new ComboBoxItem () { Content = "指数分时" };
            ComboBoxItem item4 = new ComboBoxItem () { Content = "指数日K" };
            item.set_ui_text("Common.Adividend");
            item2.set_ui_text("Common.StockCandle");
            item3.set_ui_text("Common.IndexTrend");
            item4.set_ui_text("Common.IndexCandle");
            // For hotblock the first two entries are replaced by block trend and block candle
            // items; hotblockStock keeps the stock entries.
            if(_type == type.hotblock)
            {
                item = new ComboBoxItem() { Content = "板块分时" };
                item2 = new ComboBoxItem() { Content = "板块日K" };
                item.set_ui_text("Common.BlockTrend");
                item2.set_ui_text("Common.BlockCandle");
            }
            comboBox.Items.Add(item);
            comboBox.Items.Add(item2);
            // The index entries are added only for normal, so only there can the user pick the
            // handler's index 2 and 3 branches.
            if(_type == type.normal)
            {
                comboBox.Items.Add(item3);
                comboBox.Items.Add(item4);
            }
            comboBox.SetFontSizeKey("FontSize.Smallest");
            combox_border.SetBackgroundKey("Brush.ChartTitleBackground");
            comboBox.Height = 20;
        }
    }
}
