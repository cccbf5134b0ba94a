using Weldalio.Core;
using Weldalio.Core.IO;
using Weldalio.NanoApps.B2BBase;
using Weldalio.NanoApps.Core;
using Weldalio.NanoApps.B2BBase.RsaPublicKeys;

namespace Product.B2B.ZalvoVel
{
    /// <summary>
    /// Adds nothing; base utility behaviour applies.
    /// </summary>
    public class UtilitySpecial : Utility
    {
        
    }
}
