using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Module.StarsSkyPicture;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Blocks = Weldalio.DataModel.Business.Blocks;
using Weldalio.UI.Controls;
using Weldalio.Widgets.StarSkyChart;
using Weldalio.Widgets.StarSkyChart.Dto;

namespace Weldalio.Widgets;

/// <summary>
/// The star-sky widget's constructor: it builds the parts the rest of the widget lays out and fills
/// (the timers, the check boxes and the left column as in the older 071 widget), starts on the axes its combo buttons name, and lays itself out.
/// </summary>
public partial class StarsSkyPictureWidget
{
	public StarsSkyPictureWidget(ViewableModule parent_module) : base(parent_module)
	{
		leftGird = new Grid();
		rightGrid = new Grid();
		innerCanvas = new InnerCanvas();
		outCanvas = new OutCanvas();
		refreshCanvas = new RefeshCanvas();
		innerCanvas.out_canvas = outCanvas;
		outCanvas.inner_canvas = innerCanvas;
		mainPanel = new DockPanel { LastChildFill = true };
		// The operation bar shows the chosen source as it is.
		operationText = "{0}";
		operationTextBlock = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10.0, 0.0, 0.0, 0.0) };
		namecheckBox = new CheckBox { Margin = new Thickness(10.0, 20.0, 0.0, 8.0), IsChecked = true };
		namecheckBox.set_ui_text("StarsSkyPicture.Name");
		axischeckBox = new CheckBox { Margin = new Thickness(10.0, 8.0, 0.0, 8.0), IsChecked = true };
		axischeckBox.set_ui_text("StarsSkyPicture.Axis");
		colorbar = new ColorBar { Visibility = Visibility.Collapsed };
		enemies = new RadarListBox { Visibility = Visibility.Collapsed };
		leftBoder = new Border { Width = 190.0, Margin = new Thickness(1.0), BorderThickness = new Thickness(1.0) };
		LeftColumnWidth = leftBoder.Width;
		myComboxBtn = new WeldalioSvgSecondaryBorderButton { Margin = new Thickness(10.0, 4.0, 10.0, 4.0) };
		xComboxBtn = new WeldalioSvgSecondaryBorderButton();
		yComboxBtn = new WeldalioSvgSecondaryBorderButton();
		colorComboxBtn = new WeldalioSvgSecondaryBorderButton();
		sizeComboxBtn = new WeldalioSvgSecondaryBorderButton();
		setButton = new TransparentButton();
		nameTextBlock = new TextBlock { Margin = new Thickness(10.0, 4.0, 0.0, 4.0) };
		// The fields every request carries: the name, price and rise that the dots' labels and tips show.
		fields = new List<Field> { QuoteFields.security_name, QuoteFields.latest, QuoteFields.rise_percentage, QuoteFields.rise_amount };
		// The block ranking's three entries in their menu order (行业, 概念, 地域): the index block of each kind.
		blockList = new List<Block> { Blocks.hy_index_bk, Blocks.gn_index_bk, Blocks.dy_index_bk };
		// The axes the combo buttons start on: 5-day and 10-day rise, sized by the whole market value.
		xField = (StarSkyMenuType.RisePercentage, new QuoteField(3250));
		yField = (StarSkyMenuType.RisePercentage, new QuoteField(3251));
		sizeField = (StarSkyMenuType.MarketValue, new QuoteField(3541450));
		// The loading view stays up at least 2 seconds; an empty first reply is asked again after 3.
		timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 2) };
		timer.Tick += LoadingTimer_Tick;
		dispatcherTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 3) };
		dispatcherTimer.Tick += RetryRequestTimer_Tick;
		base.Child = CreateDefaultLayout();
	}
}
