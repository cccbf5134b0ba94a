using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// The SDK's text label (108's grid header filter view names it as a plain WPF <see cref="Label"/>
    /// with its content, size and margin; no file gave more of it).
    /// </summary>
    public class WeldalioLabel : Label
    {
    }
}
