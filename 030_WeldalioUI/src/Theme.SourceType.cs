namespace Weldalio.UI
{
    /// <summary>Where a program's theme dictionaries come from.</summary>
    public enum ThemeSourceType
    {
        /// <summary>The dictionaries compiled into the program's own assemblies and beside it.</summary>
        LocalDirectory,
    }

    public partial class Theme
    {
        /// <summary>Where the theme's dictionaries come from; a program sets it before <see cref="Init(string[], string[])"/>.</summary>
        public static ThemeSourceType SourceType { get; set; } = ThemeSourceType.LocalDirectory;
    }
}
