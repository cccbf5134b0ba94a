using System;

namespace Weldalio.Sdk.ModuleModel.LumiPrimary
{
    /// <summary>
    /// The window handles the focus policy reads.
    /// </summary>
    public interface IPrimaryWindowFocusApi
    {
        IntPtr Main { get; }

        IntPtr Foreground { get; }

        IntPtr Owner(IntPtr window);
    }
}
