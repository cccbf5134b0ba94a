/*
 * Spreads a security change to linked widgets: CastSecurityChanged records the security in
 * Helpers._Security and, unless the layout is a custom business one, collects the
 * ISecuritySettable widgets under ParentModuleGroupObject and sets the security on those in the
 * same CastGroup, then updates the stock-warn controller. When the belongs window can be edited,
 * its content is also refreshed from the last selected security, and faults of that task are only
 * logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.Util;

using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 发送联动，即容器控制软件中所有控件送黑马股。CastSecurityChanged方法是一个事件总线，控制软件中所有能发生额证券改变的行为，
    /// 用于驱动与之关联的控件改变代码。换言之，发送联动的效果通过这个方法实现
    /// 容器控制的联动控件是一些实现了订阅接口的控件 <see cref="ISecuritySettable"/>,通过从容器中筛选对应的控件并赋值，来实现发送联动
    /// </summary>
    public class CastSecurityChangedWrapper
    {
        /// <summary>
        /// Widgets receive a cast only when their CastGroup equals this one, and NoGroup turns
        /// casting off entirely.
        /// </summary>
        public WidgetGroup CastGroup { get; set; }
        protected WidgetGroup SecondCastGroup { get; set; } = WidgetGroups.Standalone;
        /// <summary>
        /// 根布局对象的DependencyObject,通常为Group控件
        /// </summary>
        public DependencyObject ParentModuleGroupObject;
        /// <summary>
        /// 发送联动，异动信息的行为管理
        /// </summary>
        /// <param name="security">触发事件的证券</param>
        /// <param name="IsCustomBusiness">要做特殊处理的业务布局</param>
        public void CastSecurityChanged(Security security, bool IsCustomBusiness, IReadOnlyCollection<Security> SelectedSecurities)
        {
            //发送联动兼容处理
            Helpers._Security = security;

            // 引入自定义布局 只需要过滤掉自定义布局 后续控件递归方式即可切换 
            // 如果是业务布局则过滤掉，取消递归方式
            if (!IsCustomBusiness)
            {
                var settigs = ParentModuleGroupObject.FindLogicWigetChildren<ISecuritySettable>();
                this.CastSercurityInternal(settigs, security);
                WarnController.Instance.Security = security;
            }

            // The header update is not awaited; a faulted task is logged through the continuation,
            // and a successful one has no continuation.
            if (BelongsWindow.Current.CanEidt()) 
                SetBelongsHeader(false, SelectedSecurities).ContinueWith(
                    t => Weldalio.Core.Protocols.Logger.Error(t.Exception.ToString()),
                    TaskContinuationOptions.OnlyOnFaulted);
        }
        private static async Task SetBelongsHeader(bool isExpose, IReadOnlyCollection<Security> SelectedSecurities)
        {
            if (SelectedSecurities.Count >= 1)
            {
                // Uses the last selected security, unlike the table actions that take the first,
                // with IsExposed false as passed from CastSecurityChanged.
                var sec = SelectedSecurities.LastOrDefault();
                if (sec != null && !Security.IsNullOrBad(sec))
                    await BelongsWindow.Current.setContent(
                        new BelongsConfiguare()
                        {
                            IsExposed = isExpose,
                            securityName = "",
                            security = sec,
                        }
                    );
            }
        }

        /// <summary>
        /// 将同组的控件设置为目标证券
        /// </summary>
        /// <param name="securitySettables">容器中所有的可订阅联动的控件组</param>
        /// <param name="security">容器中目标证券</param>
        public void CastSercurityInternal(IEnumerable<ISecuritySettable> securitySettables, Security security)
        {
            // 兼容异动信息"5-异动信息"，切换证券后与联动板块没有显示隔离
            if (CastGroup == WidgetGroups.NoGroup) return;
            foreach (var securitySettable in securitySettables)
            {
                // Widgets that are not IGroupable, Active_News widgets and widgets of another
                // group are skipped, so only same-group widgets change security.
                if (!(securitySettable is IGroupable)) continue;
                if (securitySettable is Widget widget && widget.CastGroupType == WidgetGroupType.Active_News) continue;
                var item = (securitySettable as IGroupable);
                if (item.CastGroup != CastGroup) continue;
                // Skips the wrapper itself should it appear in the list.
                if (item == this) continue;
                securitySettable.Security = security;
                Helpers._Security = security;
            }
        }

    }
}
