using System.Windows;
using System.Windows.Forms;
using Weldalio.Sdk;

namespace PrireFen.CaptureImage
{
    /// <summary>
    /// 选中区域大小夹点
    /// </summary>
    enum SizeGrip
    {
        /// <summary>
        /// 空
        /// </summary>
        None,
        /// <summary>
        /// 上
        /// </summary>
        Top,
        /// <summary>
        /// 下
        /// </summary>
        Bottom,
        /// <summary>
        /// 左
        /// </summary>
        Left,
        /// <summary>
        /// 右
        /// </summary>
        Right,
        /// <summary>
        /// 上左
        /// </summary>
        TopLeft,
        /// <summary>
        /// 上右
        /// </summary>
        TopRight,
        /// <summary>
        /// 下左
        /// </summary>
        BottomLeft,
        /// <summary>
        /// 下右
        /// </summary>
        BottomRight,
        /// <summary>
        /// 全部
        /// </summary>
        All
    }
}
