/*
 * Builds a bar of checkable tags in a dock panel, keeps at most one of them checked and reports
 * each choice through RadioChanged. Each tag made by AddButton, AddPeriodButton or AddTabItem
 * carries a QuotationBarCommandInfo in its Tag and is recorded in list_tab_control. When a tag is
 * checked, buttonChecked recolours it and routes it through SelectedItem, which unchecks the
 * others; HandleCommand then raises RadioChanged from the stored info. buttonUnChecked restores
 * the foreground of tags that lose their check. A separate list of content elements, stacked in
 * one grid cell, lets callers show one element at a time.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Brushes = System.Windows.Media.Brushes;

namespace Weldalio.CompositeControl
{
	///<summary>
	///标签栏控件
	/// </summary>
	public class QuotationBar : UserControl
	{
		public delegate void BarEventHandler(object sender, QuotationBarEventArgs e);

		/// <summary>
		/// Raised with the name, command and period of a tag when it becomes checked, and also by
		/// ChangePeriod; with no subscribers nothing is raised.
		/// </summary>
		public BarEventHandler RadioChanged;
		/// <summary>
		/// Content elements that change_show_wigdet switches between; each is also a child of
		/// security_chart_tab_bar_content_grid.
		/// </summary>
		public List<UIElement> list_content_obj { get; } = new List<UIElement>();

		public Grid security_chart_tab_bar_content_grid { get; } = new Grid();
		public Border grid_with_bidask { get; } = new Border() { BorderThickness = new Thickness(1) };
		public DockPanel left_panel { get; } = new DockPanel();
		public DockPanel right_panel { get; } = new DockPanel();
		public DockPanel period_panel { get; } = new DockPanel();
		public UserControl candle_chart { get; set; }
		public UserControl trend_chart { get; set; }

		public List<WeldalioTag> list_tab_control { get; } = new List<WeldalioTag>();
		/// <summary>
		/// Starts as a placeholder with no Tag, so GetSelItemCommandName returns Empty until a real
		/// tag is selected.
		/// </summary>
		private WeldalioTag _SelectedItem = new WeldalioTag() { Content = "" };

		public QuotationBar()
		{
			BorderThickness = new Thickness(0, 1, 0, 0);
			ContentControlExtension.SetBorderBrushKey(this, BrushKeys.L2);
			root_dock_panel.SetResourceReference(Control.BackgroundProperty, BrushKeys.F3);
			// right_panel is docked right and left_panel left; with LastChildFill off, tags and
			// the period panel added later take the default left dock and line up after
			// left_panel.
			root_dock_panel.Children.Add(right_panel);
			root_dock_panel.Children.Add(left_panel);
			DockPanel.SetDock(left_panel, Dock.Left);
			DockPanel.SetDock(right_panel, Dock.Right);
			Content = root_dock_panel;
			IsTabStop = false;
		}
		private DockPanel root_dock_panel { get; } = new DockPanel() { LastChildFill = false };
		public void AddPeriodPanel()
		{
			root_dock_panel.Children.Add(period_panel);
		}

		public WeldalioTag AddButton(string content_key, string content, QuotationBarCommand command, Period period)
		{
			var tag = new WeldalioTag()
			{
				Margin = new Thickness(2, 2, 2, 2),
				Padding = new Thickness(7, 0, 7, 0),
			};
			// A non-empty content_key makes the text come from that resource key; otherwise the
			// literal content is shown.
			if (string.IsNullOrEmpty(content_key))
			{
				tag.Content = content;
			}
			else
			{
				ContentControlExtension.SetContentKey(tag, content_key);
			}
			tag.Tag = new QuotationBarCommandInfo(content, command, period);
			// Checked handlers run in subscription order, so the tag becomes SelectedItem before
			// RadioChanged reports it.
			tag.Checked += buttonChecked;
			tag.Click += Button_Click;
			tag.Checked += this.HandleCommand;
			tag.Unchecked += buttonUnChecked;
			root_dock_panel.Children.Add(tag);
			list_tab_control.Add(tag);
			return tag;
		}
		void Button_Click(object sender, RoutedEventArgs e)
		{
		}

		public WeldalioTag AddPeriodButton(string name, QuotationBarCommand command, Period period)
		{

			// The displayed text is the current-language text for name, but the Tag keeps the
			// untranslated name, so RadioChanged reports the untranslated one.
			string en_name = name;
			en_name = Languages.GetCurrentLanguageText(name, false);

			var TabItem = new WeldalioTag()
			{
				TagType = TagType.RadioTab,
				VerticalContentAlignment = VerticalAlignment.Stretch,
				Content = en_name,
				Margin = new Thickness(2, 2, 2, 2),
				Padding = new Thickness(7, 0, 7, 0),
				HorizontalContentAlignment = HorizontalAlignment.Center,
				IsChecked = false,
				Tag = new QuotationBarCommandInfo(name, command, period)
			};
			TabItem.Checked += buttonChecked;
			TabItem.Checked += this.HandleCommand;
			TabItem.Unchecked += buttonUnChecked;
			period_panel.Children.Add(TabItem);
			list_tab_control.Add(TabItem);
			return TabItem;
		}

		/// <summary>
		/// Registers a tag built by the caller the same way AddButton does, without the Click
		/// handler, and resets it to unchecked before it joins the bar.
		/// </summary>
		public WeldalioTag AddTabItem(WeldalioTag tab, string name, QuotationBarCommand command, Period period)
		{
			tab.IsChecked = false;
			tab.Tag = new QuotationBarCommandInfo(name, command, period);
			tab.Checked += buttonChecked;
			tab.Checked += this.HandleCommand;
			tab.Unchecked += buttonUnChecked;
			root_dock_panel.Children.Add(tab);
			list_tab_control.Add(tab);
			return tab;
		}

		/// <summary>
		/// Shows obj and collapses every other registered element; a null obj changes nothing, and
		/// an obj that was never registered leaves all of them collapsed.
		/// </summary>
		public void change_show_wigdet(UIElement obj)
		{
			if (obj == null)
			{
				return;
			}
			foreach (var i in list_content_obj)
			{
				if (i == obj)
				{
					i.Visibility = Visibility.Visible;
				}
				else
				{
					i.Visibility = Visibility.Collapsed;
				}
			}
		}
		public void AddToContentObjectList(UIElement obj)
		{
			list_content_obj.Add(obj);
			security_chart_tab_bar_content_grid.Children.Add(obj);
			// All elements share cell 0,0 and start collapsed, so only the one passed to
			// change_show_wigdet is seen.
			obj.Visibility = Visibility.Collapsed;
			Grid.SetRow(obj, 0);
			Grid.SetColumn(obj, 0);
		}
		private void HandleCommand(Object sender, RoutedEventArgs e)
		{
			// Reads the QuotationBarCommandInfo that the Add methods stored in the sender's Tag.
			var tag = (sender as WeldalioTag).Tag as QuotationBarCommandInfo;
			if (RadioChanged != null)
			{
				RadioChanged(this, new QuotationBarEventArgs()
				{
					name = tag.name,
					type = tag.command,
					period = tag.period
				});
			}
		}
		/// <summary>
		/// Reports a Candle command with the given period and an empty name, without changing which
		/// tag is checked.
		/// </summary>
		public void ChangePeriod(Period pe)
		{
			if (RadioChanged != null)
			{
				RadioChanged(this, new QuotationBarEventArgs()
				{
					name = "",
					type = QuotationBarCommand.Candle,
					period = pe,
				});
			}
		}
		private void buttonChecked(object sender, RoutedEventArgs e)
		{
			WeldalioTag tab = sender as WeldalioTag;
			if (tab.Content is Label)
			{
				ContentControlExtension.SetForegroundKey(tab.Content as Label, BrushKeys.DataUnchanged);
			}
			else if (tab.Content is ComboBox)
			{
				ControlExtension.SetForegroundKey(tab.Content as ComboBox, BrushKeys.DataUnchanged);
			}
			// Routing through SelectedItem unchecks the other tags; this tag is already checked
			// here, so the setter does not check it again.
			SelectedItem = tab;
		}
		public WeldalioTag SelectedItem
		{
			get { return _SelectedItem; }
			// Unchecking each other checked tag fires its Unchecked event, so buttonUnChecked
			// resets its colour. A value that is not yet checked gets checked, which runs its
			// Checked handlers and raises RadioChanged.
			set
			{
				foreach (var i in list_tab_control)
				{
					if (i.IsChecked.Value && i != value)
					{
						i.IsChecked = false;
					}
				}
				_SelectedItem = value;
				if (_SelectedItem != null && _SelectedItem.IsChecked == false)
				{
					_SelectedItem.IsChecked = true;
				}
			}
		}
		public QuotationBarCommand GetSelItemCommandName()
		{
			if (_SelectedItem == null || _SelectedItem.Tag == null || !(_SelectedItem.Tag is QuotationBarCommandInfo))
				return QuotationBarCommand.Empty;

			var i = (_SelectedItem.Tag as QuotationBarCommandInfo).command;
			return i;
		}

		/// <summary>
		/// Returns the stored name, or an empty string for a null tag or one whose Tag is not a
		/// QuotationBarCommandInfo.
		/// </summary>
		public string GetItemTagName(WeldalioTag tab)
		{
			if (tab == null || tab.Tag == null || !(tab.Tag is QuotationBarCommandInfo))
				return "";

			return (tab.Tag as QuotationBarCommandInfo).name;
		}
		/// <summary>
		/// Checks the first tag, in insertion order, whose command matches. Tags that are not
		/// Visible are skipped unless the command is F10, and if no tag matches nothing changes.
		/// </summary>
		public void SetSelItemByCommand(QuotationBarCommand command)
		{
			foreach (var i in list_tab_control)
			{
				if (i.Visibility == Visibility.Visible || command == QuotationBarCommand.F10)
				{
					var item = i.Tag;
					if (item != null && item is QuotationBarCommandInfo && (item as QuotationBarCommandInfo).command == command)
					{
						i.IsChecked = true; return;
					}
				}
			}
		}
		private void buttonUnChecked(object sender, RoutedEventArgs e)
		{
			WeldalioTag tab = sender as WeldalioTag;
			if (tab.Content is Label)
			{
				ContentControlExtension.SetForegroundKey(tab.Content as Label, BrushKeys.C2);
			}
			else if (tab.Content is ComboBox)
			{
				ComboBox com = tab.Content as ComboBox;
				// The ComboBox foreground is reset only when IsChecked is false, while a Label is
				// reset unconditionally.
				if (tab.IsChecked == false)
				{
					ControlExtension.SetForegroundKey(com, BrushKeys.C2);
				}
			}
		}
	}
	/// <summary>
	/// Label that alternates between two icons on each left mouse button press; Tag always holds
	/// the drawing group key of the icon on show.
	/// </summary>
	public class QutationLefButton : Label
	{
		private WeldalioIcon Icon1 = new WeldalioIcon();
		private WeldalioIcon Icon2 = new WeldalioIcon();
		private string drawing_group_key_1 = string.Empty;
		private string drawing_group_key_2 = string.Empty;
		public QutationLefButton(string drawing_group_key_1, string drawing_group_key_2)
		{
			Icon1 = new WeldalioIcon(drawing_group_key_1) { Height = 14, Width = 15, };
			Icon2 = new WeldalioIcon(drawing_group_key_2) { Height = 15, Width = 14 };
			this.drawing_group_key_1 = drawing_group_key_1;
			this.drawing_group_key_2 = drawing_group_key_2;
			Tag = drawing_group_key_1;
			Background = Brushes.Transparent;
			Padding = new Thickness(3);
			Focusable = false;
			Height = 22;
			VerticalContentAlignment = VerticalAlignment.Center;
			Content = Icon1;
			MouseLeftButtonDown += (sender, e) => { ChangeIcon(); };
		}
		public void ChangeIcon()
		{
			if (Content == Icon1)
			{
				Content = Icon2;
				this.Tag = drawing_group_key_2;
			}
			else
			{
				Content = Icon1;
				this.Tag = drawing_group_key_1;
			}
		}
	}
}
