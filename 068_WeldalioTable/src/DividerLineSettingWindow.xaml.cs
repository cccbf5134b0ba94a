/*
 * Style dialog for a divider line, hosted as content in a new WeldalioWindow each time ShowDialog
 * runs. It exposes the chosen brush key, opacity, dash type, line width and label as read-only
 * properties. Brush, opacity and dash type follow the child controls' change events as they
 * happen. Label and width are read only when the user confirms.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Table;

public partial class DividerLineSettingWindow : UserControl
{
    private WeldalioWindow weldalioWindow;

    public int DashLineType { get; private set; }

    public string BrushKey { get; private set; } = BrushKeys.Yellow6;

    public double Opacity { get; private set; } = 1.0;

    public double LineWidth { get; private set; } = 1.0;

    public string Label { get; private set; } = string.Empty;

    public DividerLineSettingWindow()
    {
        InitializeComponent();

        // Pushes the default brush key into the colour control so the control starts in sync with
        // the property.
        ColorAndOpacityCtl.BrushKey = BrushKey;
        ColorAndOpacityCtl.BrushKeyChangedEvent += (_, key) => { BrushKey = key; };
        ColorAndOpacityCtl.OpacityChangedEvent += (_, op) => { Opacity = op; };
        LineTypeCtl.LineTypeChangedEvent += (_, t) => { DashLineType = t; };
    }

    private void OnConfirm(object sender, RoutedEventArgs e)
    {
        Label = LabelBox.Text?.Trim() ?? string.Empty;
        // Widths below 1 are raised to 1, e.g. 0.5 becomes 1.
        LineWidth = Math.Max(1, Convert.ToDouble(LineWidthCtl.Value));
        weldalioWindow.DialogResult = true;
    }

    private void OnCancel(object sender, RoutedEventArgs e)
    {
        weldalioWindow.DialogResult = false;
    }

    internal bool? ShowDialog(Window owner = null, UIElement targetElement = null)
    {
        weldalioWindow = new WeldalioWindow(false, false)
        {
            Content = this
        };

        weldalioWindow.SetResourceReference(Window.TitleProperty, "SecurityGrid.AddDividerLine");
        weldalioWindow.Loaded += (_, _) => weldalioWindow.SetTitleContentByKey("SecurityGrid.AddDividerLine");

        weldalioWindow.Width = 240;
        weldalioWindow.Height = 186;
        weldalioWindow.WindowStartupLocation = WindowStartupLocation.Manual;

        if (owner != null)
            weldalioWindow.Owner = owner;

        // Centres the dialog over the target element in screen coordinates. For example, owner
        // Left 100, element X 50, element width 400 and dialog width 240 give Left 100 + 50 + 80 =
        // 230.
        if (targetElement != null && owner != null)
        {
            Point pointRelativeToOwner = targetElement.TransformToAncestor(owner).Transform(new Point(0, 0));
            weldalioWindow.Left = owner.Left + pointRelativeToOwner.X + (targetElement.RenderSize.Width - weldalioWindow.Width) / 2;
            weldalioWindow.Top = owner.Top + pointRelativeToOwner.Y + (targetElement.RenderSize.Height - weldalioWindow.Height) / 2;
        }
        else
        {
            weldalioWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        return weldalioWindow.ShowDialog();
    }
}
