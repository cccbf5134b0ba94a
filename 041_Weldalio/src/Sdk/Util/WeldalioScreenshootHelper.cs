/*
 * Keeps one lazily created ScreenshotHelper and sets fields on its ConfigModel. Instance attaches
 * the application logger and Bratenor sender on first access. LoadConfig and ResetConfig both go
 * through Instance, so either one can trigger that creation.
 */
using Weldalio.Screenshot.Helpers;
using Weldalio.Screenshot.ViewModels;

using SysImage = System.Windows.Media.Imaging.BitmapImage;

namespace Weldalio.Sdk.Util
{
    public class WeldalioScreenshootHelper
    {
        private static ScreenshotHelper? _instance;

        /// <summary>
        /// 截屏单例
        /// </summary>
        public static ScreenshotHelper Instance
        {
            get
            {
                // Created on first access, with the logger and the Bratenor sender attached before
                // first use.
                if (_instance == null)
                {
                    _instance = new ScreenshotHelper();
                    _instance.InitLogger(new WeldalioScreenShotLogger(), new WeldalioScreenShotBratenorSender());
                }
                return _instance;
            }
        }

        /// <summary>
        /// 载入配置
        /// </summary>
        /// <param name="mode">截屏模式</param>
        /// <param name="maxFigureCount">默认值是int64的最大值</param>
        /// <param name="anchorPos">默认值是顶部中部</param>
        /// <param name="isFixed">是否是固定大小，默认为true</param>
        public static void LoadConfig(ShootMode mode,
            long maxFigureCount = long.MaxValue,
            AnchorPosition anchorPos = AnchorPosition.TopMid,
            bool isFixed = true)
        {
            Instance.ConfigModel.MaxFigureCount = maxFigureCount;
            Instance.ConfigModel.AnchorPos = anchorPos;
            Instance.ConfigModel.ShootMode = mode;
            Instance.ConfigModel.IsFixed = isFixed;
        }

        /// <summary>
        /// 重置截屏设置
        /// </summary>
        public static void ResetConfig()
        {
            Instance.ConfigModel.MaxFigureCount = long.MaxValue;
            Instance.ConfigModel.AnchorPos = AnchorPosition.TopMid;
            Instance.ConfigModel.ShootMode = ShootMode.MouseOneKey;
            // Reset leaves IsFixed false and the mode MouseOneKey, so it differs from LoadConfig's
            // defaults, which set IsFixed to true and require a mode.
            Instance.ConfigModel.IsFixed = false;
        }
    }
}
