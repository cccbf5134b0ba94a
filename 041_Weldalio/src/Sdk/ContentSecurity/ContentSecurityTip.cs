/*
 * Checks text with ContentSecurityValidate and returns true with no UI when the result is Success.
 * Any other result shows a forbidden-icon tip bubble and returns false: Fail shows the
 * non-compliance message key, and every other result shows the generic error key. With
 * isShowMainWindow set and the given element not visible, the tip is anchored to the application's
 * main window instead.
 */
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using System.Threading.Tasks;

namespace Weldalio.Sdk.ContentSecurity
{
    public class ContentSecurityTip
    {
        public static async Task<bool> ContentSecurityTipAsync(SecurityAppId appId, string content, System.Windows.FrameworkElement frameworkElement,
          (double X, double Y)? offset = null, DirectionType directionType = DirectionType.Left,
          BubbleCloseType bubbleCloseType = BubbleCloseType.Mouse, bool isTopMost = false, bool isShowMainWindow = false)
        {
            var result = await ContentSecurityValidate.ValidateContentAsync(appId, content);
            if (result != ContentSecurityResult.Success)
            {
                var tipControl = (isShowMainWindow && !frameworkElement.IsVisible ? System.Windows.Application.Current.MainWindow : frameworkElement)
                    .ShowDefaultTip(directionType, TipIconType.Forbidden,
                    result == ContentSecurityResult.Fail ? "Danmaku.NoCompliance" : "ContentSecurity.ErrorTip",
                    offset, bubbleCloseType);
                tipControl.Topmost = isTopMost;
                return false;
            }
            return true;
        }
    }
}
