/*
 * Shows palette entries of a ResourceDictionary as rows of key, value text and a color swatch, and
 * opens a color-entry window on double-click. LoadResourceDictionary fills the list and must run
 * first; ModifyColor reads the key and value back from the selected row's first two TextBlocks, so
 * both methods depend on the same row layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace Weldalio.UI.Theming.Controls;

public class ResourceDictionaryEditor : UserControl
{
    private ListBox RootListBox { get; } = new();

    public ResourceDictionaryEditor()
    {
        FontFamily = new FontFamily("Consolas");
        Height = 600;
        Content = RootListBox;

        RootListBox.MouseDoubleClick += ModifyColor;
    }

	private ResourceDictionary TargetResources { get; set; }

	public void LoadResourceDictionary(ResourceDictionary targetResources)
	{
		TargetResources = targetResources;

		// Clearing first makes each load replace the previous rows instead of appending to them.
		RootListBox.Items.Clear();

		var paletteDic = new SortedDictionary<string, object>();
		foreach (DictionaryEntry ent in TargetResources)
		{
			if (ent.Key is not string key)
				continue;

			var names = key.Split('.');
			// Keeps keys whose first dot-separated part is PalleteColor and whose second part is
			// not an integer: PalleteColor.Primary is listed, PalleteColor.3 is skipped.
			if (names[0] == "PalleteColor" && !int.TryParse(names[1], out var value))
			{
				paletteDic.Add(key, ent.Value);
			}
		}

		foreach (var ent in paletteDic)
		{
			var textBlock = new TextBlock { Width = 384, Text = ent.Key };
			var border = TryMakeColorBox(ent.Value);

			// Value text comes from ToString, so a Color shows as #AARRGGBB and a null value shows
			// empty.
			var info = new TextBlock { Width = 96, Text = ent.Value?.ToString() };
			var stackPanel = new StackPanel { Orientation = Orientation.Horizontal };

			stackPanel.Children.Add(textBlock);
			stackPanel.Children.Add(info);
			// Child order matters: ModifyColor takes Children[0] as the key and Children[1] as the
			// value.
			stackPanel.Children.Add(border);

			RootListBox.Items.Add(stackPanel);
		}
	}

    private static Border TryMakeColorBox(object value)
    {
		var border = new Border
		{
			BorderBrush = Brushes.Black,

			Height = 16,
			Width = 64
		};

		// Colors get a frozen brush, brushes are used as they are, and any other value leaves the
		// swatch without a background.
		if (value is Color color)
		{
			border.Background = Factory.CreateFrozenSolidColorBrush(color);
		}
        else if (value is Brush brush)
        {
            border.Background = brush;
        }

		return border;
    }

    private void ModifyColor(object sender, MouseButtonEventArgs e)
    {
        // Rows under tabs tagged ThemeClassic, ThemeLight or ThemeDark are not editable.
        if (((Parent as TabItem).Tag).ToString() == "ThemeClassic" ||
            ((Parent as TabItem).Tag).ToString() == "ThemeLight" ||
            ((Parent as TabItem).Tag).ToString() == "ThemeDark")
            return;
        
        var select_item = (StackPanel)RootListBox.SelectedItem;
        if (select_item == null)
            return;
        var select_key = ((select_item.Children[0]) as TextBlock).Text;
        var select_value = ((select_item.Children[1]) as TextBlock).Text;

        var textBlock_key = new TextBlock { Width = 384, Text = select_key };
        var textBlock_value = new TextBlock { Width = 384, Text = select_value };

        var color_textbox = new TextBox() 
        { 
            Width = 384, 
            Text ="#FF",
        };
        // Double-clicking the box replaces its text with the HTML form of the color chosen in the
        // Windows Forms dialog; cancelling keeps the current text.
        color_textbox.MouseDoubleClick += (sender, e) =>
        {
            using (var cd = new System.Windows.Forms.ColorDialog())
            {
                if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    color_textbox.Text = System.Drawing.ColorTranslator.ToHtml(cd.Color);
                }

            }
        };

        var stackPanel = new StackPanel { Orientation = Orientation.Vertical };
        stackPanel.Children.Add(textBlock_key);
        stackPanel.Children.Add(textBlock_value);
        stackPanel.Children.Add(color_textbox);

        var modifyWindow = new Weldalio.UI.Controls.WeldalioWindow(false, false) {
            Title = "更改颜色",
            SizeToContent = SizeToContent.WidthAndHeight,
            Content = stackPanel,
            WindowStartupLocation = WindowStartupLocation.CenterScreen 
        };
        // Shown modelessly, so this handler returns at once.
        modifyWindow.Show();
    }
}
