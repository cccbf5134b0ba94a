/*
 * A parameterless factory delegate that returns a window for safety authentication.
 */
using Weldalio.UI.Controls;

namespace Product.B2B
{
    public delegate WeldalioWindow CreateSafetyAuthWindow();
}
