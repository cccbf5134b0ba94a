using System.Windows;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Title-bar system button kinds; None means no button.
    /// </summary>
    public enum FlightSystemButtonType
    {
        None,
        Minimize,//最小化
        Maximize,
        Close,
        /// <summary>
        /// Not set yet: a FlightSystemButton starts so and takes its type once.
        /// </summary>
        Unknown
    }
}
