/*
 * Supplies the shared behaviour of security-grid context-menu items. Each time the menu opens, the
 * host passes in the selected securities, the block and whether the click landed in the header
 * area, and the item stores them and shows or collapses itself. A click then runs the subclass's
 * ExecuteActionAsync only when CanExecuteAction passes, and any exception on that path is logged
 * rather than escaping the async void handler. SingleSecurityMenuItem narrows this to one
 * security, preferring one pushed in through SetSecurity over the last one in the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 股票网格菜单项基类
    /// 
    /// 设计原则：
    /// 1. 抽象基类 - 统一的接口和事件处理
    /// 2. 模板方法 - 子类实现特定逻辑
    /// 3. 空值安全 - 处理SelectedSecurities为空的情况
    /// 
    /// 适用范围：
    /// - 股票和合约证券均可使用
    /// - 适用于任何Security类型
    /// - 不限制证券类型
    /// </summary>
    public abstract class BaseSecurityGridMenuItem : MenuItem, IPaintGridMenuItem
    {
        #region Fields

        /// <summary>
        /// Backing value for HeaderTextKey; the property setter is the only place it is written.
        /// </summary>
        private string _headerTextKey;

        #endregion

        #region Protected Properties

        /// <summary>
        /// 当前选中的证券列表
        /// </summary>
        protected List<Security> SelectedSecurities { get; private set; }

        /// <summary>
        /// 当前块
        /// </summary>
        protected Block CurrentBlock { get; private set; }

        /// <summary>
        /// 是否在表头区域
        /// </summary>
        protected bool IsInHeaderArea { get; private set; }

        /// <summary>
        /// 是否只在表头区域显示
        /// </summary>
        protected virtual bool ShowOnlyInHeaderArea => false;

        #endregion

        #region Public Properties

        /// <summary>
        /// 可被外部覆盖的多语言文案Key（建议带完整命名空间）
        /// </summary>
        public virtual string HeaderTextKey
        {
            get => _headerTextKey;
            set
            {
                // The key is stored and then passed to SetHeaderText, so the getter and the
                // displayed header stay in step on every assignment.
                _headerTextKey = value;
                this.SetHeaderText(value);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="headerTextKey">菜单项多语言文本Key</param>
        /// <param name="inputGestureText">快捷键文本</param>
        protected BaseSecurityGridMenuItem(string headerTextKey, string inputGestureText = "")
        {
            // Assigning through the property rather than the field also sets the header text at
            // construction.
            HeaderTextKey = headerTextKey;
            // A null or empty gesture text leaves the MenuItem's InputGestureText unchanged.
            if (!string.IsNullOrEmpty(inputGestureText))
            {
                InputGestureText = inputGestureText;
            }
            // The click handler is attached once here, for the item's lifetime.
            Click += OnMenuItemClick;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 菜单打开时调用 - IPaintGridMenuItem接口实现
        /// </summary>
        /// <param name="selectedSecurities">选中的证券列表</param>
        /// <param name="block">当前块</param>
        /// <param name="isInHeaderArea">是否在表头区域</param>
        public virtual void OnSecurityGridMenuOpening(List<Security>? selectedSecurities, Block block, bool isInHeaderArea)
        {
            // A null selection becomes an empty list, so CanExecuteAction and subclasses can read
            // Count without a null check; with an empty list the base rule skips the click.
            SelectedSecurities = selectedSecurities ?? new List<Security>();
            CurrentBlock = block;
            IsInHeaderArea = isInHeaderArea;

            // 根据区域限制和业务逻辑决定是否显示菜单项
            bool areaCheck = ShowOnlyInHeaderArea ? isInHeaderArea : !isInHeaderArea;
            // With the default ShowOnlyInHeaderArea of false, an opening from the header area
            // gives areaCheck false and collapses the item without calling ShouldShowMenuItem; an
            // opening from a row shows it only if ShouldShowMenuItem returns true.
            Visibility = areaCheck && ShouldShowMenuItem() ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Protected Abstract Methods

        /// <summary>
        /// 判断是否应该显示菜单项（子类实现）
        /// </summary>
        /// <returns>是否显示菜单项</returns>
        protected abstract bool ShouldShowMenuItem();

        /// <summary>
        /// 执行具体的操作（子类实现）
        /// </summary>
        protected abstract System.Threading.Tasks.Task ExecuteActionAsync();

        #endregion

        #region Private Methods

        /// <summary>
        /// 菜单项点击事件处理
        /// </summary>
        private async void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The guard is evaluated at click time against the selection captured at the last
                // menu opening.
                if (!CanExecuteAction())
                    return;

                await ExecuteActionAsync();
            }
            catch (Exception ex)
            {
                // Logged under the concrete subclass name plus the handler name, so each
                // subclass's failures carry its own type name.
                Weldalio.Util.APMLogger.AddQuoteExceptionAndLocal(ex, GetType().Name + ".OnMenuItemClick");
            }
        }

        /// <summary>
        /// 判断是否可以执行操作
        /// </summary>
        protected virtual bool CanExecuteAction()
        {
            // Base rule is at least one selected security; SingleSecurityMenuItem replaces it.
            return SelectedSecurities.Count > 0;
        }

        #endregion
    }

    /// <summary>
    /// 使用单个证券的菜单项基类
    /// </summary>
    public abstract class SingleSecurityMenuItem : BaseSecurityGridMenuItem
    {
        /// <summary>
        /// Security set through SetSecurity; nothing in this class clears it, so it stays in effect
        /// across later menu openings until replaced.
        /// </summary>
        private Security _sec;

        /// <summary>
        /// 当前选中的证券（便捷属性）
        /// </summary>
        protected Security SelectedSecurity => Security.IsNullOrBad(_sec)
                                               ? SelectedSecurities.LastOrDefault()
                                               : _sec;

        /// <summary>
        /// Internal, so only code in this assembly can pin a security ahead of the grid selection.
        /// </summary>
        internal void SetSecurity(Security sec) => _sec = sec;

        protected SingleSecurityMenuItem(string headerTextKey, string inputGestureText = "")
            : base(headerTextKey, inputGestureText)
        {
        }

        /// <summary>
        /// 只针对单个证券，所以限制为单个证券操作
        /// </summary>
        protected override bool CanExecuteAction()
        {
            // With no usable pinned security and an empty selection, LastOrDefault yields null,
            // this returns false and the click does nothing.
            return !Security.IsNullOrBad(SelectedSecurity);
        }
    }
}
