using System.Windows;

namespace Weldalio.DrawLineLib.Models
{
    /// <summary>
    /// class AnchorPointModel
    /// AnchorPointModel
    /// </summary>
    public class AnchorPointModel
    {
        /// <summary>
        /// Gets inner pt
        /// inner pt
        /// </summary>
        public Point Point { get; set; }
        /// <summary>
        /// Gets inner IsKeyPoint
        /// IsKeyPoint
        /// </summary>
        public bool IsKeyPoint { get; set; } = true;
    }
}
