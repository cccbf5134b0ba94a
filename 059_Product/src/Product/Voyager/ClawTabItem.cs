/*
 * Builds a compact tab header from a collect icon, a title and a close button in one horizontal
 * stack, and handles closing the tab. The title's maximum width starts at 104 and loses 20 for
 * each icon in use: the collect icon on preview tabs and the close button on the selected tab. The
 * close button acts only if it is pressed and released over it while the tab is selected. Closing
 * removes the tab from its TabControl, tidies up the temporary or sidebar entry named by Tag, and
 * hides the enclosing ClawTabControl once no tabs remain.
 */
using System.Runtime.InteropServices;
using System.Threading.Channels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI; // 显示主题
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using Weldalio.Sdk.Controls;
using Weldalio.Core.DataModel;
using Weldalio.Context;

namespace Product.Voyager
{
	internal class ClawTabItem : TabItem
	{
		public WeldalioIcon CloseButton { get; }
		public Border CloseButtonBorder;
		private readonly TextBlock _title;
		private readonly StackPanel _stack;
		public WeldalioIcon CollectButton { get; }
		private bool _closeButtonPressed;

		public void HideCloseButton()
		{
			// Example: a preview tab that is selected gets 104 - 20 - 20 = 64, while an
			// unselected, non-preview tab keeps 104.
			var width = 104;
			if (IsLumiPreview)
			{
				width -= 20;
			}

			if (IsSelected)
			{
				width -= 20;
			}

			_title.MaxWidth = width;
		}

		public void ShowCloseButton()
		{
			var width = 104;
			if (IsLumiPreview)
			{
				width -= 20;
			}

			if (IsSelected)
			{
				width -= 20;
			}

			_title.MaxWidth = width;
		}

		public string Title { get => _title.Text;
			// The setter queues the change on the dispatcher so it can be called from any thread,
			// but the getter reads the text directly, so reading right after a set can still
			// return the old title.
			set { Dispatcher.BeginInvoke(() => { _title.Text = value; }); }
		}


		public ClawTabItem(string headerName)
		{
			this.SetResourceReference(StyleProperty, typeof(TabItem));
			CollectButton = new WeldalioIcon("DrawingGroup.ClawCollect")
							{
								IconFillHoverKey = BrushKeys.C2,
								IconStretch = Stretch.None,
								Visibility = Visibility.Collapsed,
								Margin = new Thickness(0, 2, 4, 0),
							};
			Padding = Thicknesses.Zero;
			_stack = new StackPanel { MaxWidth = 104, HorizontalAlignment = HorizontalAlignment.Center, Orientation = Orientation.Horizontal, Margin = new Thickness(8, 0, 8, 0) };
			_title = new ShowTipTextBlock() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = headerName, TextWrapping = TextWrapping.NoWrap };
			_title.SetForegroundKey(BrushKeys.C1);
			_stack.Children.Add(CollectButton);
			_stack.Children.Add(_title);
			CloseButton = new WeldalioIcon("DrawingGroup.ClawClose")
			{
				IconFillHoverKey = BrushKeys.C2,
				HorizontalAlignment = HorizontalAlignment.Right,
				IconStretch = Stretch.None,
				Width = 16,
				Height = 16,
			};
			CloseButtonBorder = new Border
			{
				HorizontalAlignment = HorizontalAlignment.Left,
				Width = 16,
				Height = 16,
				CornerRadius = new CornerRadius(8),
				Child = CloseButton,
				Margin = new Thickness(4, 0, 0, 0),
				Visibility = Visibility.Collapsed,
			};
			this.CloseButtonBorder.MouseEnter += (s, e) =>
			{
				if (IsSelected)
					this.CloseButtonBorder.SetBackgroundKey(BrushKeys.F3);
			};
			this.CloseButtonBorder.MouseLeave += (s, e) =>
			{
				this.CloseButtonBorder.SetBackgroundKey(BrushKeys.Transparent);
			};
			_stack.Children.Add(CloseButtonBorder);

			CloseButton.MouseLeftButtonDown += CloseButton_MouseLeftButtonDown;
			CloseButton.MouseLeftButtonUp += CloseButton_MouseLeftButtonUp;
			// Leaving the button clears the pressed flag, so pressing, dragging off and releasing
			// does not close the tab.
			CloseButton.MouseLeave += (_,_) => _closeButtonPressed = false;
			MaxWidth = 120;
			Height = 24;
			Header = _stack;
			Loaded += OnLoaded;
		}

		public bool IsLumiPreview { get; set; }
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Loaded fires each time the element joins the visual tree, and unsubscribing here
			// makes this setup run only the first time.
			this.Loaded -= OnLoaded;
			var width = 104;
			if (IsLumiPreview)
			{
				CollectButton.Visibility = Visibility.Visible;
				width -= 20;
			}
			IsInit = true;
			if (IsSelected)
			{
				CloseButtonBorder.Visibility = Visibility.Visible;
				width -= 20;
			}
			_title.MaxWidth = width;
		}

		public bool IsInit { get; set; }

		#region Events - Tab关闭

		private void CloseButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// A press counts only on the selected tab, and marking it handled stops the click from
			// bubbling up to the tab itself.
			_closeButtonPressed = IsSelected;
			e.Handled = true;
		}

		private void CloseButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			var close = _closeButtonPressed && IsSelected && CloseButtonBorder.IsMouseOver;
			_closeButtonPressed = false;
			e.Handled = true;

			if (close)
			{
				CloseTabItem();
			}
		}
		public void CloseTabItem()
		{
			var parent = this.get_nearest_parent_with_type<TabControl>();
			if (parent != null)
			{
				var currentIndex = parent.Items.IndexOf(this);
				// Moves the selection to the tab on the left before removal, but only when the
				// closing tab is the selected one and is not the first.
				if (parent.Items.Count > 0 && currentIndex - 1 >= 0 && parent.SelectedItem == this)
				{
					(parent.Items[currentIndex - 1] as TabItem).IsSelected = true;
				}
				parent.Items.Remove(this);

				// Tags that start with the claw entry prefix mark temporary entries, and the rest
				// of the tag after the prefix is the id handed to the container manager and to
				// RemoveTempClaw.
				var clawEntryPrefix = WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;
				if (Tag is string tag && !string.IsNullOrEmpty(tag))
				{
					if (tag.StartsWith(clawEntryPrefix))
					{
						LumiWidgetContainerManager.GetInstance().RemoveContainer(tag.Substring(clawEntryPrefix.Length));
						WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().RemoveTempClaw(tag.Substring(clawEntryPrefix.Length));
						WeldalioBratenor.Current.SendActionNew(WeldalioBratenorCodeDef.E_1.TempClawOpration, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "删除", _title.Text ?? "" });
					}
					else
					{
						if (tag == "LeftSideBar.Community")
						{
							if (Content is ClawContainer clawContainer)
							{
								clawContainer.MarkCommunityClosed();
							}
						}
						// Any other non-empty tag is taken as a left-sidebar button name and
						// passed to the sidebar command with IsOpen false and UpdateSetting set.
						var eArgs = new LeftSideBarChangeEventArgs()
						{
							BtnName = tag,
							IsOpen = false,
							UpdateSetting = true,
						};
						(ConsoleCommands.LeftSideBarChangeCommand as ConsoleCommand).command.Execute(eArgs, Application.Current.MainWindow);
						WeldalioBratenor.Current.SendActionNew(WeldalioBratenorCodeDef.E_1.PersistentClawOpration, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "关闭", _title.Text ?? "" });
					}
				}

				if (parent.Items.Count == 0)
				{
					if (parent.get_nearest_parent_with_type<ClawTabControl>() is ClawTabControl container)
					{
						// Collapsing is queued at SystemIdle priority, so it runs only after the
						// dispatcher's other pending work.
						Dispatcher.BeginInvoke(() =>
						{
							container.Visibility = Visibility.Collapsed;
						}, System.Windows.Threading.DispatcherPriority.SystemIdle);
					}
				}
			}
		}
		#endregion
	}
}
