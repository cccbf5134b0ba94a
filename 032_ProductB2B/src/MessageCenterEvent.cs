/*
 * Declares the message-center event kinds; tab page selection change is the only one.
 */
using System.Windows.Forms;

using System.Collections.Concurrent;

namespace Product.B2B
{	
    public enum MessageCenterEvent
    {
        /// <summary>
        /// Zero, so a default-initialized MessageCenterEvent also equals this value.
        /// </summary>
        TabPageSelectChange = 0
    }
}
