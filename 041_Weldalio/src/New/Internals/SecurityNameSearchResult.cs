/*
 * One searchable security entry with its upper-cased code and name and the name's initials;
 * entries sort by upper_code through string.CompareTo, which is culture-sensitive.
 */
using Weldalio.Core;
using System;
using Weldalio.Sdk;

namespace Weldalio.New.Internals
{
    public class SecurityNameSearchResult : IComparable<SecurityNameSearchResult>
    {
        public int CompareTo(SecurityNameSearchResult other)
        {
            return this.upper_code.CompareTo(other.upper_code);
        }

        public bool is_full_match=false;

        public Security security = new Security((Market)"", new Code(""));
        public string name_pinyin = String.Empty;
        public string upper_name = String.Empty;
        public string upper_code = String.Empty;
    }
}
