/*
 * A radio button that is kept out of keyboard Tab navigation.
 */
using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    public class WeldalioTag : RadioButton
    {
        public WeldalioTag()
        {
            this.IsTabStop = false;
        }
    }
}
