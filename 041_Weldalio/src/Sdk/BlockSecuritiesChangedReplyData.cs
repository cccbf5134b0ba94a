using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A change of one block's securities; ReloadAll asks listeners to read the whole block again.
    /// </summary>
    public class BlockSecuritiesChangedReplyData : ReplyData
    {
        public BlockSecuritiesChangedReplyData(int blockid)
        {
            this.blockid = blockid;
        }

        public int blockid;

        public bool ReloadAll;

        public List<Security> AddSecurities = new List<Security>();

        public List<Security> DelSecuriites = new List<Security>();
    }
}
