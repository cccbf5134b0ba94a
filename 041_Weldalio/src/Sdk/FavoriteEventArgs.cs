using System;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A command of the self-stock page's block bar (BarEventHandler) and the block it names.
    /// </summary>
    public class FavoriteEventArgs : EventArgs
    {
        public FavoriteCommand type;

        /// <summary>
        /// The self-stock block unless set (a button's command names no block), as the
        /// product's bar (Product.Voyager's FavoriteEventArgs) has it.
        /// </summary>
        public Block block = Blocks.my_favourite;

        /// <summary>
        /// The block is shown again because the cloud's header schemes were updated (FavoriteBlockMTPlugin).
        /// </summary>
        public bool IsCloudUpdateEvent;
    }
}
