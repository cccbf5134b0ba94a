/*
 * Defines chart data holders and a small settings control. SeriesPointItem is one timestamped set
 * of values with optional colour and text, and SeriesListPoint groups such points into a named
 * series with line style and bounds. SuperTransSettings lays out a security search box, a label,
 * an amount ComboBox and a unit label on one centered row. Picking an amount updates Money, the
 * security setter forwards changes to the search box, and Start pushes the current security into
 * it.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
namespace Weldalio.Sdk
{
	public class SeriesPointItem
	{
		public DateTime time;

		public List<double> ListData = new List<double>();

		public List<double> ListOtherData = new List<double>();

		public string Color = "";

		public string Text = "";

		public SeriesPointItem(DateTime ti, List<double> list)
		{
			this.time = ti;
			// The caller's list is stored by reference, replacing the initializer's empty list, so
			// later changes to that list show up in this point.
			this.ListData = list;
		}

		public SeriesPointItem(DateTime ti, List<double> list, string Co)
		{
			this.time = ti;
			this.ListData = list;
			this.Color = Co;
		}

		public SeriesPointItem(DateTime ti, List<double> list, string te, string Co)
		{
			this.time = ti;
			this.ListData = list;
			this.Color = Co;
			this.Text = te;
		}
	}
	public class SeriesListPoint
	{
		public string name;

		public List<SeriesPointItem> ListData = new List<SeriesPointItem>();

		public LineType type;

		public System.Windows.Media.Color color;

		public Color_Schemes schemes;

		public int width = 1;

		public bool IsShow = true;

		/// <summary>
		/// These bounds start as NaN, which compares false against every number, itself included.
		/// </summary>
		public double low = double.NaN;

		public double high = double.NaN;

		public double ya_high = double.NaN;
	}
	public class UiStandard
	{
		public UiStandard()
		{
		}
	}
	public class SuperTransSettings : UserControl
	{
		private SecuritySearch tb_security = new SecuritySearch
		{
			Width = 123.0,
			VerticalContentAlignment = VerticalAlignment.Center,
			Height = 24.0
		};

		private ComboBox tb_money;

		private double money = 30.0;

		private Security _security = Security.bad_value;

		public Security security
		{
			get
			{
				return this._security;
			}
			set
			{
				// Assigning the same security again returns early, so the search box is touched
				// only on a real change.
				if (this._security == value)
				{
					return;
				}
				this._security = value;
				this.tb_security.current_security = value;
			}
		}

		public double Money
		{
			get
			{
				return this.money;
			}
		}

		public SuperTransSettings()
		{
			// Runs first because tb_money stays null until MakeMoneyCombo builds it, and it is
			// added to the panel below.
			this.MakeMoneyCombo();
			DockPanel dockPanel = new DockPanel
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Center
			};
			TextBlock child = new TextBlock
			{
				Text = "单笔金额大于",
				Margin = new Thickness(20.0, 0.0, 0.0, 0.0)
			};
			TextBlock child2 = new TextBlock
			{
				Margin = new Thickness(8.0, 0.0, 0.0, 0.0),
				Text = "万元"
			};
			// Every child docks left, so they line up left to right in this order, and by default
			// the last one fills the remaining width.
			dockPanel.AddChild(this.tb_security, Dock.Left);
			dockPanel.AddChild(child, Dock.Left);
			dockPanel.AddChild(this.tb_money, Dock.Left);
			dockPanel.AddChild(child2, Dock.Left);
			base.Content = dockPanel;
		}

		public void Start()
		{
			// Passes the stored security, even the initial bad_value, to the search box as if its
			// result had been clicked.
			this.tb_security.on_result_item_click(this._security);
		}

		private void MakeMoneyCombo()
		{
			this.tb_money = new ComboBox
			{
				Height = 25.0,
				Width = 60.0,
				Margin = new Thickness(8.0, 0.0, 0.0, 0.0)
			};
			this.tb_money.Items.Add(new ComboBoxItem
			{
				Content = "30"
			});
			this.tb_money.Items.Add(new ComboBoxItem
			{
				Content = "50"
			});
			this.tb_money.Items.Add(new ComboBoxItem
			{
				Content = "80"
			});
			this.tb_money.Items.Add(new ComboBoxItem
			{
				Content = "100"
			});
			this.tb_money.Items.Add(new ComboBoxItem
			{
				Content = "150"
			});
			this.tb_money.Items.Add(new ComboBoxItem
			{
				Content = "200"
			});
			this.tb_money.Items.Add(new ComboBoxItem
			{
				Content = "300"
			});
			this.tb_money.Items.Add(new ComboBoxItem
			{
				Content = "500"
			});
			this.tb_money.Items.Add(new ComboBoxItem
			{
				Content = "800"
			});
			this.tb_money.Items.Add(new ComboBoxItem
			{
				Content = "1000"
			});
			this.tb_money.Items.Add(new ComboBoxItem
			{
				Content = "1500"
			});
			this.tb_money.Items.Add(new ComboBoxItem
			{
				Content = "2000"
			});
			// Selection is set before the handler is attached, so it does not fire here; money's
			// initial 30.0 matches this first item.
			this.tb_money.SelectedIndex = 0;
			this.tb_money.SelectionChanged += delegate(object s1, SelectionChangedEventArgs e1)
			{
				// Parses the chosen item's text, for example choosing "150" sets money to 150.0.
				this.money = Convert.ToDouble((this.tb_money.SelectedItem as ComboBoxItem).Content.ToString());
			};
		}
	}
}
