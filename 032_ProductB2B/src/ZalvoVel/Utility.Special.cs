/*
 * Adds nothing to Utility; the title bar here uses Utility.Instance.
 */
using Weldalio.Core;

namespace Product.B2B.ZalvoVel
{
    public class UtilitySpecial : Utility
    {
        
    }
}
