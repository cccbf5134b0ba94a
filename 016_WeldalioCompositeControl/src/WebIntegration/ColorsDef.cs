using System.Windows.Media;
using System.Xml;

namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>
    /// The colours a page sets and reads through the Util dispatcher: the theme colour it chose
    /// (setData's theme_color in ParameterBag, with or without its leading '#', as getDefaultColor
    /// hands it out), and a colour by its tag in a theme's colours file, an XML file with one element
    /// per tag (&lt;DefaultColor&gt;#1890FF&lt;/DefaultColor&gt;).
    /// </summary>
    public static class ColorsDef
    {
        public static Color color_theme
        {
            get
            {
                string value = ParameterBag.current.Settings["theme_color"].ToString();
                return (Color)ColorConverter.ConvertFromString(value.StartsWith("#") ? value : "#" + value);
            }
        }

        public static string GetColorByTag(string path, string tag)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(path);
            return doc.GetElementsByTagName(tag)[0]?.InnerText;
        }
    }
}
