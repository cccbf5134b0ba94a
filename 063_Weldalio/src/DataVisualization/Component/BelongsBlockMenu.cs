/*
 * Adds a grid context-menu entry that opens the owning-block window for a security and keeps that
 * window's content in step with the grid selection. Clicking the entry, or receiving an
 * IncomeMenuItem event, makes the window visible next to the grid's owner window and loads the
 * security with isExposed true. A SelectedSecuritiesChanged event only reloads the content, with
 * isExposed false, when the window's CanEidt returns true. Failures on either path are logged, not
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Util;

namespace Weldalio.DataVisualization.Component
{
    public class BelongsBlockMenu : SingleSecurityMenuItem, IPaintGridFunction
    {
        public event GridNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// Returns the default value of PaintGridComponentType rather than a named member.
        /// </summary>
        public PaintGridComponentType ComponentType => default;

        public bool IsNeedReverseNotify { get; set; }

        public IPaintGridOuterDataProvider DataProvider { get; set; }

        public IPaintGridContainer Containers { get; set; }

        public List<PaintGridEventType> NeededEvents { get; set; }

        public ISecurityGrid SecurityGrid { get; set; }

        public BelongsBlockMenu()
            : base("Charting.OwningBlock", "")
        {
            // These are the two event types that OnNotifyCustomizedEvent acts on; any other type
            // falls through its switch and is ignored.
            NeededEvents = new List<PaintGridEventType>
            {
                PaintGridEventType.IncomeMenuItem,
                PaintGridEventType.SelectedSecuritiesChanged
            };
        }

        protected override bool ShouldShowMenuItem()
        {
            return !Security.IsNullOrBad(SelectedSecurity);
        }

        protected override async Task ExecuteActionAsync()
        {
            ShowBelongsWindow();
            await Task.CompletedTask;
        }

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            switch (type)
            {
                case PaintGridEventType.SelectedSecuritiesChanged:
                    HandleSelectedSecuritiesChanged();
                    break;
                case PaintGridEventType.IncomeMenuItem:
                    HandleSetBelongBlock();
                    break;
            }
        }

        private void HandleSelectedSecuritiesChanged()
        {
            // The `is true` pattern turns a null provider or a null selection list into false, so
            // the body runs only when at least one security is selected.
            var any = DataProvider?.SelectedSecurities?.Any() is true;
            if (any && BelongsWindow.Current.CanEidt())
            {
                //此时应该正好展开“所属板块”头
                var onlySec = DataProvider.SelectedSecurities.LastOrDefault();
                // The last selected security is used, and isExposed is false, so the content is
                // refreshed without being expanded; any failure is logged inside
                // SetBelongsHeaderAsync.
                SetBelongsHeaderAsync(onlySec, false);
            }
        }

        private void HandleSetBelongBlock()
        {
            var any = DataProvider?.SelectedSecurities?.Any() is true;
            if (any)
            {
                // When several securities are selected, only the last one is shown.
                ShowBelongsWindow(DataProvider.SelectedSecurities.LastOrDefault());
            }
        }

        private void ShowBelongsWindow(Security security = null)
        {
            try
            {
                // The owner window is found through SecurityGrid as a Widget; if SecurityGrid is
                // unset or is not a Widget, the method returns without showing anything.
                var layoutWindow = (SecurityGrid as Widget)?.GetOwnerWindow();
                if (layoutWindow == null)
                    return;

                ((UIElement)BelongsWindow.Current.getWindow(layoutWindow)).Visibility = Visibility.Visible;
                // Falls back to SelectedSecurity when no security was passed, which is what
                // happens when the menu entry itself is clicked through ExecuteActionAsync.
                SetBelongsHeaderAsync(security ?? SelectedSecurity, true);
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, $"{GetType().Name}.ShowBelongsWindow", "");
            }
        }

        private async Task SetBelongsHeaderAsync(Security selectedSecurity, bool isExposed)
        {
            try
            {
                // A null or bad security leaves the window content untouched.
                if (!Security.IsNullOrBad(selectedSecurity))
                {
                    // securityName is left empty, and the window receives the security object
                    // itself.
                    var belongsConfiguare = new BelongsConfiguare
                    {
                        IsExposed = isExposed,
                        securityName = string.Empty,
                        security = selectedSecurity
                    };
                    await BelongsWindow.Current.setContent(belongsConfiguare);
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, $"{GetType().Name}.SetBelongsHeaderAsync", "");
            }
        }

        public void RemoveComponent()
        {
        }
    }
}
