/*
 * Stacks a header block holding a period combo box above two chart-group widgets made by
 * ModuleHost: a trend chart and a candle chart. Choosing the trend item shows the trend chart and
 * hides the candle one. Choosing any other item does the reverse and passes that item's Period to
 * the candle chart. The combo's selected index is read from personal_center when the widget is
 * built and written back on each later change. The data-feed overrides do nothing here.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets {
  public class LightChartGroupWidget : Widget, ISecuritySettable {
    public LightChartGroupWidget(ViewableModule parent_module) : base(parent_module) {
      var panel = new StackPanel() { Orientation = Orientation.Vertical };

      // The combo box is wrapped in a label, and that label is handed to the ModuleBlock.
      Label tag_char_type = new Label {
        Content = candle_combo,
      };

      ModuleBlock candle_move = new ModuleBlock("走势图", new Label[] { tag_char_type });
      candle_move.Set_Ui_Text("GlobalIndex.RunChart");
      tag_char_type.Padding = new Thickness(4, 1, 0, 1);
      tag_char_type.Margin = new Thickness(0, 0, 4, 0);

      // The charts must exist before init_Combox, because setting SelectedIndex there raises the
      // chosen item's Selected handler, which touches widget1 and widget2.
      widget1 = create_trend_widget();
      widget2 = create_candle_widget();
      init_Combox();
      panel.Children.Add(candle_move);
      panel.Children.Add(widget1);
      panel.Children.Add(widget2);
      Child = panel;
    }
    private Widget create_trend_widget() {
      // The created widget is cast through as to each interface; the setters below assume it
      // implements them all.
      var moudle = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);

      moudle.Height = 250;
      (moudle as IChartFamilySettable).family = chart_family.trend;
      (moudle as IChartGroupConfigurable).chart_style_type = ChartGroupType.None;
      (moudle as i_indictorKeys_settable).indicatorKeys = new System.Collections.Generic.HashSet<string>() { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
      (moudle as IChartGroupConfigurable).set_grid_or_axes_cout = 4;
      (moudle as IChartGroupConfigurable).show_tag = false;
      (moudle as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
      (moudle as IChartGroupConfigurable).is_have_cross_line = true;
      moudle.CastGroup = WidgetGroups.InLayout;
      return moudle;
    }
    private Widget create_candle_widget() {
      var moudle = ModuleHost.CreateWidget(WidgetKeys.ChartGroup);

      // Unlike the trend chart, the candle chart gets no grid/axes count and hides the deputy bar.
      moudle.Height = 250;
      (moudle as IChartFamilySettable).family = chart_family.candle;
      (moudle as IChartGroupConfigurable).chart_style_type = ChartGroupType.None;
      (moudle as i_indictorKeys_settable).indicatorKeys = new System.Collections.Generic.HashSet<string>() { indictorskeys.CandlePack, indictorskeys.candle_volume_pack, indictorskeys.CandleMaPack };
      (moudle as IChartGroupConfigurable).show_tag = false;
      (moudle as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
      (moudle as IChartGroupConfigurable).is_have_cross_line = true;
      (moudle as IChartGroupConfigurable).is_show_deputy_bar = false;
      moudle.CastGroup = WidgetGroups.InLayout;
      return moudle;
    }

    private void init_Combox() {
      candle_combo.SetBackgroundKey(BrushKeys.Transparent);
      candle_combo.SetBorderBrushKey(BrushKeys.L2);
      candle_combo.SetFontSizeKey(FontKeys.Smaller);

      // The list order fixes the combo indices: 0 is trend, 1 is day, and so on up to 11 for the
      // last custom period. The saved index refers to this order.
      foreach (var item in new System.Collections.Generic.List<Period>() { Periods.trend, Periods.day, Periods.week, Periods.month, Periods.season, Periods.year,
                                                                            Periods.one_min,   Periods.five_min,  Periods.fifteen_min, Periods.thirty_min,  Periods.sixty_min, new Period(12408, "120分") }) {
        if (item == Periods.trend) {
          // The trend item gets fixed text and its own handler; every other item shows
          // Period.ToString and shares change_period.
          var c = new ComboBoxItem() { Tag = item, Content = "分时", Focusable = false, IsTabStop = false };
          c.Selected += change_to_trend;
          candle_combo.Items.Add(c);
        } else {
          var c = new ComboBoxItem() { Tag = item, Content = item.ToString(), Focusable = false, IsTabStop = false };
          c.Selected += change_period;
          candle_combo.Items.Add(c);
        }
      }

      string value_str = personal_center.instance.GetLayoutValue(QuotationLayoutKeys.global, "light_chart_group_global");
      // A blank value or the "bad_value" marker falls back to index 1, the day period. Otherwise
      // the saved text is parsed with Convert.ToInt32.
      if (string.IsNullOrEmpty(value_str) || string.IsNullOrWhiteSpace(value_str) || value_str.Equals("bad_value")) {
        candle_combo.SelectedIndex = 1;
      } else {
        candle_combo.SelectedIndex = System.Convert.ToInt32(value_str);
      }

      // Subscribed only after the initial selection, so restoring the saved index does not write
      // it straight back.
      candle_combo.SelectionChanged += Candle_combo_SelectionChanged;
    }
    private void Candle_combo_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      // Saves the index as text under the right_layout section.
      personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + QuotationLayoutKeys.global + "/light_chart_group_global",
                                     (sender as ComboBox).SelectedIndex.ToString(),
                                     "right_layout");
    }

    /// <summary>
    /// Shows the candle chart and hands it the Period stored in the selected item's Tag.
    /// </summary>
    private void change_period(object sender, RoutedEventArgs e) {
      widget1.Visibility = Visibility.Collapsed;
      widget2.Visibility = Visibility.Visible;
      (widget2 as IPeriodSettable).module_period = (sender as ComboBoxItem).Tag as Period;
    }

    /// <summary>
    /// Only swaps visibility; the candle chart keeps its last period.
    /// </summary>
    private void change_to_trend(object sender, RoutedEventArgs e) {
      widget1.Visibility = Visibility.Visible;
      widget2.Visibility = Visibility.Collapsed;
    }

    private readonly TransparentCombobox candle_combo = new TransparentCombobox();
    private readonly Widget widget1;
    private readonly Widget widget2;
    public override bool isLogicSealMember {
      get;
      set;
    }
    public Security Security {
      get;
      set;
    }

    /// <summary>
    /// No feed is run from here.
    /// </summary>
    public override void MarketChanged(string market) {}

    public override void StartDataFeed() {}

    public override void StopDataFeed() {}
  }
}
