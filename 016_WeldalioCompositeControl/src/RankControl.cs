/*
 * Shows a scrollable page of order-queue volumes for a security at one price. SetInfo fetches the
 * queue over HTTP, parses the integers in its "ordersque" array into ListData and resets the page.
 * UpdateValue then fills the 60 VolumePanle cells starting from a scroll offset.
 * WeldalioScrollBarManger holds that offset and the data count; its properties are bound to the
 * vertical scroll bar, so wheel turns and scroll-bar drags both lead to ValueChanged and a redraw.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using Weldalio.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Newtonsoft.Json.Linq;
using Weldalio.Core;

namespace Weldalio.CompositeControl
{
	public class RankControl : UserControl
	{
		private RoutedEventHandler SetPositionHandler;
		private WindowCaptionBar Bar = new WindowCaptionBar("RankControl");
		private WrapPanel MainPanel = new WrapPanel() { Orientation = Orientation.Horizontal };
		private ScrollBar _ScrollBar = new ScrollBar();
		private WeldalioScrollBarManger _Manger = new WeldalioScrollBarManger();
		private Label InfoLab = new Label();
		private Label PriceLab = new Label();
		/// <summary>
		/// Five cells of width 50 per row make MainPanel 250 wide, so the 60 cells wrap into 12
		/// rows.
		/// </summary>
		private int MaxCount = 5; double UintWith = 50;
		private int AllCount = 60;
		private List<VolumePanle> ListPanles = new List<VolumePanle>();
		private List<long> ListData = new List<long>();
		private static string Url = "http://order-queue.example:8081";
		private string ColorKey = BrushKeys.Red3;
		private double price = 0;
		private double RankWidth = 200;
		public RankControl(RoutedEventHandler handler)
		{
			SetPositionHandler = handler;
			MainPanel.Width = MaxCount * UintWith;
			Bar.SystemButtons.MinimizeButton.Visibility = Visibility.Collapsed;
			Bar.SystemButtons.MaximizeButton.Visibility = Visibility.Collapsed;
			DockPanel dock = new DockPanel();
			DockPanel TitlePanel = new DockPanel();
			TitlePanel.AddChild(InfoLab, Dock.Left);
			TitlePanel.AddChild(PriceLab, Dock.Left);
			Bar.SetContent(TitlePanel);
			DockPanel inside = new DockPanel() { Margin = new Thickness(0, 0, 0, 0) };
			inside.AddChild(_ScrollBar, Dock.Right);
			inside.AddChild(MainPanel, Dock.Right);
			dock.AddChild(Bar, Dock.Top);
			dock.AddChild(inside, Dock.Top);
			_ScrollBar.DataContext = _Manger;
			_ScrollBar.Orientation = Orientation.Vertical;
			// One scroll step, like one wheel notch, moves a whole page of AllCount entries.
			_ScrollBar.SmallChange = AllCount;
			// The binding paths must match the lowercase property names on WeldalioScrollBarManger.
			// A mismatch fails silently.
			Binding hidden_binding = new Binding("visibility");
			_ScrollBar.SetBinding(ScrollBar.VisibilityProperty, hidden_binding);
			Binding value_binding = new Binding("value") { Mode = BindingMode.TwoWay };
			_ScrollBar.SetBinding(ScrollBar.ValueProperty, value_binding);
			Binding viewport_binding = new Binding("viewport_size");
			_ScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, viewport_binding);
			Binding maximum_binding = new Binding("maximum");
			_ScrollBar.SetBinding(ScrollBar.MaximumProperty, maximum_binding);

			// The offset from the scroll bar is truncated to an int and used as the index of the
			// first entry shown.
			_ScrollBar.ValueChanged += (sender, e) =>
			{
				int begin = (int)e.NewValue;
				UpdateValue(begin);
			};

			Bar.PreviewMouseDoubleClick += (sender, e) => { e.Handled = true; };

			// With a 60-entry viewport, the bound maximum becomes the data count minus 60, and the
			// bar stays hidden until there are more than 60 entries.
			_Manger.viewport_size = AllCount;
			for (int i = 0; i < AllCount; ++i)
			{
				var panle = new VolumePanle();
				ListPanles.Add(panle);
				MainPanel.Children.Add(panle);
			}
			this.PreviewMouseWheel += (sender, e) =>
			{
				if (!_ScrollBar.IsVisible)
					return;

				if (e.Delta >= 0)
				{
					// Changing the manager's value raises PropertyChanged; the two-way binding
					// then moves the scroll bar, and its ValueChanged handler redraws. The setter
					// clamps the value, so scrolling past either end stops there.
					_Manger.value -= AllCount;
				}
				else
				{
					_Manger.value += AllCount;
				}
			};
			UserControlExtension.SetBackgroundKey(this, BrushKeys.F2);
			Height = 354;
			Content = dock;
		}
		public async void SetInfo(Security security, string info, double price, string titleforground, string BigDefualt)
		{
			ColorKey = BigDefualt;
			InfoLab.Content = " " + info;
			PriceLab.Content = "  " + price.ToString("F2");
			ContentControlExtension.SetForegroundKey(PriceLab, titleforground);
			// The query carries the security code and the price formatted to two decimals.
			string result = await HttpHelper.HttpGetStringAsync(string.Format("{0}/ordersque?market=33&code={1}&price={2}", Url, security.Code.ToString(), price.ToString("F2")));
			ListData.Clear();
			// An empty response leaves ListData empty and clears the cells.
			if (string.IsNullOrEmpty(result))
			{
				Dispatcher.Invoke(() =>
				{
					_Manger.maximum = ListData.Count;
					UpdateValue(0);
				});
				return;
			}

			// ListData was just cleared, so this sets the maximum to zero before parsing.
			_Manger.maximum = ListData.Count;

			try
			{
				JObject token = JsonHelper.GetJObjectByString(result);
				// A response without an "ordersque" member leaves the cells empty, resets the
				// offset and still notifies SetPositionHandler.
				var item = token["ordersque"];
				if (item == null)
				{
					Dispatcher.Invoke(() =>
					{
						_Manger.value = 0;
						UpdateValue(0);
						if (SetPositionHandler != null)
						{

							SetPositionHandler(this, new RoutedEventArgs());
						}
					});
					return;
				}

				foreach (var one in item.Children())
				{
					long num;
					// Entries that do not parse as Int64 are skipped, so the count covers only
					// numeric entries.
					if (Int64.TryParse(one.ToString(), out num))
					{
						ListData.Add(num);
					}
				}

				Dispatcher.Invoke(() =>
					{
						// The count is set before the value is reset to zero and the first page is
						// drawn, so the value setter clamps against the new range.
						_Manger.maximum = ListData.Count;
						_Manger.value = 0;
						UpdateValue(0);
						if (SetPositionHandler != null)
						{
							SetPositionHandler(this, new RoutedEventArgs());
						}

					});
			}
			catch
			{

			}

		}
		/// <summary>
		/// Draws up to AllCount entries starting at begin and hides every cell left over. For 150
		/// entries and begin 120, count is min(60, 30) = 30, so cells 0 to 29 show entries 120 to
		/// 149 and cells 30 to 59 are cleared. A negative begin returns without change; a begin
		/// past the data makes count negative and clears every cell.
		/// </summary>
		private void UpdateValue(int begin)
		{
			try
			{
				if (begin < 0) return;
				int count = Math.Min(AllCount, _Manger.actual_maximum - begin);
				int i = 0;
				for (; i < count; ++i)
				{
					int xx = i + begin;
					if (xx >= _Manger.actual_maximum)
					{
						break;
					}
					ListPanles[i].SetValue(ListData[xx], ColorKey);
				}
				for (; i < AllCount; ++i)
				{
					ListPanles[i].ClearValue();
				}
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
		}

	}
	/// <summary>
	/// Scroll state for RankControl, whose lowercase property names serve as the binding paths.
	/// _maximum is the raw entry count, while maximum exposes only the scrollable span.
	/// </summary>
	public class WeldalioScrollBarManger : DependencyObject, System.ComponentModel.INotifyPropertyChanged
	{
		public Visibility visibility
		{
			get
			{
				// Compares the raw count with the viewport: 40 entries against a 60-entry viewport
				// collapse the bar, while 61 show it.
				if (_maximum <= viewport_size)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		private double _value;
		public double value
		{
			get
			{
				return _value;
			}
			set
			{
				// Keeps the value between 0 and the scrollable span; with 150 entries and a
				// 60-entry viewport, setting 200 stores 90.
				_value = Math.Max(0, Math.Min(value, this.maximum));
				OnPropertyChanged("value");
			}
		}
		private double _viewport_size;
		public double viewport_size
		{
			get
			{
				return _viewport_size;
			}
			set
			{
				_viewport_size = value;
				// Reassigning value reapplies the clamp against the new range and notifies the
				// bindings.
				this.value = this.value;
				OnPropertyChanged("viewport_size");
				OnPropertyChanged("maximum");
				OnPropertyChanged("visibility");
				OnPropertyChanged("value");
			}
		}

		private double _maximum;
		public double maximum
		{
			get
			{
				// For 150 entries and a 60-entry viewport this returns 90, the largest first-entry
				// offset that still fills a page; with 60 or fewer entries it is 0.
				return Math.Max(_maximum - viewport_size, 0);
			}
			set
			{
				_maximum = value;
				this.value = this.value;
				OnPropertyChanged("maximum");
				OnPropertyChanged("visibility");
				OnPropertyChanged("value");
			}
		}
		public int actual_maximum
		{
			get
			{
				return (int)_maximum;
			}
		}

		/// <summary>
		/// Moves the value by v and returns how far it really moved after clamping, which is less
		/// than v at an end; prior does the same backwards and returns a negative distance.
		/// </summary>
		public int next(int v)
		{
			double original_value = value;
			this.value += v;
			return (int)(this.value - original_value);
		}
		public int prior(int v)
		{
			double original_value = value;
			this.value -= v;
			return (int)(this.value - original_value);
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
	public class VolumePanle : UserControl
	{
		private TextBlock Block = new TextBlock()
		{
			Width = 50,
			TextAlignment = TextAlignment.Right,
			Padding = new Thickness(0, 3, 10, 3)
		};

		private Border border = new Border() { BorderThickness = new Thickness(0, 0, 0, 1) };

		public VolumePanle()
		{
			border.Child = Block;
			BorderExtension.SetBorderBrushKey(border, BrushKeys.F2);
			Visibility = Visibility.Hidden;
			Content = border;
		}

		/// <summary>
		/// Keeps the low 24 bits of volume and divides by 100, rounding half to even, so 12345
		/// shows 123 and 250 shows 2. The background takes the BigDefualt colour only when bit
		/// 0x08000000 is set, and the text is DataRise when BigDefualt is Red3, otherwise DataFall.
		/// </summary>
		public void SetValue(long volume, string BigDefualt)
		{
			var ForegroundKey = BigDefualt == BrushKeys.Red3 ?
				BrushKeys.DataRise : BrushKeys.DataFall;
			string BackgroundKey = BrushKeys.Transparent;
			long num = volume & 0X00FFFFFF;
			if ((volume & 0x08000000) > 0)
			{
				BackgroundKey = BigDefualt;
			}
			Block.Text = Math.Round((double)num / 100).ToString("F0");
			BorderExtension.SetBackgroundKey(border, BackgroundKey);
			TextBlockExtension.SetForegroundKey(Block, ForegroundKey);
			Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Hidden, unlike Collapsed, keeps the cell's space, so the wrap layout does not shift when
		/// a page is short.
		/// </summary>
		public void ClearValue()
		{
			Block.Text = "";
			BorderExtension.SetBackgroundKey(border, BrushKeys.Transparent);
			Visibility = Visibility.Hidden;
		}
	}
}
