using System;
using System.IO;

namespace Weldalio.CompositeControl.WebIntegration
{
    /// <summary>Files the client ships beside the program for its pages.</summary>
    public static class PrimaryStorage
    {
        /// <summary>The white theme's colours (ColorsDef.GetColorByTag reads it).</summary>
        public static string ThemeWhiteColorsPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "ThemeWhiteColors.xml");
    }
}
