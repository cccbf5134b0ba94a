using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// "Remove from block": the user blocks that hold the security, each with a check box (all
    /// checked); on OK the security leaves the checked blocks and the block lists are told.
    /// </summary>
    public class DeleteBlockWindow
    {
        /// <summary>The element the action is reported with (and whose window owns the dialog).</summary>
        public UIElement ClawUIElement { get; set; }

        public async Task ShowWindowAsync(Security security)
        {
            var manager = BlockStockManager.current;
            var blocks = manager.GetBlockList().Where(block => manager.IsInBlock(block.id, security)).ToList();
            var owner = ClawUIElement == null ? Application.Current?.MainWindow : Window.GetWindow(ClawUIElement);
            if (blocks.Count == 0)
            {
                NotifyBox tip = new NotifyBox { Mode = NotifyType.Normal };
                tip.MessageContent.Text = "该股票不在任何自定义板块中";
                tip.RightButton.Visibility = Visibility.Collapsed;
                tip.MakeNotifyWindow(tip, 322, 170, WindowStartupLocation.CenterOwner, owner, "从板块中删除").ShowDialog();
                return;
            }
            var panel = new StackPanel { Margin = new Thickness(20, 10, 20, 10) };
            var boxes = blocks.Select(block => new CheckBox { Content = block.name, Tag = block, IsChecked = true, Margin = new Thickness(0, 4, 0, 4) }).ToList();
            boxes.ForEach(box => panel.Children.Add(box));
            var ok = new Button { Content = "确定", Width = 80, Margin = new Thickness(0, 10, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            panel.Children.Add(ok);
            var window = new WeldalioWindow(false, false)
            {
                Content = panel,
                Owner = owner,
                Title = "从板块中删除",
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
            };
            ok.Click += (s, e) => window.DialogResult = true;
            if (window.ShowDialog() != true) return;
            var chosen = boxes.Where(box => box.IsChecked == true).Select(box => (BlockStockSubItem)box.Tag).ToList();
            if (chosen.Count == 0) return;
            foreach (var block in chosen)
            {
                manager.DeleteSecurityFromBlock(block.id, new System.Collections.Generic.List<Security> { security });
            }
            WeldalioContextHelper.WeldalioContext?.GetInterface<IClientContextManager>()?.OnUserActionPush(
                "从板块删除[" + security + "]：" + string.Join("、", chosen.Select(block => block.name)), ClawUIElement);
            await manager.NotifyUpdate();
        }
    }
}
