using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Weldalio.UI;
using Xunit;

namespace Weldalio.Tests.UI
{
    public class ThemeKeyTests
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static string[] AllBrushKeys() => typeof(BrushKeys)
            .GetProperties(BindingFlags.Public | BindingFlags.Static)
            .Where(p => p.PropertyType == typeof(string))
            .Select(p => (string)p.GetValue(null))
            .ToArray();

        private static XElement ShippedColorScheme()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Weldalio.sln")))
            {
                dir = dir.Parent;
            }
            return XElement.Load(Path.Combine(dir.FullName, "030_WeldalioUI/src/Themes/ColorSchemes/ThemeDarkBlue.xaml"));
        }

        [Fact]
        public void ShippedColorSchemeServesABrushForEveryBrushKey()
        {
            var scheme = ShippedColorScheme();
            var brushKeys = scheme.Elements().Where(e => e.Name.LocalName == "SolidColorBrush")
                .Select(e => (string)e.Attribute(Xaml + "Key")).ToList();

            Assert.Empty(AllBrushKeys().Except(brushKeys));
            Assert.Equal(brushKeys.Count, brushKeys.Distinct().Count());
            // Theme.CloneColorScheme falls back to the scheme named ThemeDarkBlue.
            Assert.Equal("ThemeDarkBlue", scheme.Elements().Single(e => (string)e.Attribute(Xaml + "Key") == "ThemeName").Value);
        }
    }
}
