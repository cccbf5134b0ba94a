/*
 * Widget that hosts a HeapGridLayout as its child and forwards security, field key, header
 * visibility and trade-interface properties to it. Starting the data feed only refreshes the
 * layout's title text, while stopping the feed and market changes do nothing. Closing the main
 * window disposes the shared StatusBoardXmlLoader instance.
 */
using Weldalio.Core;
using System;
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using Weldalio.Widgets.NewFieldGrid;
using Weldalio.Common;

namespace Weldalio.Widgets
{
    public class NewWatchWidget : Widget, ISecuritySettable, ISetFields, ISetHeaderVisibility, ITradeInterface
    {
        Security _security = Security.BadSecurity;
        HeapGridLayout heapGridLayout;
        public NewWatchWidget(ViewableModule parent) : base(parent)
        {
            heapGridLayout = new HeapGridLayout();
            this.Child = heapGridLayout;

            Window mainWindow = Application.Current.MainWindow;
            if (mainWindow != null)
            {
                // The handler is static, so every instance passes an equal delegate; removing
                // before adding keeps a single subscription however many widgets are built.
                mainWindow.Closed -= Window_Closed;
                mainWindow.Closed += Window_Closed;
            }
        }

        private static void Window_Closed(object sender, EventArgs e)
        {
            StatusBoardXmlLoader.StatusBoardInstance.Dispose();
        }

        public Security Security { get => _security; set { _security = value; heapGridLayout.Security = _security; } }

        /// <summary>
        /// Always reports false and ignores assignments.
        /// </summary>
        public override bool isLogicSealMember
        {
            get => false;
            set { }
        }

        public Visibility HeaderVisibility
        {
            get => (heapGridLayout as ISetHeaderVisibility).HeaderVisibility;
            set => (heapGridLayout as ISetHeaderVisibility).HeaderVisibility = value;
        }
        public bool IsDataFromSuperTradeCache
        {
            get => (heapGridLayout as ITradeInterface).IsDataFromSuperTradeCache;
            set => (heapGridLayout as ITradeInterface).IsDataFromSuperTradeCache = value;
        }

        public DateTime CurTime
        {
            get => (heapGridLayout as ITradeInterface).CurTime;
            set => (heapGridLayout as ITradeInterface).CurTime = value;
        }

        public override void MarketChanged(string market) { }

        /// <summary>
        /// UpdateTitleBarText reads the layout's title bar, so that bar must exist before the feed
        /// is started.
        /// </summary>
        public override void StartDataFeed()
        {
            heapGridLayout.UpdateTitleBarText();
        }

        public override void StopDataFeed() { }

        public void SetFields(string Key)
        {
            (heapGridLayout as ISetFields).SetFields(Key);
        }
    }
}
