/*
 * Builds a bordered two-column picker for chart indicators: radio buttons in the left column and
 * check boxes in the right, split by a 1-pixel divider. Each column is a DockPanel whose first
 * child is a caption that is never removed. Assigning MainChartRadios or MelvinexChartChecks
 * rebuilds that column from the given keys, with labels and initial check state taken from
 * CompareManager for the current period. Each button's clicks and unchecks call CompareManager to
 * add or remove the chart. The two set-up-indicator setters only re-sync the check state of
 * buttons already built. SetLeftVisibility hides or restores the left column.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets {

  public class IndexBoxControl : Border {
    public IndexBoxControl() {
      // Outer frame: a 4-unit margin around a 1-pixel outline drawn with the L2 brush key.
      var bordercontainer = new Border() { Margin = new Thickness(4), BorderThickness = new Thickness(1) };
      bordercontainer.SetBorderBrushKey(BrushKeys.L2);

      grid = new Grid();
      LeftPanel = new DockPanel() { Margin = new Thickness(4) };
      RightPanel = new DockPanel() { Margin = new Thickness(4) };
      // The left caption is added first, so it is child 0 of LeftPanel and survives every
      // CleaPanelChildren call.
      TextBlock textloc_st_my_selective_module = new TextBlock();
      textloc_st_my_selective_module.set_ui_text(maindesc);

      // Kept in a field because SetLeftVisibility swaps its text later.
      text_melvinex = new TextBlock();
      text_melvinex.set_ui_text(futudesc);

      LeftPanel.AddChild(textloc_st_my_selective_module, Dock.Top);

      RightPanel.AddChild(text_melvinex, Dock.Top);

      var border = new Border() { BorderThickness = new Thickness(0, 0, 1, 0) };
      border.Margin = new Thickness(0, 4, 0, 4);
      border.SetBorderBrushKey(BrushKeys.L2);

      grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
      // The 382* and 618* columns share the width left after the 1-pixel divider, so with 1001
      // pixels available they get 382 and 618.
      grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(382, GridUnitType.Star) });
      grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Pixel) });
      grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(618, GridUnitType.Star) });
      grid.Children.Add(LeftPanel);
      grid.Children.Add(border);
      grid.Children.Add(RightPanel);
      Grid.SetColumn(LeftPanel, 0);
      Grid.SetColumn(border, 1);
      Grid.SetColumn(RightPanel, 2);
      bordercontainer.Child = grid;
      Child = bordercontainer;
    }

    /// <summary>
    /// Removes every child from index 1 on, keeping the caption; with only the caption present it
    /// removes nothing, since the count is 1 - 1 = 0.
    /// </summary>
    private void CleaPanelChildren(Panel panel) {
      panel.Children.RemoveRange(1, panel.Children.Count - 1);
    }

    private HashSet<string> _MainChartRadios = new HashSet<string>();
    public HashSet<string> MainChartRadios {
      get {
        return _MainChartRadios;
      }
      // Stores the given set itself and rebuilds the left column; any buttons from an earlier
      // assignment are dropped first.
      set {
        _MainChartRadios = value;
        CleaPanelChildren(LeftPanel);
        foreach (var item in _MainChartRadios) {
          // Keys in the IndicatorCompareRadio set get no button, but they stay in the stored set.
          if (Helpers.GetSpecialConfigSet(Functions.IndicatorCompareRadio).Contains(item)) {
            continue;
          }

          // The Tag holds the indicator key so the Unchecked handler can read it back from the
          // sender.
          var rbtn = new RadioButton() { Margin = new Thickness(2), Content = CompareManager.Instance.IndicatorKeyNamePair[item], Tag = item };
          // The initial state comes from the trend set when the current period is trend, and from
          // the candle set otherwise.
          if (CompareManager.Instance.CurPeriod.Equals(Periods.trend)) {
            if (CompareManager.Instance.TrendHasSetUpIndicator.Contains(item)) {
              rbtn.IsChecked = true;
            } else {
              rbtn.IsChecked = false;
            }
          } else {
            if (CompareManager.Instance.CandleHasSetUpIndicator.Contains(item)) {
              rbtn.IsChecked = true;
            } else {
              rbtn.IsChecked = false;
            }
          }
          // Click fires whenever the radio is clicked, so AddChartToMainChart runs for the key
          // just chosen.
          rbtn.Click += delegate (object sender, RoutedEventArgs e) {
            CompareManager.Instance.AddChartToMainChart(item);
          };
          // These radios have no GroupName, so WPF groups them by their shared parent panel.
          // Checking one unchecks the previous one, and that raises this handler, which removes
          // the previous chart. A sync setter setting IsChecked to false raises it too.
          rbtn.Unchecked += delegate (object sender, RoutedEventArgs e) {
            CompareManager.Instance.RemoveChartToMainChart((sender as FrameworkElement).Tag.ToString());
          };
          LeftPanel.AddChild(rbtn, Dock.Top);
        }
      }
    }

    HashSet<string> _MelvinexChartChecks = new HashSet<string>();
    public HashSet<string> MelvinexChartChecks {
      get {
        return _MelvinexChartChecks;
      }
      set {
        _MelvinexChartChecks = value;
        CleaPanelChildren(RightPanel);
        // Same rebuild as the left column, but check boxes are independent, so several charts can
        // be on at once.
        foreach (var item in _MelvinexChartChecks) {
          if (Helpers.GetSpecialConfigSet(Functions.IndicatorCompareRadio).Contains(item)) {
            continue;
          }
          var ckbox = new CheckBox() { Margin = new Thickness(2), Content = CompareManager.Instance.IndicatorKeyNamePair[item], Tag = item };
          if (CompareManager.Instance.CurPeriod.Equals(Periods.trend)) {
            if (CompareManager.Instance.TrendHasSetUpIndicator.Contains(item)) {
              ckbox.IsChecked = true;
            } else {
              ckbox.IsChecked = false;
            }
          } else {
            if (CompareManager.Instance.CandleHasSetUpIndicator.Contains(item)) {
              ckbox.IsChecked = true;
            } else {
              ckbox.IsChecked = false;
            }
          }

          // Click fires on both check and uncheck, so the add only runs when the box is now
          // checked; unchecking is left to the Unchecked handler.
          ckbox.Click += delegate (object sender, RoutedEventArgs e) {
            if ((sender as CheckBox)?.IsChecked == true) {
              CompareManager.Instance.AddChartToMainChart(item);
            }
          };
          ckbox.Unchecked += delegate (object sender, RoutedEventArgs e) {
            CompareManager.Instance.RemoveChartToMainChart((sender as FrameworkElement).Tag.ToString());
          };
          RightPanel.AddChild(ckbox, Dock.Top);
        }
      }
    }
    /// <summary>
    /// Re-syncs only the right column's check boxes from the new set; the caption is skipped by the
    /// type test.
    /// </summary>
    private HashSet<string> _TrendHasSetUpIndicator;
    public HashSet<string> TrendHasSetUpIndicator {
      get {
        return _TrendHasSetUpIndicator;
      }
      set {
        _TrendHasSetUpIndicator = value;
        foreach (var item in RightPanel.Children) {
          if (item is CheckBox) {
            if (_TrendHasSetUpIndicator.Contains((item as CheckBox).Tag as string)) {
              (item as CheckBox).IsChecked = true;
            } else {
              (item as CheckBox).IsChecked = false;
            }
          }
        }
      }
    }
    /// <summary>
    /// Re-syncs the left radios from the candle set, and the right check boxes only outside the
    /// trend period. In trend, the right column follows TrendHasSetUpIndicator instead.
    /// </summary>
    private HashSet<string> _CandleHasSetUpIndicator;
    public HashSet<string> CandleHasSetUpIndicator {
      get {
        return _CandleHasSetUpIndicator;
      }
      set {
        _CandleHasSetUpIndicator = value;
        foreach (var item in (LeftPanel.Children)) {
          if (item is RadioButton) {
            if (_CandleHasSetUpIndicator.Contains((item as RadioButton).Tag as string)) {
              (item as RadioButton).IsChecked = true;
            } else {
              (item as RadioButton).IsChecked = false;
            }
          }
        }
        // Stops here in the trend period so the candle set does not override the right column's
        // trend state.
        if (CompareManager.Instance.CurPeriod == Periods.trend) {
          return;
        }
        foreach (var item in RightPanel.Children) {
          if (item is CheckBox) {
            if (_CandleHasSetUpIndicator.Contains((item as CheckBox).Tag as string)) {
              (item as CheckBox).IsChecked = true;
            } else {
              (item as CheckBox).IsChecked = false;
            }
          }
        }
      }
    }






    /// <summary>
    /// false collapses the left column and divider to zero width and swaps the right caption to the
    /// trend text. true restores the secondary-indicator caption.
    /// </summary>
    public void SetLeftVisibility(bool flag) {
      // Restores the 382* column and 1-pixel divider that the constructor set up, and the
      // secondary-indicator caption.
      if (flag) {
        text_melvinex.set_ui_text(futudesc);
        grid.ColumnDefinitions[0].Width = new GridLength(382, GridUnitType.Star);
        grid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Pixel);
        LeftPanel.Visibility = Visibility.Visible;
      } else {
        text_melvinex.set_ui_text(trenddesc);
        // A zero-star column plus a zero-pixel divider gives the whole width to the 618* right
        // column.
        grid.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
        grid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Pixel);
        LeftPanel.Visibility = Visibility.Collapsed;
      }
    }


    private readonly Grid grid;
    private readonly DockPanel LeftPanel;
    private readonly DockPanel RightPanel;
    private readonly TextBlock text_melvinex;
    /// <summary>
    /// Keys handed to set_ui_text for the two captions; trenddesc replaces futudesc while the left
    /// column is hidden.
    /// </summary>
    private readonly string maindesc = "SecurityGrid.MultiStockPage.MainChartIndex";
    private readonly string futudesc = "SecurityGrid.MultiStockPage.MelvinexIndex";
    private readonly string trenddesc = "SecurityGrid.MultiStockPage.TrendIndex";

  }
}
