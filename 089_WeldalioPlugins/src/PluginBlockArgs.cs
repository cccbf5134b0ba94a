/*
 * Plugin message carrying a Block, with a ready-made condition callback that accepts a message
 * only when its block is usable and the source and target businesses share the same enabled plugin
 * group.
 */
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using System;

namespace Weldalio.Plugins
{
    public class PluginBlockArgs : PluginMessageArgs
    {
        public Block CastBlock { get; set; }

        public PluginBlockArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition) : base(sourceBusiness)
        {
            Condition = condition;
        }

        /// <summary>
        /// Its signature matches the constructor's condition parameter. Example: a good block with
        /// source and target in the same enabled group gives true; a different group, a disabled
        /// group, a message that is not PluginBlockArgs, or a null or bad block gives false.
        /// </summary>
        public static bool ConditionCallBack(Weldalio.Plugin.Interface.PluginMessageArgs args)
        {
            bool result = false;
            PluginBlockArgs blockArgs = args as PluginBlockArgs;
            if (blockArgs is null || Core.Block.IsNullOrBad(blockArgs.CastBlock)) return result;

            var sourceGroup = (PluginGroupIDs)args.SourceBusiness.PluginGroupID;
            var targetGroup = (PluginGroupIDs)args.TargetBusiness.PluginGroupID;
            if (sourceGroup.IsEnabled() && targetGroup.IsEnabled() && sourceGroup == targetGroup)
            {
                result = true;
            }
            return result;
        }
    }
}
