/*
 * Offers three overloads that forward tip popups to the SDK's TippBox.Show. They differ in whether
 * text and offsets are supplied, and each defaults timespan to 1.
 */
using Weldalio.Util;
using System.Windows;
using System.Windows.Controls.Primitives;
using static Weldalio.Sdk.TippBox;

namespace Weldalio.Context.Misc
{
    internal class TipHelper : Singleton<TipHelper>, ITipHelper
    {
        /// <summary>
        /// The offsets are passed vertical first and then horizontal, in the same order the SDK
        /// overload receives them.
        /// </summary>
        public void Show(string messageKey, string text, UIElement uie, PlacementMode mode, double verticalOffset, double horizontalOffset, int timespan = 1)
        {
            Sdk.TippBox.Show(messageKey, text, uie, mode, verticalOffset, horizontalOffset, timespan);
        }

        public void Show(string messageKey, string text, UIElement uie, PlacementMode mode, int timespan = 1)
        {
            Sdk.TippBox.Show(messageKey, text, uie, mode, timespan);
        }

        /// <summary>
        /// This overload passes messageKey with no text argument.
        /// </summary>
        public void Show(string messageKey, UIElement uie, PlacementMode mode, int timespan = 1)
        {
            Sdk.TippBox.Show(messageKey, uie, mode, timespan);
        }
    }
}
