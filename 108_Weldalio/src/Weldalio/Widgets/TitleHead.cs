/*
 * Supplies small factory helpers for themed separators, a disabled grid splitter and a bordered
 * text tag, and a title header built from them. TitleHead places a separator and a centered label
 * in the same grid cell. The label, drawn later and painted with the F1 background, covers the
 * line behind the text, so the line shows only on either side of the title.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;

using Weldalio.Sdk;

using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public static class UiExtension
    {
        /// <summary>
        /// A uniform 4-unit padding shared through a static field.
        /// </summary>
        public static Thickness globalPadding = new Thickness(4);

        public static Separator MakeSeparator()
        {
            Separator separator = new Separator();
            separator.SetBackgroundKey(BrushKeys.L2);
            separator.VerticalAlignment = VerticalAlignment.Center;
            return separator;
        }

        public static GridSplitter MakeGridSeparator()
        {
            // Disabled so it cannot be dragged; it serves only as a visual divider.
            return new GridSplitter() { IsEnabled = false };
        }

        public static Border MakeTag2(string content , string foreKey)
        {
            // A 1-unit border with 2-unit rounded corners and horizontal padding of 3. foreKey
            // colors only the text.
            var border = new Border() { BorderThickness = new Thickness(1)  , CornerRadius =  new CornerRadius(2) , Padding = new Thickness(3,0,3,0) };
            var text = new TextBlock() { Text = content };
            text.SetForegroundKey(foreKey);
            border.Child = text;
            return border;
        }
    }

    public class TitleHead : UserControl
    {

        public TitleHead(string titleKey)
        {
            Grid grid = new Grid();

            var sep = UiExtension.MakeSeparator();

            grid.Children.Add(sep);

            Label label = new Label()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Padding = new Thickness(5 ,0, 5, 0),
                VerticalAlignment = VerticalAlignment.Top,
            };

            // The caption is set through set_ui_text from the given key, not as literal text.
            label.set_ui_text(titleKey);
            label.SetBackgroundKey(BrushKeys.F1);
            grid.Children.Add(label);

            base.Content = grid;
        }
    }
}
