/*
 * Holds account fields as strings that all default to empty. It writes them as one XML element and
 * defines value equality over a subset of them.
 */
using System;
using System.Security;

namespace Weldalio.Context.Misc
{
    public class AccountInfo
    {
        /// <summary>
        /// Builds an XML item by plain concatenation, each value escaped for its attribute.
        /// </summary>
        public string GetAccountStringXml()
        {
            // Writes all thirteen properties as attributes in a fixed order.
            // SecurityElement.Escape turns quotes, ampersands and angle brackets into entities, so
            // no value can end its attribute early.
            return "<item account=\"" + SecurityElement.Escape(Account) + "\" accounttype=\"" + SecurityElement.Escape(Accounttype) + "\" cursel=\"" + SecurityElement.Escape(Cursel) + "\" drawsel = \"" + SecurityElement.Escape(Drawsel) + "\" lastsel =\"" + SecurityElement.Escape(Lastsel) + "\" pwd=\"" + SecurityElement.Escape(Pwd) + "\" qsid=\"" + SecurityElement.Escape(Qsid) + "\" qsname=\"" + SecurityElement.Escape(Qsname) + "\" rzrqtype=\"" + SecurityElement.Escape(Rzrqtype) + "\" status=\"" + SecurityElement.Escape(Status) + "\" usekey=\"" + SecurityElement.Escape(Usekey) + "\" username=\"" + SecurityElement.Escape(Username) + "\" yybrid=\"" + SecurityElement.Escape(Yybrid) + "\"/>";
        }

        public override bool Equals(object obj)
        {
            if (obj is AccountInfo)
            {
                AccountInfo account = (AccountInfo)obj;
                // Equality looks only at Account, Usekey, Qsname and Rzrqtype, and the other nine
                // fields may differ; the string comparison is ordinal and case-sensitive.
                return Account == account.Account && Usekey == account.Usekey && Qsname == account.Qsname && Rzrqtype == account.Rzrqtype;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The hash uses three of the four equality fields, so equal objects always hash alike.
            // Two accounts that differ only in Rzrqtype share a hash but are not equal.
            return (Account + ":" + Usekey + ":" + Qsname).GetHashCode();
        }

        public static bool operator ==(AccountInfo left, AccountInfo right)
        {
            // Two nulls give true and exactly one null gives false. Only two non-null operands
            // reach Equals, so no method is called on null.
            if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
            {
                return object.ReferenceEquals(left, null) && object.ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(AccountInfo left, AccountInfo right)
        {
            return !(left == right);
        }

        public string Account { get; set; } = string.Empty;
        public string Accounttype { get; set; } = string.Empty;
        public string Cursel { get; set; } = string.Empty;
        public string Drawsel { get; set; } = string.Empty;
        public string Lastsel { get; set; } = string.Empty;
        public string Pwd { get; set; } = string.Empty;
        public string Qsid { get; set; } = string.Empty;
        public string Qsname { get; set; } = string.Empty;
        public string Rzrqtype { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
        public string Usekey { get; set; } = string.Empty;
        public string Username { get; set; } = string.Empty;
        public string Yybrid { get; set; } = string.Empty;
    }
}
