/*
 * Names a warning for one security; both constructors build a new Security from market and code
 * instead of storing the passed instance.
 */
using Weldalio.Core;
 

namespace Weldalio.Sdk.Warn
{
    public class WarnTag
    {
        public Security WarnSecurity = Weldalio.Core.Security.BadSecurity;
        public string Name = string.Empty;
        public WarnTag(Security sec, string name)
        {
            WarnSecurity = new Security(sec.Market, sec.Code);
            Name = name;
        }
        public WarnTag(WarnTag tag)
        {
            WarnSecurity = new Security(tag.WarnSecurity.Market, tag.WarnSecurity.Code);
            Name = tag.Name;
        }
    }
}
