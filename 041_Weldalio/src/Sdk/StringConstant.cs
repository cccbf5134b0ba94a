using System.IO;
using System.Reflection;

namespace Weldalio.Sdk
{
    public static class StringConstant
    {
        /// <summary>
        /// The entry assembly's directory, read once on first use of the class.
        /// </summary>
        public static string CurrentPath = Path.GetDirectoryName((Assembly.GetEntryAssembly()).Location);

        /// <summary>
        /// The candle chart's zoom-lock button tips, unlocked and locked.
        /// </summary>
        public const string LockZoomScaleTips = "锁定K线缩放比例";
        public const string LockZoomScaleOpenTips = "解除K线缩放比例锁定";
    }

}
