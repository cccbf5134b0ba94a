/*
 * Exposes a single static flag shared across the whole application.
 */
namespace WelmeVan
{
    public static class GlobalState
    {
        public static bool IsCapturing;
    }
}
