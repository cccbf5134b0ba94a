/*
 * Shows the securities of the currently selected local strategy block in an embedded security
 * grid, or a centered hint with an image and text when no block is selected. The selection is read
 * from the shared LocalStrategyManager on every access. Two LocalStrategyEvent notifications drive
 * updates: a block switch swaps the child and reloads the grid, and a securities change resets
 * only the grid's securities. The add, check and remove methods act on the selected strategy
 * block.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.Widgets
{
	/// <summary>
	/// 本地策略勾选界面
	/// </summary>
	internal class LocalStrategyGridWidget : Widget, IBlockStockManageOpen, IBlockStockChangeSetable
	{
		/// <summary>
		/// 显示界面
		/// </summary>
		private Widget SecurityGridWidget { get; set; }
		/// <summary>
		/// 无策略界面
		/// </summary>
		private UIElement NoStrategyContent { get; set; }

		public LocalStrategyGridWidget(ViewableModule parent_module) : base(parent_module)
		{
			// Both children are built once here and then only swapped through Child, so the same
			// grid widget is reused across block changes.
			SecurityGridWidget = CreateStrategyGrid();
			NoStrategyContent = CreateNoStrategyContent();
			// Subscriptions to the singleton are removed on Unloaded and restored on Loaded.
			LocalStrategyEvent.Instanse.SelectedBlockChanged += Instanse_StrategyGridBlockChanged;
			LocalStrategyEvent.Instanse.BlockSecuritiesChanged += Instanse_BlockSecuritiesChanged;
			Loaded += LocalStrategyGridWidget_Loaded;
			Unloaded += LocalStrategyGridWidget_Unloaded;
		}

		private void LocalStrategyGridWidget_Unloaded(object sender, RoutedEventArgs e)
		{
			LocalStrategyEvent.Instanse.SelectedBlockChanged -= Instanse_StrategyGridBlockChanged;
			LocalStrategyEvent.Instanse.BlockSecuritiesChanged -= Instanse_BlockSecuritiesChanged;
		}

		private void Instanse_BlockSecuritiesChanged(Guid blockId)
		{
			// Notifications for other blocks are ignored, so only the selected block's securities
			// are pushed into the grid.
			if (BlockId == blockId)
			{
				SetBlockSecurities(blockId);
			}
		}

		private void LocalStrategyGridWidget_Loaded(object sender, RoutedEventArgs e)
		{
			// Removing before adding keeps each handler attached once, even on the first Loaded
			// right after the constructor subscribed, or if Loaded fires again without an Unloaded
			// in between.
			LocalStrategyEvent.Instanse.SelectedBlockChanged -= Instanse_StrategyGridBlockChanged;
			LocalStrategyEvent.Instanse.BlockSecuritiesChanged -= Instanse_BlockSecuritiesChanged;
			LocalStrategyEvent.Instanse.SelectedBlockChanged += Instanse_StrategyGridBlockChanged;
			LocalStrategyEvent.Instanse.BlockSecuritiesChanged += Instanse_BlockSecuritiesChanged;
			// When no block is selected: picks the first block after Guid.Empty. Setting
			// CurrentBlockId is expected to raise SelectedBlockChanged, which switches the child;
			// with no block left the hint content is shown directly. A block already selected is
			// shown at once.
			if (BlockId == LocalStrategyManager.EmptyId)
			{
				Guid newBlockId = (LocalStrategyManager.Instanse as IStrategyBlockSetable).GetNextBlock(Guid.Empty);
				if (newBlockId != LocalStrategyManager.EmptyId)
				{
					(LocalStrategyManager.Instanse as IStrategyBlockSetable).CurrentBlockId = newBlockId;
				}
				else
				{
					Child = NoStrategyContent;
				}
			}
			else
			{
				SetActiveBlock();
			}
		}

		/// <summary>
		/// 重置显示界面的板块
		/// </summary>
		/// <param name="blockId"></param>
		private void SetBlockSecurities(Guid blockId)
		{
			// This replaces only the grid's securities and leaves its board type and scheme
			// columns as they are, unlike ReloadGridType.
			var securities = (LocalStrategyManager.Instanse as IStrategyBlockSecuritiesSetable).GetSecurities(blockId);
			(SecurityGridWidget as ILocalSecuritiesSettable).OnlySetSecurities(securities);
		}

		/// <summary>
		/// 设置显示方案，方案选择变化
		/// </summary>
		/// <param name="blockId"></param>
		private void Instanse_StrategyGridBlockChanged(Guid blockId)
		{
			SetActiveBlock();
		}

		/// <summary>
		/// 设置勾选信息
		/// </summary>
		private void SetActiveBlock()
		{
			// The selection is read once so that the check and the reload use the same id.
			var blockId = BlockId;
			if (blockId != LocalStrategyManager.EmptyId)
			{
				Child = SecurityGridWidget;
				ReloadGridType(blockId);
			}
			else
			{
				Child = NoStrategyContent;
			}
		}

		private void ReloadGridType(Guid blockId)
		{
			// The body runs later, at ApplicationIdle priority, so the selection may have changed
			// by then. For example, switching to block A and then quickly to B queues two reloads,
			// and only B's gets past the check.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
			{
				if (BlockId != blockId)
				{
					return;
				}
				// Securities are set first; then the grid is reloaded with the local strategy
				// picks board type and the block's schemes, with a "reset" argument.
				SetBlockSecurities(blockId);
				var schemes = (LocalStrategyManager.Instanse as IStrategyBlockSchemeSetable).GetBlockScheme(blockId);
				(SecurityGridWidget as IBoardTypeSettable).ReloadedType(GridIdentity.CreateGridIdentity(GridBoardTypes.CustomLocalStrategyPicksGrid, string.Empty), schemes.ToArray(), "reset");
			}));
		}

		public void OpenBlockStockManage()
		{
			// This widget and Blocks.LocalStrategy are passed to the window; the block methods
			// below act on the selected strategy block.
			Weldalio.Sdk.Helpers.ShowBlockStockAddSecuritesWindow("Common.AddStock", (Window)WeldalioWindow.GetParentWindow(this), this, Blocks.LocalStrategy);
			WeldalioBratenor.Current.SendActionNew(28942, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "自选", "策略板块", "本地策略.添加股票小图标" });
		}

		public override bool isLogicSealMember { get; set; } = true;

		/// <summary>
		/// Market changes and data feed start or stop need no work here.
		/// </summary>
		public override void MarketChanged(string market)
		{
		}

		public override void StartDataFeed()
		{
		}

		public override void StopDataFeed()
		{
		}

		public Guid BlockId
		{
			get
			{
				// The value comes from the shared manager on each read, so widgets reading it see
				// the same selection; EmptyId means no block is selected.
				return (LocalStrategyManager.Instanse as IStrategyBlockSetable).CurrentBlockId;
			}
		}

		/// <summary>
		/// 判断是否在当前板块中
		/// </summary>
		public bool IsInBlock(Core.Block blockid, Core.Security security)
		{
			// Membership is checked against the selected strategy block; with none selected, the
			// result is false and the manager is not asked.
			if (BlockId == LocalStrategyManager.EmptyId)
			{
				return false;
			}
			return (LocalStrategyManager.Instanse as IStrategyBlockSecuritiesSetable).IsInBlock(BlockId, security);
		}
		/// <summary>
		/// 增加股票
		/// </summary>
		public bool AddSecurityToBlock(Core.Block blockid, List<Core.Security> codes)
		{
			// With no block selected, nothing is added and false is returned; otherwise the
			// manager's result is passed back.
			if (BlockId == LocalStrategyManager.EmptyId)
			{
				return false;
			}
			return (LocalStrategyManager.Instanse as IStrategyBlockSecuritiesSetable).AddSecurityToBlock(BlockId, codes);
		}

		/// <summary>
		/// 从板块中删除股票数据
		/// </summary>
		public bool DelBlock(Core.Block blockid, List<Core.Security> codes)
		{
			// With no block selected, nothing is removed and false is returned.
			if (BlockId == LocalStrategyManager.EmptyId)
			{
				return false;
			}
			return (LocalStrategyManager.Instanse as IStrategyBlockSecuritiesSetable).RemoveSecuritiesFromBlock(BlockId, codes);
		}

		private Widget CreateStrategyGrid()
		{
			//显示
			var widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
			(widget as IBoardTypeSettable).SetDefaultFields(QuoteFields.zero, SortOrder.None);
			(widget as IFunctionSettable).weldalio_func = Weldalio.Sdk.ModuleModel.weldalio_function.Firm;
			(widget as IBlockSettable).Block = Blocks.LocalStrategy;
			(widget as IFunctionSettable).weldalio_func = Weldalio.Sdk.ModuleModel.weldalio_function.Article;
			// The grid is bound to the local strategy block and placed in the layout group.
			widget.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout;
			widget.Name = "本地策略";
			(widget as IFunctionSettable).weldalio_func = Weldalio.Sdk.ModuleModel.weldalio_function.Command;
			return widget;
		}

		private UIElement CreateNoStrategyContent()
		{
			// With LastChildFill off, the image and the text keep their own sizes, stack from the
			// top and are centered as a group.
			var panel = new DockPanel() { LastChildFill = false, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
			var image = new Image() { Stretch = Stretch.UniformToFill, Height = 160, Width = 160 };
			var strategyImageSource = CreateNoStrategyBlockImage();
			// If the image can't be loaded, the panel still shows the text.
			if (strategyImageSource != null)
			{
				image.Source = strategyImageSource;
			}
			panel.AddChild(image, Dock.Top);
			var text = new TextBlock() { Width = 160, TextAlignment = TextAlignment.Center };
			UiTextExtension.set_ui_text(text, "BlockStrategy.ImportFromStrategyBlockTips");
			panel.AddChild(text, Dock.Top);
			return panel;
		}

		private BitmapImage CreateNoStrategyBlockImage()
		{
			try
			{
				// The path is relative to the application base directory; a missing file or any
				// exception while loading gives null.
				string imageFile = AppDomain.CurrentDomain.BaseDirectory + "res/selected_home.png";
				if (!File.Exists(imageFile))
				{
					return null;
				}
				return new BitmapImage(new Uri(imageFile));
			}
			catch
			{
				return null;
			}
		}
	}
}
