/*
 * Keeps price-alert lines on a chart in step with the user's alerts for the current security, and
 * lets the user draw, drag, reprice, retype, delete and lock them. Console events, triggered
 * alerts and chart display settings all lead to RefreshLines on the UI dispatcher. RefreshLines
 * fetches the alert list from the warn manager service, filters it, updates or removes existing
 * lines and then adds lines for the alerts left over. PushData stores the latest price and
 * security name. DrawNewLine and MotifyPrice compare that price with the line's price to choose a
 * GE or LE condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Flight.Base;
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.Sdk.Warn;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using ContextMenu = System.Windows.Controls.ContextMenu;
using FrameworkElement = System.Windows.FrameworkElement;
using Grid = System.Windows.Controls.Grid;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Label = System.Windows.Controls.Label;
using MenuItem = System.Windows.Controls.MenuItem;
using Orientation = System.Windows.Controls.Orientation;
using Panel = System.Windows.Controls.Panel;
using Point = System.Windows.Point;
using Stretch = System.Windows.Media.Stretch;
using StackPanel = System.Windows.Controls.StackPanel;
using UIElement = System.Windows.UIElement;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Visibility = System.Windows.Visibility;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using Weldalio.BusinessModule;

namespace Weldalio.DataVisualization.Component
{
	/// <summary>
	/// 预警线
	/// </summary>
	public class WarnLineManager : BusLineBaseManager
	{
		/// <summary>
		/// Built lazily on the first "编辑价格" click and reused after that; its Closed event is where
		/// a price edit gets committed.
		/// </summary>
		private WeldalioPopupHotKeyControl editWarnPricePop;
		/// <summary>
		/// Price input inside the edit popup, read both by the Enter handler and by MotifyPrice
		/// when the popup closes.
		/// </summary>
		private FlightDoubleOnlyTextBoxSpin _warnPriceBlock;
		/// <summary>
		/// Held as a field so ContextMenu_Opened can hide it each time the menu opens.
		/// </summary>
		private MenuItem _warnTypeItem;

		#region IsAllowMove 属性

		/// <summary>
		/// 是否允许移动
		/// <para>等价于 锁定=false</para> 
		/// </summary>
		public override bool IsAllowMove { get { return !BusinessDrawLineTools.GetInstance().LockWarningLine; } }

		#endregion

		/// <summary>
		/// Latest price set by PushData and NaN until the first push; MotifyPrice ignores edits
		/// while it is NaN.
		/// </summary>
		public double lastest = double.NaN;
		/// <summary>
		/// Security name from the quote fields, replaced by the contract name for DIY arbitrage
		/// markets; passed into each new WarnDataModel.
		/// </summary>
		private string securtyName = string.Empty;

		#region 构造函数

		/// <summary>
		/// Builds the context menu once here; its click handlers act on MenuLine at click time, so
		/// one menu serves every line.
		/// </summary>
		public WarnLineManager(IBussinessLineControler lineControler)
			: base(lineControler)
		{
			DrawCursor = CursorManager.Pen;
			InitContextMenu();
		}

		#endregion

		#region 注册事件 / 注销事件

		public override void RegisterEvent()
		{
			// Detaching first keeps a repeated RegisterEvent call from attaching the event
			// handlers twice.
			UnRegisterEvent();

			AppService.ConsoleEvent.NotifyDrawWarnLine += NotifyDrawWarnLine;
			//预警触发
			AppService.GetService<IWarnManagerService>().ResultTriggered += HandleCloseWarnLine;
			AppService.ConsoleEvent.WarningLineChanged += NotifyReloadWarnLine;
			// Each of these three settings triggers the same full reload through
			// NotifyReloadWarnLine.
			AppService.ConfigAccessor.Subscribe<ChartShowConfig,bool>(s => s.ShowWarningLine, OnShowWarningLineChanged);
			AppService.ConfigAccessor.Subscribe<ChartShowConfig,bool>(s => s.KLineAxisOverTurn, OnShowWarningLineChanged);
			AppService.ConfigAccessor.Subscribe<ChartShowConfig,int>(s => s.KLinePositionSetting, OnShowWarningLineChanged);
		}

		public override void UnRegisterEvent()
		{
			AppService.ConsoleEvent.NotifyDrawWarnLine -= NotifyDrawWarnLine;
			AppService.GetService<IWarnManagerService>().ResultTriggered -= HandleCloseWarnLine;
			AppService.ConsoleEvent.WarningLineChanged -= NotifyReloadWarnLine;
			AppService.ConfigAccessor.Unsubscribe<ChartShowConfig,bool>(s => s.ShowWarningLine, OnShowWarningLineChanged);
			AppService.ConfigAccessor.Unsubscribe<ChartShowConfig,bool>(s => s.KLineAxisOverTurn, OnShowWarningLineChanged);
			AppService.ConfigAccessor.Unsubscribe<ChartShowConfig,int>(s => s.KLinePositionSetting, OnShowWarningLineChanged);
		}

		private void InitContextMenu()
		{
			contextMenu = new ContextMenu();
			contextMenu.Opened += ContextMenu_Opened;

			MenuItem menuItem = new MenuItem();
			menuItem.Header = "编辑价格";
			menuItem.Click += MotifyPriceItem_Click;
			contextMenu.Items.Add(menuItem);

            _warnTypeItem = new MenuItem();
            _warnTypeItem.Header = "预警方式设置";
            _warnTypeItem.Click += WarnTypeItem_Click;
            contextMenu.Items.Add(_warnTypeItem);

            MenuItem deleteItem = new MenuItem();
			deleteItem.Header = "删除";
			deleteItem.Click += DeleteItem_Click;
			contextMenu.Items.Add(deleteItem);

			MenuItem lockItem = new MenuItem();
			lockItem.Header = BusinessDrawLineTools.GetInstance().LockStopLine?"解锁":"锁定";
			lockItem.Click += LockItem_Click;
			// The header is recomputed from LockWarningLine each time the item becomes visible, so
			// it reflects the current lock state whatever was set here.
			lockItem.IsVisibleChanged += LockItem_IsVisibleChanged;
			contextMenu.Items.Add(lockItem);
		}

		#endregion

		#region CallBack


		/// <summary>
		/// Runs when an alert fires; for this security it drops lines whose alert is no longer open
		/// or is currently warning. Being async void, all failures are caught and logged below.
		/// </summary>
		private async void HandleCloseWarnLine(AlertEventArgsDto dto)
		{

			try
			{
				if (_controler.ChartVisible==false)
				{
					return;
				}
				if (security.IsNullOrBad())
				{
					return;
				}

				AlertEventArgs args = dto.ToModel();

				if (!security.Equals(args.security))
				{
					return;
				}

				// A triggered alert of image type StopLoss is ignored here.
				if (args.type == ImageType.StopLoss)
				{
					return;
				}
				List<WarnDataModel> warnList = (await AppService.GetService<IWarnManagerService>()
					.GetWarnDataListAsync(WarnType.StopLoss)).ToModelList();
				foreach (WarnDataModel warn in warnList)
				{
					if (warn.security.Equals(security))
					{

						// Only GE and LE conditions are drawn as lines, the same filter
						// RefreshLines uses.
						if (warn.warn_type == WarnCondType.GE || warn.warn_type == WarnCondType.LE)
						{
							if (warn.WarnStatus != WarnStatus.开启
								|| CompositeControl.WarnControlManager.GetIsWarning(warn))
							{
								WarnLine remove = null;
								foreach (BusBaseLine line in _controler.BusLineList)
								{
									// Lines are matched with == against the ResourceWarnData
									// stored when RefreshLines created them; only the first match
									// is removed.
									if (line is WarnLine && (line as WarnLine).ResourceWarnData == warn)
									{

										remove = line as WarnLine;
										break;
									}
								}
								if (remove!=null)
								{
									RemoveLineFromCanvas(remove);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "WarnLineManager.HandleCloseWarnLine");
			}
			
		}

		#endregion

		#region 重写方法
		public override void RequestLineInfo()
		{
			// Posted to the UI dispatcher because RefreshLines reads and changes the canvas.
			Application.Current.Dispatcher.InvokeAsync(delegate()
			{
				RefreshLines();
			});
		}
		/// <summary>
		/// Reconciles lines in three steps: filter alerts, update or mark existing lines, then add
		/// new ones. E.g. alerts A and B are open and the canvas shows A and C: A is updated in
		/// place and taken out of warnList, C is removed, and B gets a new line.
		/// </summary>
		public override async void RefreshLines()
		{
			try
			{
				if (_controler.ChartVisible==false)
				{
					return;
				}
				if (AppService.ConfigAccessor.Get<ChartShowConfig>().ShowWarningLine == false)
				{

					// With the display switched off, every warning line is cleared and the hidden
					// tip is shown instead.
					_controler.ClearBussinessLineAndStatus(BusLineType.WarnLine, true);
					_controler.ShowVisibleTip("预警线", true);
					return;
				}
				_controler.ShowVisibleTip("预警线", false);
				if (security.IsNullOrBad())
				{
					return;
				}
				//获取匹配数据
				List<WarnDataModel> warnList = new List<WarnDataModel>();
				List<WarnDataModel> warnDataModels = (await AppService.GetService<IWarnManagerService>()
					.GetWarnDataListAsync(WarnType.StopLoss)).ToModelList();
				foreach (WarnDataModel warn in warnDataModels)
				{
					if (warn.security.Equals(security))
					{

						if (warn.warn_type == WarnCondType.GE || warn.warn_type == WarnCondType.LE)
						{
							if (warn.WarnStatus==WarnStatus.开启 
								&& !CompositeControl.WarnControlManager.GetIsWarning(warn))
							{
								warnList.Add(warn);
							}
						}
					}
				}
				// Lines are collected and removed after the loop so BusLineList is not changed
				// while it is being enumerated.
				List<BusBaseLine> needRemove = new List<BusBaseLine>();
				//先删除
				foreach (BusBaseLine line in _controler.BusLineList)
				{
					if (line is WarnLine)
					{
						// Lines still being drawn are left alone; they have no stored source alert
						// yet.
						if (!line.IsDrawing)
						{
							WarnLine warnLine = line as WarnLine;
							WarnDataModel resourceWarn = warnLine.ResourceWarnData;
							// A line being dragged is reset to a copy of its source alert and
							// placed back at the mouse, so the drag continues.
							if (line.IsMoving)
							{
								//不需要移动, 展示源数据即可
								if (warnList.Contains(resourceWarn))
								{
									WarnDataModel editModel = resourceWarn.Copy();
									warnLine.LoadData(editModel);
									Application.Current.Dispatcher.Invoke(() =>
									{
										Point curPos = Mouse.GetPosition(_controler.canvas);
										double value = _controler.GetValuebyMouseY(curPos.Y);
										warnLine.MoveLine(_controler.PlotArea, value, curPos.Y);
									});
									// Taken out of warnList so the add step does not create a
									// second line for it.
									warnList.Remove(resourceWarn);
								}
								else
								{
									//否则要进行更新
									needRemove.Add(warnLine);
								}

							}
							else
							{
								// The fresh list from the service is matched to the line's stored
								// alert with ==, so the match depends on WarnDataModel equality.
								WarnDataModel remoteWarn =
									warnList.Find(r => r == resourceWarn);
								if (remoteWarn!=null)
								{
									double price;
									if (double.TryParse(remoteWarn.value, out price))
									{
										double y = _controler.GetCurMouseYbyValue(price);
										// A negative y means the price does not map into the
										// current plot, so the line is removed rather than drawn.
										if (y >= 0)
										{
											// The line edits its own copy while ResourceWarnData
											// keeps the model used for matching on the next
											// refresh.
											WarnDataModel newData = remoteWarn.Copy();
											warnLine.LoadData(newData);
											warnLine.ResourceWarnData = remoteWarn;
											//net异步, RefreshLines可能在未释放 PlotArea时调用, 导致线数据错误;
											warnLine.UpdateWarnLine(_controler.PlotArea, y);
											warnList.Remove(remoteWarn);
										}
										else
										{
											needRemove.Add(warnLine);
										}
									}
									else
									{
										needRemove.Add(warnLine);
									}
								}
								else
								{
									needRemove.Add(warnLine);
								}
							}
						}
					}
				}
				// Removal runs before the add loop.
				foreach (BusBaseLine line in needRemove)
				{
				   RemoveLineFromCanvas(line); //先remove再addline
				}
				//再添加
				foreach (WarnDataModel warn in warnList)
				{
					// Only alerts whose price maps into the plot (y >= 0) get a new line.
					double y = _controler.GetCurMouseYbyValue(Convert.ToDouble(warn.value));
					if (y >= 0)
					{
						WarnDataModel newData = warn.Copy();
						WarnLine line = new WarnLine(this); //this注意构造函数写相应方法
						line.LoadData(newData); //这是在对line进行赋值, 随后调用updateline去画图
						line.ResourceWarnData = warn;
						AddLineToCanvas(line);
						line.UpdateLineMessage(true, _controler.PlotArea, y);
					}
				}
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "WarnLineManager.RefreshLines");
			}
		}

		/// <summary>
		/// Starts a new line at the mouse's price and turns the warning-line display on if it is
		/// off. It returns false with a tip when the mouse Y gives no price.
		/// </summary>
		public override bool DrawNewLine(object lineInfo)
		{
			if (AppService.ConfigAccessor.Get<ChartShowConfig>().ShowWarningLine == false)
			{
				AppService.ConfigAccessor.SetProperty<ChartShowConfig, bool>(s => s.ShowWarningLine, true);
			}
			var canvas = _controler.canvas;
			Point mousePosition = Mouse.GetPosition(canvas);
			double price = _controler.GetValuebyMouseY(mousePosition.Y);
			if (double.IsNaN(price))
			{
				TippBox.Show(
					"",
					"当前时间不允许进行画线预警操作", canvas, System.Windows.Controls.Primitives.PlacementMode.Top, mousePosition.Y, mousePosition.X
					, TippBoxPosition.Right);
				return false;
			}

			// E.g. lastest 10.0 and mouse price 10.5 gives GE, 9.5 gives LE; an equal price, or
			// lastest still NaN, also gives LE.
			WarnCondType type = lastest < price ? WarnCondType.GE : WarnCondType.LE;
			
            if (security.Market.IsDiyArbitrageMarket())
            {
				var contract = DiyArbitrageContractManager.TryGetDiyArbitrageContract(security);
				this.securtyName = contract.Name ?? this.securtyName;
            }
			WarnDataModel modelTemp = new WarnDataModel(security, securtyName, type, price.ToString()
				, AppService.GetService<IWarnManagerService>().GetLastWarnModelMap());
			WarnLine newLine = new WarnLine(this);
			// IsDrawing keeps RefreshLines and ClearLines from touching the line, and lets
			// UpdateMessage move it with the mouse.
			newLine.IsDrawing = true;
			newLine.LoadData(modelTemp);
			this.AddLineToCanvas(newLine);

			newLine.UpdateLineMessage(false, _controler.PlotArea, mousePosition.Y);
			// A line started outside the plot area stays collapsed.
			if (!_controler.PlotArea.Contains(mousePosition))
			{
				newLine.SetLineVisibility(Visibility.Collapsed);
			}
			return true;
		}
		/// <summary>
		/// Removes settled warning lines and keeps ones being drawn or dragged, unless the display
		/// is switched off, in which case all are removed.
		/// </summary>
		public override void ClearLines()
		{
			List<BusBaseLine> needRemove = new List<BusBaseLine>();
			foreach (BusBaseLine line in _controler.BusLineList)
			{
				if (line is WarnLine)
				{
					//不是绘制也不是拖动
					if (((!line.IsDrawing && !line.IsMoving)
						|| (AppService.ConfigAccessor.Get<ChartShowConfig>().ShowWarningLine == false)))
					{
						needRemove.Add(line);
					}
				}
			}
			foreach (BusBaseLine line in needRemove)
			{
				RemoveLineFromCanvas(line);
			}
		}

		#endregion

		#region 其他方法

		private void NotifyDrawWarnLine()
		{
			_controler.DrawNewLine(BusLineType.WarnLine, null);
		}
		/// <summary>
		/// Public so other code can request a reload; like RequestLineInfo it defers RefreshLines
		/// to the dispatcher.
		/// </summary>
		public void NotifyReloadWarnLine()
		{
			Application.Current.Dispatcher.InvokeAsync(delegate()
			{
				RefreshLines();
			});
		}
		private void OnShowWarningLineChanged()
		{
			NotifyReloadWarnLine();
		}
		/// <summary>
		/// The popup is anchored to the right-clicked line, shifted 400 to the right, and the input
		/// gets focus.
		/// </summary>
		private void MotifyPriceItem_Click(object sender, RoutedEventArgs e)
		{
			if (editWarnPricePop == null)
				MakeEditWarnPricePop();
			editWarnPricePop.PlacementTarget = MenuLine.line;
			editWarnPricePop.HorizontalOffset = 400;
			editWarnPricePop.IsOpen = true;
			_warnPriceBlock.Focus();
		}

        private void WarnTypeItem_Click(object sender, RoutedEventArgs e)
        {
            // Opens the notice-style dialog on the line's alert data, then saves the line as an
            // edit.
            WarnControlManager.SetNoticeStyleDialog((WeldalioWindow)LayoutWindowManager.PrimaryWindow, (MenuLine as WarnLine).warnData);
            MenuLine.OperateData(DataOperateTypes.Edit);
        }
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
		{
			// Takes the line off the chart, then tells its data to delete the alert.
			_controler.RemoveLine(MenuLine);
			MenuLine.OperateData(DataOperateTypes.Remove);
		}
		private void LockItem_Click(object sender, RoutedEventArgs e)
		{
			var drawLineTools = BusinessDrawLineTools.GetInstance();
			// Flips the lock, then raises WarningLineChanged, which this class handles with
			// NotifyReloadWarnLine.
			drawLineTools.LockWarningLine = !drawLineTools.LockWarningLine;
			AppService.ConsoleEvent.InvokeWarningLineChanged();
		}
		private void LockItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				(sender as MenuItem).Header = BusinessDrawLineTools.GetInstance().LockWarningLine ? "解锁" : "锁定";
			}
		}

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Warning-type settings are hidden for cloud markets.
            _warnTypeItem.Visibility = WarnHelper.IsCloudMarket(security.Market) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Builds the price popup: a border icon with a label and a numeric box laid over it.
        /// </summary>
        private void MakeEditWarnPricePop()
		{
			editWarnPricePop = new WeldalioPopupHotKeyControl()
			{
				Width = 152,
				Height = 40,
				AllowsTransparency = true,
			};
			editWarnPricePop.PlacementTarget = MenuLine.line;

			editWarnPricePop.Placement = PlacementMode.Bottom;
			editWarnPricePop.StaysOpen = false;
			var backGround = new Grid();
			backGround.SetBackgroundKey(BrushKeys.Transparent);

			var border = new WeldalioIconConst("DrawingGroup.TradingLayoutBorder")
			{
				Stretch = Stretch.Fill,
				SizePattern = IconSizePattern.Middle,
			};

            StackPanel origin = new StackPanel();
			origin.Orientation = Orientation.Horizontal;
			origin.Width = 152;
			origin.Height = 33;
			origin.VerticalAlignment = VerticalAlignment.Bottom;

			Label labPrice = new Label();
			labPrice.Content = "预警价格";
			labPrice.VerticalAlignment = VerticalAlignment.Center;
			labPrice.Margin = new Thickness(8,0,0,0);
			labPrice.Width = 52;
			labPrice.Height = 17;
			labPrice.VerticalContentAlignment = VerticalAlignment.Center;
			labPrice.HorizontalContentAlignment = HorizontalAlignment.Center;
			labPrice.FontSize = 12;
			_warnPriceBlock = new FlightDoubleOnlyTextBoxSpin()
			{
				MaxLength = 10
			};
			_warnPriceBlock.Margin = new Thickness(0,0,0,0);
			_warnPriceBlock.Width = 80;
			_warnPriceBlock.Height = 25;
			_warnPriceBlock.VerticalAlignment = VerticalAlignment.Center;
			_warnPriceBlock.SupportNegative = true;//开启负数
			_warnPriceBlock.IsShowUpDown=false;  //取消过去的上下键功能
			// Decimal places follow the security's code precision; refreshed on every open as
			// well.
			_warnPriceBlock.MaxDecimalNumber = (int)CodeDecimalHelper.GetCodeDecimal(_security);
			_warnPriceBlock.KeyDownAction += WarnPriceBlock_KeyDownAction;

            origin.Children.Add(labPrice);
			origin.Children.Add(_warnPriceBlock);


			backGround.Children.Add(border);
			backGround.Children.Add(origin);
			editWarnPricePop.Child = backGround;
			editWarnPricePop.PreviewKeyDownAction += EditWarnPricePop_PreviewKeyDownAction;

			// On each open the Tag is cleared so an earlier Esc does not cancel this edit, and the
			// box is filled with the line's current value.
			editWarnPricePop.Opened += (sender, e) =>
				{
					(sender as WeldalioPopupHotKeyControl).Tag = "";
					_warnPriceBlock.Focus();
					_warnPriceBlock.MaxDecimalNumber = (int)CodeDecimalHelper.GetCodeDecimal(_security);
					_warnPriceBlock.Text = (MenuLine as WarnLine).warnData.value;
				};
			// Every close, whether from Enter, Esc or a click outside, goes through MotifyPrice,
			// which tells them apart by Tag.
			editWarnPricePop.Closed += MotifyPrice;
		}

		private void EditWarnPricePop_PreviewKeyDownAction(HotkeyEnum arg1, object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
                ((Popup)sender).Tag = "ESC";
                var popup = ((Popup)sender);
                e.Handled = true;
                popup.StaysOpen = false;
                popup.IsOpen = false;
            }
		}

		void WarnPriceBlock_KeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
		{
			// Space is swallowed so it never reaches the price box.
			if (e.Key == Key.Space)
			{
				e.Handled = true;
			}
			if (e.Key == Key.Enter)
			{

				double price;
				// Enter with empty or non-numeric text leaves the popup open; a valid number
				// closes it, which runs MotifyPrice.
				if (String.IsNullOrWhiteSpace(_warnPriceBlock.Text) || !double.TryParse(_warnPriceBlock.Text, out price))
				{
					return;
				}
				editWarnPricePop.IsOpen = false;
				e.Handled = true;
			}

		}
		/// <summary>
		/// Applies the edited price in the order: invalid text, unchanged price, Esc, no latest
		/// price. Stored "10.50" and typed "10.5" count as changed, because the stored string is
		/// compared with price.ToString(), which gives "10.5".
		/// </summary>
		private void MotifyPrice(object sender, EventArgs e)
		{
			double price;
			if (String.IsNullOrWhiteSpace(_warnPriceBlock.Text) || !double.TryParse(_warnPriceBlock.Text, out price))
			{
				return;
			}
			if ((MenuLine as WarnLine).warnData.value.Equals(price.ToString()))
			{
				return;
			}

			if ((sender as WeldalioPopupHotKeyControl).Tag.ToString() == "ESC")
			{
				return;
			}
			if (double.IsNaN(lastest)) return;

			double vY = _controler.GetCurMouseYbyValue(price);
			// When the new price is visible the line is moved in place. IsMoving is set around the
			// move, and the condition is recomputed, e.g. lastest 20 and price 22 give GE.
			if (vY >= 0)
			{
				// 不脱离出window,则不在列表中删除 仅移动线
				MenuLine.IsMoving = true;
				(MenuLine as WarnLine).MoveLine(_controler.PlotArea, price, vY);
				// movingline中也修正
				(MenuLine as WarnLine).warnData.warn_type = lastest < price ? WarnCondType.GE : WarnCondType.LE;
				MenuLine.IsMoving = false;
			}
			else
			{
				Point curPos = Mouse.GetPosition(_controler.canvas);
				// 脱离出window,则在list中删除
				(MenuLine as WarnLine).warnData.value = price.ToString();
				(MenuLine as WarnLine).warnData.warn_type = lastest < price ? WarnCondType.GE : WarnCondType.LE;
				_controler.RemoveLine(MenuLine);
			}
			// Both branches persist the change as an edit.
			MenuLine.OperateData(DataOperateTypes.Edit);
		}

		#endregion

		#region 其他数据

		/// <summary>
		/// Called on each data push: stores the latest price and security name, then moves any line
		/// being drawn or dragged.
		/// </summary>
		public override void PushData()
		{
			lastest = GetLastest(false, true);
			var data = Controler.DataProvider.CurDataCollection.GetComponentExtFieldData();
			if (data.ContainsKey(QuoteFields.security_name))
			{
				securtyName = data[QuoteFields.security_name].ValueAsString();
			}
			UpdateMessage();
		}
		/// <summary>
		/// Runs synchronously on the dispatcher for each drawing or moving line, moving it to the
		/// mouse's price; the mouse outside the plot area leaves the line where it is.
		/// </summary>
		private void UpdateMessage() //拖动线时提示文本变化
		{
			foreach (BusBaseLine line in _controler.BusLineList)
			{
				if (line is WarnLine)
				{
					if (line.IsMoving || line.IsDrawing)
					{
						Application.Current.Dispatcher.Invoke(() =>
					   {
						   WarnLine warnLine = line as WarnLine;

						   Point drawPos = Mouse.GetPosition(_controler.canvas);
						   if (!_controler.PlotArea.Contains(drawPos))
						   {
							   return;
						   }
						   double value = _controler.GetValuebyMouseY(drawPos.Y);
						   warnLine.MoveLine(_controler.PlotArea, value, drawPos.Y);
					   });
					}
				}
			}
		}
		#endregion
	}
}
