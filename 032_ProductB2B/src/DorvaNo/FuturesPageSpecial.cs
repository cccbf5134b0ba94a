/*
 * Replaces the futures page's multi-chart view with the four-square layout from the base page.
 */
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.NanoApps;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk;


namespace Product.B2B.DorvaNo
{
    /// <summary>
    /// 期货页
    /// </summary>
    public class FuturesPageSpecial : FuturesPage
    {
        /// <summary>
        /// 创建分时图4个象限显示页面
        /// </summary>
        protected override System.Windows.Controls.Grid create_multiplepage()
        {
            // Hands back whatever Grid Create4SquaresPage builds, with no extra setup.
            return Create4SquaresPage();
        }
    }
}
