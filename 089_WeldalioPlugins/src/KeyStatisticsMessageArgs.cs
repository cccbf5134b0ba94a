/*
 * Defines the message argument types that plugins pass to one another. Each carries a payload and
 * a Condition delegate, stored on the base message, that decides for each target whether to
 * deliver. The static ConditionCallBack methods are ready-made conditions. Security messages need
 * both ends in docking layouts, a valid security and matching enabled groups. Settings messages go
 * only to visible non-docking targets. Trading-detail messages need matching enabled groups plus a
 * docking rule. Callers pass one of these callbacks, or their own, into the constructor.
 */
using System;

using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk.Controls;

namespace Weldalio.Plugins
{
    internal class KeyStatisticsFieldsArgs : PluginMessageArgs
    {
        public string MarketKey { get; set; }

        /// <summary>
        /// Stores the delivery filter on the base message so it can be evaluated against each
        /// target business.
        /// </summary>
        public KeyStatisticsFieldsArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition) : base(sourceBusiness)
        {
            Condition = condition;
        }
    }

    internal class KeyStatisticsTypeSizeArgs : PluginMessageArgs
    {
        public PrefabComponent.Business.TypeSizes TypeSize { get; set; }

        public KeyStatisticsTypeSizeArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition) : base(sourceBusiness)
        {
            Condition = condition;
        }
    }

    internal class KeyStatisticsDataDirectionArgs : PluginMessageArgs
    {
        public PrefabComponent.Business.DataDirection DataDirection { get; set; }

        public KeyStatisticsDataDirectionArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition) : base(sourceBusiness)
        {
            Condition = condition;
        }
    }
    public class PluginFilterBlockArgs : PluginMessageArgs
    {
        public FilterBlock FilterBlock { get; set; }

        public int ListedDays { get; set; }

        public PluginFilterBlockArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition) : base(sourceBusiness)
        {
            Condition = condition;
        }
    }
    public class PluginSecurityArgs : PluginMessageArgs
    {
        public Security CastSecurity { get; set; }

        public PluginGroupIDs PluginSubGroupID { get; set; }

        public PluginSecurityArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition) : base(sourceBusiness)
        {
            Condition = condition;
        }

        /// <summary>
        /// Returns true only when args is a PluginSecurityArgs that IsBad does not reject, and the
        /// source and target group IDs are both enabled and equal. For example, source Two and
        /// target Two, both enabled, give true, while Two and Three give false.
        /// </summary>
        public static bool ConditionCallBack(PluginMessageArgs args)
        {
            bool result = false;
            if (!(args is PluginSecurityArgs securityArgs) || IsBad(securityArgs))
            {
                return result;
            }

            PluginGroupIDs sourceGroupID = (PluginGroupIDs)args.SourceBusiness.PluginGroupID;
            PluginGroupIDs targetGroupID = (PluginGroupIDs)args.TargetBusiness.PluginGroupID;

            if (sourceGroupID.IsEnabled() && targetGroupID.IsEnabled() && sourceGroupID == targetGroupID)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Same test as ConditionCallBack, except that the sender side comes from the
        /// PluginSubGroupID carried in the message rather than from the source business's own
        /// group. This lets a sub-component address a group other than its host's.
        /// </summary>
        public static bool ConditionPluginSubCallBack(PluginMessageArgs args)
        {
            bool result = false;
            if (!(args is PluginSecurityArgs securityArgs) || IsBad(securityArgs))
            {
                return result;
            }

            PluginGroupIDs sourceGroupID = securityArgs.PluginSubGroupID;
            PluginGroupIDs targetGroupID = (PluginGroupIDs)args.TargetBusiness.PluginGroupID;

            if (sourceGroupID.IsEnabled() && targetGroupID.IsEnabled() && sourceGroupID == targetGroupID)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Rejects the message in three cases: either end is not an ICustomBusiness in a docking
        /// layout, CastSecurity is null or bad, or either docking layout's flags include
        /// DisableCastSecurity.
        /// </summary>
        private static bool IsBad(PluginSecurityArgs args)
        {
            if (!(args.SourceBusiness is ICustomBusiness sourceBusiness)
                || !(args.TargetBusiness is ICustomBusiness targetBusiness)
                || !sourceBusiness.IsDockingLayout
                || !targetBusiness.IsDockingLayout ||
                Security.IsNullOrBad(args.CastSecurity))
            {
                return true;
            }

            var sourceLayoutMark = (DockingLayoutMarks)sourceBusiness.DockingLayout.LayoutFlag;
            var targetLayoutMark = (DockingLayoutMarks)targetBusiness.DockingLayout.LayoutFlag;

            // HasFlag tests a single bit, so a layout that carries other marks alongside
            // DisableCastSecurity is still excluded.
            return sourceLayoutMark.HasFlag(DockingLayoutMarks.DisableCastSecurity) || targetLayoutMark.HasFlag(DockingLayoutMarks.DisableCastSecurity);
        }
    }
    public class PluginSecurityEventArgs : PluginSecurityArgs
    {
        public string PropertyName { get; set; }

        /// <summary>
        /// The condition is passed on to the PluginSecurityArgs constructor, which stores it.
        /// </summary>
        public PluginSecurityEventArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition) : base(sourceBusiness, condition)
        {

        }
    }

    public class PluginSettingsArgs : PluginMessageArgs
    {
        public Plugin.Settings.PluginSettings LatestSettings { get; set; }

        public PluginSettingsArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition) : base(sourceBusiness)
        {
            Condition = condition;
        }

        /// <summary>
        /// Ignores group IDs entirely: it delivers to any ICustomBusiness target that is visible
        /// and not in a docking layout, provided the source is also an ICustomBusiness.
        /// </summary>
        public static bool ConditionCallBack(PluginMessageArgs args)
        {
            bool result = false;
            if (!(args.SourceBusiness is ICustomBusiness sourceBusiness) || !(args.TargetBusiness is ICustomBusiness targetBusiness))
            {
                return result;
            }

            if (!targetBusiness.IsDockingLayout && targetBusiness.IsVisible)
            {
                result = true;
            }

            return result;
        }
    }

    public class PluginTradingDetailArgs : PluginMessageArgs
    {
        public long Time { get; set; }

        public double Price { get; set; }

        public int Volume { get; set; }

        public int Times { get; set; }

        public Security Security { get; set; }

        public Weldalio.Sdk.Plugin.PluginBussinessType BusinessType { get; set; }

        public PluginTradingDetailArgs(IPluginBusiness sourceBusiness, Func<PluginMessageArgs, bool> condition) : base(sourceBusiness)
        {
            Condition = condition;
        }

        public static bool ConditionCallBack(PluginMessageArgs args)
        {
            bool result = false;

            if (!(args.SourceBusiness is ICustomBusiness sourceBusiness) || !(args.TargetBusiness is ICustomBusiness targetBusiness))
            {
                return result;
            }

            PluginGroupIDs sourceGroupID = (PluginGroupIDs)args.SourceBusiness.PluginGroupID;
            PluginGroupIDs targetGroupID = (PluginGroupIDs)args.TargetBusiness.PluginGroupID;

            // Only equal, enabled groups qualify. After that, a docking source reaches any target,
            // while a non-docking source reaches only non-docking targets. For example, a
            // non-docking source sending to a docking target yields false.
            if (sourceGroupID == targetGroupID && sourceGroupID.IsEnabled() && targetGroupID.IsEnabled())
            {
                result = sourceBusiness.IsDockingLayout || !targetBusiness.IsDockingLayout;
            }

            return result;
        }
    }
}
