using System.Windows.Controls;

namespace PrefabComponent.UI
{
    /// <summary>
    /// Text of the labels of plug-in title bars.
    /// </summary>
    public static class LabelExtension
    {
        public static void SetText(this Label label, string text)
        {
            label.Content = text;
        }

        public static string GetText(this Label label)
        {
            return label.Content?.ToString() ?? string.Empty;
        }
    }
}
