/*
 * Exposes one shared belongs_window instance through the static, assignable Current field.
 */
namespace Weldalio.Sdk.Controls
{
    public static class BelongsWindow
    {
        public static belongs_window Current = new belongs_window();
    }
}
