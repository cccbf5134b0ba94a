using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.UI.Controls;

namespace Jalsavan.Sdk.DiyArbitrage
{
    /// <summary>
    /// The edit window of a custom arbitrage combination: its name and its formula over contract
    /// codes. A new one is made for Add and Contract; Modify loads the security's combination and
    /// saves it in place. The manager checks it (the reason shows under the fields) and saves it.
    /// </summary>
    public class DiyArbitrageEditControl : UserControl
    {
        private readonly TextBox _name = new TextBox { Width = 260, Margin = new Thickness(0, 4, 0, 8) };
        private readonly TextBox _formula = new TextBox { Width = 260, Margin = new Thickness(0, 4, 0, 8) };
        private readonly TextBlock _error = new TextBlock { Foreground = System.Windows.Media.Brushes.IndianRed, TextWrapping = TextWrapping.Wrap, MaxWidth = 260 };
        private readonly string _code;

        public DiyArbitrageEditControl(DiyArbitrageContract contract)
        {
            _code = contract?.Code;
            _name.Text = contract?.Name ?? string.Empty;
            _formula.Text = contract?.Formula ?? string.Empty;

            var ok = new Button { Content = "确定", Width = 80, Margin = new Thickness(0, 10, 10, 0) };
            var cancel = new Button { Content = "取消", Width = 80, Margin = new Thickness(0, 10, 0, 0) };
            ok.Click += async (s, e) =>
            {
                try
                {
                    Saved = await DiyArbitrageContractManager.SaveDiyArbitrage(_code, _name.Text, _formula.Text);
                    Window.GetWindow(this).DialogResult = true;
                }
                catch (ArgumentException ex)
                {
                    _error.Text = ex.Message;
                }
            };
            cancel.Click += (s, e) => Window.GetWindow(this).DialogResult = false;

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            var panel = new StackPanel { Margin = new Thickness(20, 10, 20, 10) };
            panel.Children.Add(new TextBlock { Text = "组合名称" });
            panel.Children.Add(_name);
            panel.Children.Add(new TextBlock { Text = "组合公式（如 2*rb2405-hc2405）" });
            panel.Children.Add(_formula);
            panel.Children.Add(_error);
            panel.Children.Add(buttons);
            Content = panel;
        }

        /// <summary>The combination saved by OK.</summary>
        public Security Saved { get; private set; }

        /// <summary>
        /// Shows the edit window over the owner; returns the saved combination, or null when it
        /// was cancelled (or Modify was asked for a security that is none of the user's).
        /// </summary>
        public static Security ShowDiyArbitrageEditWindow(Window owner, DiyArbitrageOperation operation = DiyArbitrageOperation.Add, Security security = null)
        {
            DiyArbitrageContract contract = null;
            if (operation == DiyArbitrageOperation.Modify)
            {
                contract = DiyArbitrageContractManager.TryGetDiyArbitrageContract(security);
                if (contract.Name == null)
                {
                    return null;
                }
            }

            var control = new DiyArbitrageEditControl(contract);
            var window = new WeldalioWindow(false, false)
            {
                Content = control,
                Owner = owner,
                Title = operation == DiyArbitrageOperation.Modify ? "编辑自定义套利合约" : "新建自定义套利合约",
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
            };
            return window.ShowDialog() == true ? control.Saved : null;
        }
    }
}
