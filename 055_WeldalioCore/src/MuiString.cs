using System.Xml.Linq;
using Weldalio.UI;

namespace Weldalio.Core
{
    /// <summary>
    /// A text in four languages, read from an element's en-us, zh-cn, zh-tw and ja-jp attributes.
    /// The values, the placeholder texts and equality are those of the UI's MuiString2.
    /// </summary>
    public class MuiString : MuiString2
    {
        public static new MuiString FromXElement(XElement xe)
        {
            MuiString2 text = MuiString2.FromXElement(xe);
            return new MuiString { En_Us = text.En_Us, Zh_Cn = text.Zh_Cn, Zh_Tw = text.Zh_Tw, Ja_Jp = text.Ja_Jp };
        }
    }
}
