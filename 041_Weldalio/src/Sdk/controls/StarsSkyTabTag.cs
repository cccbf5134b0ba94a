using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// A tab of the star-sky picture's source bar ("我的", "板块", "个股"): the tabs of one bar are
    /// radio buttons, so checking one unchecks the others and the picture switches its source on
    /// Checked; the out canvas checks the "个股" tab itself when a security is picked on the sky.
    /// </summary>
    public class StarsSkyTabTag : RadioButton
    {
        public StarsSkyTabTag()
        {
            // As the other tags, the tabs are left out of keyboard tab navigation.
            IsTabStop = false;
        }
    }
}
