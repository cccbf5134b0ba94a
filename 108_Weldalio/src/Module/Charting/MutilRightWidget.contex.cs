/*
 * Builds a side panel that stacks a title strip, a bid/ask board and a trade-history widget in one
 * DockPanel, and passes one security to both child widgets. CreateDefaultLayout must run before
 * the security setter, because the setter forwards the value to the two child widgets that the
 * layout method creates. The panel is shown only for the listed markets. A size handler picks how
 * many bid/ask rows to show from the widget's height.
 */
namespace Module.Charting
{
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;

public class MutilRightWidget : Widget, ISecuritySettable
{

    /// <summary>
    /// Holds BadSecurity until the setter is first called.
    /// </summary>
    private Security _security = Security.BadSecurity;

    private Widget bidAskWidget;

    private Widget TransactionWidget;

    private DockPanel rightpanel = new DockPanel();

    public Security security
    {
        get
        {
            return _security;
        }
        set
        {
            // Only the panel's visibility depends on the market; the security is still stored and
            // forwarded for every market.
            if(value.Market.IsOneOf(Markets.ShanghaiStockA,Markets.ShanghaiStockB,Markets.ShenzhenStockA,Markets.ShenzhenStockB,Markets.ShanghaiRisk,Markets.ShanghaiFund,Markets.ShenzhenFund,Markets.ShanghaiBond,Markets.ShenzhenBond,Markets.ShanghaiCDR))
            {
                this.rightpanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.rightpanel.Visibility = Visibility.Collapsed;
            }
            // Both child widgets are null until CreateDefaultLayout has run.
            _security = value;
            ((ISecuritySettable)this.bidAskWidget).security = value;
            ((ISecuritySettable)this.TransactionWidget).security = value;
        }
    }
    
    public MutilRightWidget(ViewableModule parent_module) : base(parent_module)
    {
    }

    /// <summary>
    /// The setter discards its value, so this always reads false.
    /// </summary>
    public override bool isLogicSealMember
    {
        set
        {
        }
    	get
    	{
		    return false;
    	}
    }
    
    public override WidgetLayout CreateDefaultLayout()
    {
        WidgetLayout layout = new WidgetLayout();
        DockPanel title = new DockPanel
        {
        	Height = 20
        };
        title.SetBackgroundKey(BrushKeys.Mask);
        DockPanel.SetDock(title, Dock.Top);
        this.rightpanel.Children.Add(title);
        // The board is created by the module host and switched to its "brief" field set.
        bidAskWidget = ModuleHost.GetViewableModule(InternalKeys.BidAskBoard).CreateWidget();
        ((ISetFields)bidAskWidget).SetFields("brief");
        DockPanel.SetDock(bidAskWidget, Dock.Top);
        this.rightpanel.Children.Add(bidAskWidget);
        
        // The container is docked into the panel before the trade widget is placed inside it.
        WidgetContainer container = new WidgetContainer(true);
        TransactionWidget = ModuleHost.GetViewableModule(InternalKeys.TradingHistory).CreateWidget();
        
        DockPanel.SetDock(container, Dock.Top);
        this.rightpanel.Children.Add(container);
        TransactionWidget.BorderThickness = new Thickness(1,1,0,0);
        ((ContentControl)TransactionWidget).SetBorderBrushKey(BrushKeys.Module);
        ((Control)TransactionWidget).SetFontSizeKey(FontKeys.Smaller);
        ((IWidgetModeSetable)this.TransactionWidget).mode = WidgetMode.BriefMode;
        container.SetSingleWidget(TransactionWidget,"Common.Brief","明细",Visibility.Visible);
        TransactionWidget.Width = 196;
        SizeChanged+=(object sender,SizeChangedEventArgs e) => {
            // Two fixed offsets are removed from the new height. Row thresholds are 38 apart: for
            // a new height of 250, 250-63 gives 187, which falls in 155 to 193, so 4 rows are
            // shown.
            double height = e.NewSize.Height - 25 - 38;
            if(height >= 193)
            {
            	((IItemsCountSettable)this.bidAskWidget).ItemsCount = 5;
            	return;
            }
            if(height<193 && height>=155){
            	((IItemsCountSettable)this.bidAskWidget).ItemsCount = 4;
            	return;
            }
            if(height<155 && height>=117){
            	((IItemsCountSettable)this.bidAskWidget).ItemsCount = 3;
            	return;
            }
            if(height<117 && height>=79){
            	((IItemsCountSettable)this.bidAskWidget).ItemsCount = 2;
            	return;
            }
            // Any height under 79, including negative ones, gets a single row.
            if(height<79){
            	((IItemsCountSettable)this.bidAskWidget).ItemsCount = 1;
            }};
        layout.Content = this.rightpanel;
        return layout;
    }
    
    #region Market data
    /// <summary>
    /// Market changes, start and stop of the data feed are no-ops here.
    /// </summary>
    public override void MarketChanged(string market)
    {
    }
    
    #endregion Market data
    
    public override void StartDataFeed()
    {
    }
    
    public override void StopDataFeed()
    {
    }
}
}
