/*
 * One clickable result row in the search popup of a WarnCreateWidget, showing code, name and
 * market. Setting CodeItem fills the three text blocks, and a left click hands this row back to
 * the owner.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Sdk.StockWarn.UI.Views;

public class WarnKeyboardElfItem : UserControl
{
    private readonly WarnCreateWidget? _owner;

    private readonly TextBlock _codeText = new()
    {
        Width = 64,
    };

    private readonly ShowTipTextBlock _nameText = new()
    {
        Width = 90,
    };

    private readonly TextBlock _marketText = new()
    {
        Width = 45,
    };

    private readonly DockPanel _row = new()
    {
        LastChildFill = false,
    };

    private WarnSearchHit _codeItem;

    /// <summary>
    /// LastChildFill is false on the row so the market text stays docked at the right edge instead
    /// of stretching.
    /// </summary>
    public WarnKeyboardElfItem(WarnCreateWidget owner)
    {
        _owner = owner;
        Padding = new Thickness(2, 2, 0, 0);
        _marketText.SetForegroundKey("Brush.C4");
        _row.Children.Add(_codeText);
        _row.Children.Add(_nameText);
        DockPanel.SetDock(_marketText, Dock.Right);
        _row.Children.Add(_marketText);
        Content = _row;
        // The owner receives the row itself and can read CodeItem from it; with a null owner the
        // click does nothing.
        MouseLeftButtonDown += (_, _) => _owner?.OnResultItemClick(this);
    }

    public WarnSearchHit CodeItem
    {
        get => _codeItem;
        set
        {
            _codeItem = value;
            // Null clears the stored hit but leaves the previous texts on screen.
            if (value == null)
            {
                return;
            }

            var security = new Security(value.MarketStr, value.Code);
            // The display code is preferred, and the raw code is shown when it is empty.
            _codeText.Text = string.IsNullOrEmpty(value.CodeDisplay) ? value.Code : value.CodeDisplay;
            _nameText.Text = Languages.GetCurrentLanguageText(value.Name ?? string.Empty, true);
            // The Security object is built only to look up the market name.
            _marketText.Text = security.GetMarketName(value.MarketDisplay);
        }
    }
}
