using System.Windows.Controls;

namespace PrefabComponent.UI.TitleBar
{
    /// <summary>
    /// A component's title text (used by Voyager's LayoutAnalyzer, which names a
    /// widget after the text of the <see cref="TextBlock"/> this control holds): the title shown as its content.
    /// </summary>
    public class TitleTextComponent : ContentControl
    {
        public TitleTextComponent()
        {
            Content = new TextBlock();
        }

        /// <summary>The title shown.</summary>
        public string Text
        {
            get => (Content as TextBlock)?.Text;
            set => Content = new TextBlock { Text = value };
        }
    }
}
