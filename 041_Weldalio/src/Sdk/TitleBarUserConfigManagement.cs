using System;
using System.IO;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Settings of the title bars and their one-time hints (whether a hint was shown), kept like the
    /// user's other settings, in users\config\TitleBarUserConfig.json beside the program.
    /// </summary>
    public class TitleBarUserConfigManagement : personal_center
    {
        /// <summary>
        /// Whether the option page's hint on its bid/ask columns was shown.
        /// </summary>
        public const string ShowOptionStrategyTip = nameof(ShowOptionStrategyTip);

        /// <summary>
        /// Whether the hint on the option strategy button was shown.
        /// </summary>
        public const string ShowOptionStrategyComboxTip = nameof(ShowOptionStrategyComboxTip);

        public static readonly TitleBarUserConfigManagement instance =
            new TitleBarUserConfigManagement(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "config", "TitleBarUserConfig.json"));

        public TitleBarUserConfigManagement(string filePath)
            : base(filePath)
        {
        }
    }
}
