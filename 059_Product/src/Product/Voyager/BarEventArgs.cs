/*
 * Two plain data holders carry a bar button's command, block, name and extra data from the bars'
 * buttons to whoever handles their RadioChanged delegates.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataModel.Business;
namespace Product.Voyager
{
    public class BarEventArgs : EventArgs
    {
        /// <summary>
        /// These defaults reach listeners whenever a sender fills in only some fields; for example,
        /// the primary bar's right-button click sets only type.
        /// </summary>
        public BlockBarCommand type = BlockBarCommand.BlockChanged;
        public Block block = Blocks.my_favourite;
        public String name = String.Empty;
        public Dictionary<ExtraDataType, Object> extra_data = new Dictionary<ExtraDataType, object>();
    }

    public class BarCommandInfo
    {
        public BarCommandInfo(string name, BlockBarCommand command, Block block)
        {
            this.name = name;
            this.command = command;
            this.block = block;
        }
        public string name;
        public BlockBarCommand command;
        public Block block;
        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public Dictionary<ExtraDataType, Object> extra_data { get; set; }
    }
}
