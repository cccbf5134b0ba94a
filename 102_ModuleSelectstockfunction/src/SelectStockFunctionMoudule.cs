/*
 * Exposes a MEF-exported module whose widget shows one button in a dock panel. Clicking it sends a
 * block server request through the current data service provider. The completion callback
 * registers the sender with a timer singleton and reads the response's _data field. The widget's
 * layout returns the panel built in its constructor. The market and data-feed overrides do
 * nothing.
 */
using System.Runtime.CompilerServices;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;


namespace Module.Select_stock_function
{
    public class SelectStockFunctionWidget : Widget
    {
        /// <summary>
        /// Built once per widget; the constructor fills it and CreateDefaultLayout returns this
        /// same instance.
        /// </summary>
        private DockPanel _panel = new DockPanel();


        public SelectStockFunctionWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            var btn = new Button();
            UiTextExtension.set_ui_text(btn, "Select_stock_function.Start");
            _panel.Children.Add(btn);

            btn.Click += (sender, e) =>
            {
                BlockServerRequestReleatedBlockIdArgs args = new BlockServerRequestReleatedBlockIdArgs("E", BlockServerFuncType.ActiveFetchInitOptional);
                DataService.Current.Provider.SendRequest(args).DoneUI((sender1, e1) =>
                {
                    GC_Timer_Instance.GetInstance().AddNewRequest(sender1);

                    // Bound at run time through dynamic, so a response without a _data member
                    // throws only here.
                    string mes = ((dynamic)e1)._data;
                });
            };
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout
            {
                Content = _panel,
            };
        }
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }


    /// <summary>
    /// Lets MEF composition find this module as a ViewableModule.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class SelectStockFunctionModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.SelectStockFunction; }
        }

        /// <summary>
        /// Each call builds a new widget with this module as its parent.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new SelectStockFunctionWidget(this);
        }
        public SelectStockFunctionModule()
            : base()
        {
        }

    }
}
