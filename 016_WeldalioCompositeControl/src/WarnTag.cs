/*
 * Pairs a security with a name; both constructors build a new Security from its market and code
 * instead of keeping the instance passed in.
 */
using Weldalio.Core;
namespace Weldalio.CompositeControl
{
    public class WarnTag
        {
            public Security WarnSecurity = Security.BadSecurity;
            public string Name = string.Empty;
            public WarnTag(Security sec,string name)
            {
                WarnSecurity = new Security(sec.Market ,sec.Code);
                Name = name;
            }
            public WarnTag(WarnTag tag)
            {
                WarnSecurity = new Security(tag.WarnSecurity.Market, tag.WarnSecurity.Code);
                Name = tag.Name;
            }
        }
    }
