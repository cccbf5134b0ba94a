/*
 * Plain data holder that pairs a Security with a display name, an origin value and a sort
 * position, used as one entry of the board's MainControlList. SortId is overwritten by the sort
 * routines so that entries follow the chip order in the input paragraph.
 */
using Weldalio.Core;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;


namespace Product.B2B
{
    public class TempItemInputBox
    {
        public TempItemInputBox()
        {

        }


        public TempItemInputBox(Security security, string name, IsWhereFrom fromid)
        {
            this.security = security;
            this.name = name;
            this.fromId = fromid;
        }

        /// <summary>
        /// With this constructor, fromId keeps its enum default.
        /// </summary>
        public TempItemInputBox(Security security, string name)
        {
            this.security = security;
            this.name = name;
        }

        /// <summary>
        /// These defaults mean a parameterless instance holds BadSecurity and an empty name until
        /// the properties are set.
        /// </summary>
        private Security security = Security.BadSecurity;
        private string name = string.Empty;
        private IsWhereFrom fromId;
        private int sortId = 0;

        public Security Securityzs
        {
            get { return security; }
            set { security = value; }

        }

        public string Name
        {
            get { return name; }
            set { name = value; }

        }

        public IsWhereFrom FromId
        {
            get { return fromId; }
            set { fromId = value; }
        }

        /// <summary>
        /// Compared as a plain int by the sort delegates, where a lower value comes first.
        /// </summary>
        public int SortId
        {
            get { return sortId; }
            set { sortId = value; }
        }

    }
}
