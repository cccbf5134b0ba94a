/*
 * Tracks whether Lumi is embedded, running, logged in and boarded, and launches Lumi or is told it
 * closed.
 */
using System;

namespace Weldalio.Context
{
    public interface IClawManager: IWeldalioInterface
    {
        bool IsEmbed { get;}

        IntPtr EmbedHwnd { get; set; }

        bool IsLumiRun { get;}

        bool IsLoginSuccess { get; set; }

        bool IsBoardingSuccess { get; set; }

        void LauncherLumi(bool bSilent);

        void LumiClosed();
    }
}
