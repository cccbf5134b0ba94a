using System;
using System.Windows;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.UI.Controls;
using PrefabComponent.Business;

namespace Weldalio.Sdk
{
    public class MarkHelper
    {
        /// <summary>
        /// The mark component's resources, set by SetMarkConfig.
        /// </summary>
        public static IMarkResourceProvider ResourceProvider { get; private set; }

        /// <summary>
        /// The mark management window's configuration (JSON), set by SetMarkConfig.
        /// </summary>
        public static string ManagementWindowConfig { get; private set; }

        /// <summary>
        /// Makes the window that shows the mark management content, set by SetMarkConfig.
        /// </summary>
        public static Func<FrameworkElement, WeldalioWindow> GetManagementWindow { get; private set; }

        /// <summary>
        /// Reports a mark action by its name, set by SetMarkConfig.
        /// </summary>
        public static Action<string> SendMarkAction { get; private set; }

        /// <summary>
        /// Hands the mark component what the hosting program gives it: its resources, the
        /// management window's configuration, the maker of that window and the action report.
        /// </summary>
        public static void SetMarkConfig(IMarkResourceProvider resourceProvider, string managementWindowConfig,
            Func<FrameworkElement, WeldalioWindow> getManagementWindow, Action<string> sendMarkAction)
        {
            ResourceProvider = resourceProvider;
            ManagementWindowConfig = managementWindowConfig;
            GetManagementWindow = getManagementWindow;
            SendMarkAction = sendMarkAction;
        }

        /// <summary>
        /// 可见性
        /// </summary>
        /// <param name="IsVisible"></param>
        /// <returns>可见图标资源Key</returns>
        public static string GetVisibleIcon(bool IsVisible)
        {
            // The icon shows the action to take: a visible item gets the hide icon and a hidden
            // one the show icon.
            if (IsVisible)
                return "Drawline.Tool.Hide";
            else
                return "Drawline.Tool.Visible";
        }

        /// <summary>
        /// 获取颜色brushkey
        /// </summary>
        /// <param name="colorResource"></param>
        /// <returns></returns>
        public static string GetColorMarkBrushKey(string colorResource)
        {
            // "-1" means no colour and maps to a gray brush. Any other value is used as the
            // resource key itself. A null value throws.
            if (colorResource.Equals("-1"))
            {
                return "Brush.Gray7";
            }
            else
            {
                return colorResource;
            }
        }

        public static string GetNumberMarkImage(NumberMark numberMark)
        {
            if (numberMark == NumberMark.InvalidMark) return "DrawingImage.InvalidNumberMarker";
            // Image keys are one-based: a mark value of 0 gives "DrawingImage.Marker1".
            return string.Format("DrawingImage.Marker{0}", numberMark.Value + 1);
        }
    }
}
