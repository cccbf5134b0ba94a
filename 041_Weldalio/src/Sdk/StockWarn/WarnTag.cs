/*
 * Names a security for a warn tag. Both constructors build a new Security from market and code, so
 * a tag never holds the caller's Security instance.
 */
using Weldalio.Core;
using System;

namespace Weldalio.Sdk.StockWarn {
    public class WarnTag {
        public Security WarnSecurity { get; set; }
        public String Name { get; set; }

        public WarnTag(Security sec, String name) {
            this.WarnSecurity = new Security(sec.Market, sec.Code);
            this.Name = name;
        }

        public WarnTag(WarnTag tag) {
            this.WarnSecurity = new Security(tag.WarnSecurity.Market, tag.WarnSecurity.Code);
            this.Name = tag.Name;
        }
    }
}
