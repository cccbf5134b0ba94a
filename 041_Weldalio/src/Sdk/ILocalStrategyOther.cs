/*
 * Declares UI actions for local strategies: opening a save window for a named set of securities,
 * and deleting a group or a block by Guid.
 */
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Sdk
{
    public interface ILocalStrategyOther
    {
        /// <summary>
        /// defs is nullable and optional, like the owner Window of the two delete methods.
        /// </summary>
        void ShowStrategySaveWindow(string blockName, ICollection<Security> securities, ICollection<IDDtos>? defs = null);
        void DeleteGroupWithMessage(Guid groupId, Window? own = null);
        void DeleteBlockWithMessage(Guid blockId, Window? own = null);
    }
}
