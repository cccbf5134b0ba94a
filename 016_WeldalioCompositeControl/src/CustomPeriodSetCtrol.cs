using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// The custom-period dialog's content (opened by the chart grid's and the period
    /// panel's "自定义" buttons, CustomPeriodLeftModule): the user's custom periods on the left, and on
    /// the right a count and a unit that add a new one. isChanged tells the caller, after the dialog,
    /// that the saved periods changed; CurrentPeriod holds the periods added in this dialog.
    /// A custom period's id is its unit's base plus the count, as Period.GetCount reads it back
    /// (minutes 0x3000, days 0x4000, weeks 0x5000, months 0x6000, years 0x7000).
    /// </summary>
    public class CustomPeriodSetCtrol : UserControl
    {
        static readonly (string name, int base_id)[] Units = { ("分钟", 0x3000), ("日", 0x4000), ("周", 0x5000), ("月", 0x6000), ("年", 0x7000) };

        readonly CustomPeriodLeftModule left = new CustomPeriodLeftModule() { Width = 160, Height = 240 };
        readonly TextBox count_box = new TextBox() { Width = 60, Height = 24, VerticalContentAlignment = VerticalAlignment.Center };
        readonly ComboBox unit_box = new ComboBox() { Width = 60, Height = 24, Margin = new Thickness(6, 0, 0, 0) };
        readonly TextBlock tip = new TextBlock() { Margin = new Thickness(0, 8, 0, 0), TextWrapping = TextWrapping.Wrap, Width = 130 };

        public bool isChanged { get; set; }

        public List<Period> CurrentPeriod => left.CurrentPeriod;

        /// <summary>The list of the user's custom periods (002's main chart page hears its changes).</summary>
        public CustomPeriodLeftModule leftModule => left;

        /// <summary>The dialog's tip (002's main chart page gives one): when set, the add button's line shows in it too.</summary>
        public MildTip MildTip { get; set; }

        public CustomPeriodSetCtrol()
        {
            foreach (var unit in Units)
                unit_box.Items.Add(unit.name);
            unit_box.SelectedIndex = 0;
            var add = new Button() { Content = "添加", Width = 62, Height = 24, Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
            add.Click += (sender, e) =>
            {
                tip.Text = AddPeriod(count_box.Text, unit_box.SelectedIndex);
                if (MildTip != null && tip.Text.Length > 0)
                {
                    MildTip.Text = tip.Text;
                    MildTip.OpenTip();
                }
            };
            tip.SetForegroundKey(BrushKeys.C2);

            var row = new StackPanel() { Orientation = Orientation.Horizontal };
            row.Children.Add(count_box);
            row.Children.Add(unit_box);
            var right = new StackPanel() { Margin = new Thickness(12) };
            right.Children.Add(new TextBlock() { Text = "周期长度", Margin = new Thickness(0, 0, 0, 6) });
            right.Children.Add(row);
            right.Children.Add(add);
            right.Children.Add(tip);

            var panel = new DockPanel() { Margin = new Thickness(0, 11, 11, 11) };
            DockPanel.SetDock(left, Dock.Left);
            panel.Children.Add(left);
            panel.Children.Add(right);
            Content = panel;
            this.SetBackgroundKey(BrushKeys.F2);
        }

        /// <summary>
        /// Adds the period of count units (a whole number from 1 to 999; one already listed
        /// is not added twice) and gives the line to show under the button.
        /// </summary>
        string AddPeriod(string count_text, int unit_index)
        {
            if (!int.TryParse(count_text?.Trim(), out int count) || count < 1 || count > 999 || unit_index < 0)
                return "请输入1-999的整数";
            var period = new Period(Units[unit_index].base_id + count, count + Units[unit_index].name);
            if (left.periods.Any(p => p.GetRealId() == period.GetRealId()))
                return "该周期已存在";
            left.Add(period);
            left.ReSetlistbox();
            return string.Empty;
        }
    }
}
