/*
 * Adds a security-grid context-menu entry that opens the shared BelongsWindow and fills it with a
 * selected security. The selection arrives in two ways. OnNotifyContextMenuOpening stores the last
 * selected security for a click. A BelongsBlock grid event reads the last of
 * DataProvider.SelectedSecurities and then shows the window. A DataProviderChanged event only
 * refreshes the window content, with isExposed false, and does not make the window visible. Both
 * paths end in SetBelongsHeader, which wraps the security in a BelongsConfiguare for
 * BelongsWindow.Current.SetContent and logs any exception instead of passing it on.
 */
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    public class BelongsBlockMenu : MenuItem, IPaintGridMenuItem, IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
    {
        /// <summary>
        /// Starts as Security.BadSecurity, so a click before any menu opening leaves the window
        /// content unchanged.
        /// </summary>
        private Security _selectedSecurity = Security.BadSecurity;
        private string _headerTextKey = "Charting.OwningBlock";
        public string HeaderTextKey
        {
            get
            {
                return _headerTextKey;
            }
            set
            {
                _headerTextKey = value;
                this.SetHeaderText(value);
            }
        }

        public event GridNotifyHostEventHandler NotifyHostEvent;

        public BelongsBlockMenu()
        {
            // Assigning the field back through the property runs SetHeaderText, so the header is
            // set during construction.
            HeaderTextKey = _headerTextKey;
            // These are the event types this component asks the grid to route to
            // OnNotifyCustomizedEvent.
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.BelongsBlock);
            NeededEvents.Add(PaintGridEventType.DataProviderChanged);
            this.Click += new RoutedEventHandler(BelongsBlockMenu_Click);
        }

        private void BelongsBlockMenu_Click(object sender, RoutedEventArgs e)
        {
            ShowBelongWindow();
        }

        public PaintGridComponentType ComponentType => PaintGridComponentType.MenuItem;
		public bool IsNeedReverseNotify{ get; set; }
		public IPaintGridOuterDataProvider DataProvider { get; set; }
		public IPaintGridContainer Containers { get; set; }
        public List<PaintGridEventType> NeededEvents { get; set; }
        public ISecurityGrid SecurityGrid { get; set; }

        public void OnNotifyContextMenuOpening(List<Security> selectedSecurities, Block block)
        {
            // For an empty list LastOrDefault gives null, and SetBelongsHeader then skips the
            // content update.
            _selectedSecurity = selectedSecurities.LastOrDefault();
        }

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            switch (type)
            {
                case PaintGridEventType.DataProviderChanged:
                    // The content is refreshed only while the window reports that it can be
                    // edited.
                    if (DataProvider != null && BelongsWindow.Current.CanEidt())
                    {
                        var selectedSecurity = DataProvider.SelectedSecurities.LastOrDefault();
                        SetBelongsHeader(selectedSecurity, false);
                    }
                    break;
                case PaintGridEventType.BelongsBlock:
                    if (DataProvider != null)
                    {
                        if (DataProvider.SelectedSecurities.Count > 0)
                        {
                            _selectedSecurity = DataProvider.SelectedSecurities.LastOrDefault();
                            ShowBelongWindow();
                        }
                    }
                    break;
            }
        }

        public void RegistComponent()
        {
        }

        public void RemoveComponent()
        {
        }

        private void ShowBelongWindow()
        {
            // The cast needs SecurityGrid to be a Widget. The window is made visible before its
            // content is set.
            LayoutWindow ownerWindow = (SecurityGrid as Widget).GetOwnerWindow();
            BelongsWindow.Current.GetWindow(ownerWindow).Visibility = System.Windows.Visibility.Visible;
			// This call is not awaited, so the content update can finish after the method returns.
			SetBelongsHeader(_selectedSecurity, true);
        }

        public async Task SetBelongsHeader(Security selectedSecurity, bool isExposed)
        {
            try
            {
                // A null security and a bad security both leave the window content as it was.
                if (selectedSecurity != null && !Security.IsNullOrBad(selectedSecurity))
                {
                    BelongsConfiguare configuare = new BelongsConfiguare()
                    {
                        IsExposed = isExposed,
                        securityName = "",
                        security = selectedSecurity
                    };
                    await BelongsWindow.Current.SetContent(configuare);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "SetBelongsHeader.BelongsBlockMenu");
            }
        }
    }
}
