/*
 * Carries block change details. BlockListChanged names a block and an action, and
 * BlockSecuritiesChanged lists the securities added to and removed from one block, with a flag for
 * a full reload.
 */
using System;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 板块变化详情
    /// </summary>
    public class BlockListChanged
    {
        /// <summary>
        /// 板块ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 板块操作类型
        /// </summary>
        public BlockListChangedAction Action { get; set; }
    }
    public class BlockSecuritiesChanged
    {
        public System.Collections.Generic.List<Weldalio.Core.Security> AddSecurities { get; set; } = new System.Collections.Generic.List<Weldalio.Core.Security>();

        /// <summary>
        /// Unlike AddSecurities this list is a public field rather than a property; both start
        /// empty.
        /// </summary>
        public System.Collections.Generic.List<Weldalio.Core.Security> DelSecuriites = new System.Collections.Generic.List<Weldalio.Core.Security>();

        public BlockSecuritiesChanged(int id)
        {
            this.BlockId = id;
        }
        public int BlockId { get; set; }

        public bool ReloadAll { get; set; }
    }


}
