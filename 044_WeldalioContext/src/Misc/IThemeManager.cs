/*
 * Holds the settable theme name and a read-only web theme string.
 */
namespace Weldalio.Context.Misc
{
    public interface IThemeManager : IWeldalioInterface
    {
        string ThemeName { get; set; }

        string WebTheme { get; }
    }
}
