using System;
using System.Resources;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://resx.wpf.application.com", "Weldalio.Widgets.LineUp")]

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// The <c>{resx:ResX Name=...}</c> markup of the grid header filter view: the text of the key
    /// <see cref="Name"/> (e.g. "ColumnFilter.OK") in the resource table <see cref="ResXTexts"/>.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class ResXExtension : MarkupExtension
    {
        public string Name { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ResXTexts.Get(Name);
        }
    }

    /// <summary>
    /// The widgets' resource table ResXTexts.resx beside this file, read by key. The table holds no
    /// entries, so every key reads null.
    /// </summary>
    internal static class ResXTexts
    {
        private static readonly ResourceSet Texts = new ResourceSet(typeof(ResXTexts).Assembly.GetManifestResourceStream("Weldalio.Widgets.LineUp.ResXTexts.resources"));

        internal static string Get(string key)
        {
            return key == null ? null : Texts.GetString(key);
        }
    }
}
