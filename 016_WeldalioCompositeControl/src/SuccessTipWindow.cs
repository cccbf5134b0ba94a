/*
 * Shows a borderless, topmost tip window in the bottom-right corner of the work area, with an
 * icon, a title, an account ID and a message. The constructor sizes the window from count and
 * places it, and InitMain builds the layout. InitMain also adds both storyboards to
 * MessageWorker's shared storyboard, whose pause and resume are driven by hovering. A caller
 * starts MoveLeftAnimation, which slides the border in. When it completes, MoveDownAnimation
 * waits, then fades the window and drops the border; when that completes, PositionMoveDown is
 * raised. Each step removes its finished storyboard from the shared one.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Weldalio.CompositeControl
{
	public class SuccessTipWindow : HotKeyWindow
	{
		public int RequestID;

		/// <summary>
		/// Slide-in storyboard; it joins MessageWorker.Storyboard in InitMain and is removed again
		/// as soon as MoveDownAnimation starts.
		/// </summary>
		public Storyboard StoryLeft = new Storyboard();

		/// <summary>
		/// Fade-and-drop storyboard; it is removed from MessageWorker.Storyboard in
		/// AnimationFinish, just before PositionMoveDown is raised.
		/// </summary>
		public Storyboard StoryDown = new Storyboard();

		private double WINDOW_Width = 310.0;

		private double WINDOW_Height = 70.0;

		private double WINDOW_MARGIN = 5.0;

		/// <summary>
		/// Default delay in milliseconds before StoryDown starts, used unless MoveDownAnimation
		/// receives a TimeSpan as its first argument.
		/// </summary>
		private double STAY_TIMESPAN = 3500.0;

		private double DISAPPEAR_TIMESPAN = 500.0;

		private double MOVE_Left_TIMESPAN = 500.0;

		/// <summary>
		/// Same height as WINDOW_Height and top-aligned, so in a window taller than one slot the
		/// border fills only the top 70 pixels.
		/// </summary>
		public Border BorderMain = new Border
		{
			BorderThickness = new Thickness(1.0),
			CornerRadius = new CornerRadius(8.0),
			Height = 70.0,
			VerticalAlignment = VerticalAlignment.Top
		};

		private Grid _gridMain = new Grid();

		private TextBlock tipTitle = new TextBlock
		{
			VerticalAlignment = VerticalAlignment.Bottom,
			HorizontalAlignment = HorizontalAlignment.Left,
			FontSize = 16.0,
			FontWeight = FontWeights.Bold
		};

		private TextBlock tipMessage = new TextBlock
		{
			VerticalAlignment = VerticalAlignment.Center,
			HorizontalAlignment = HorizontalAlignment.Left,
			Margin = new Thickness(0.0, 0.0, 5.0, 0.0),
			TextWrapping = TextWrapping.Wrap
		};

		private TextBlock _simulatedTrade = new TextBlock
		{
			Text = "模拟",
			VerticalAlignment = VerticalAlignment.Center,
			HorizontalAlignment = HorizontalAlignment.Left,
			TextWrapping = TextWrapping.Wrap
		};

		public bool IsReadyToDisappear
		{
			get;
			set;
		}

		/// <summary>
		/// Raised with this window after StoryDown completes and has been taken out of the shared
		/// storyboard.
		/// </summary>
		public event Action<SuccessTipWindow> PositionMoveDown;

		public SuccessTipWindow(int count, Flight.Base.BrokerAccount account, string title, string message, MessageTipType tipType)
		{
			FontFamily fontFamily = System.Windows.Application.Current.Resources[FontKeys.Family] as FontFamily;
			base.FontFamily = fontFamily;
			ContentControlExtension.SetBackgroundKey(this, BrushKeys.Transparent);
			base.AllowsTransparency = true;
			base.WindowStyle = WindowStyle.None;
			base.Visibility = Visibility.Visible;
			base.Topmost = true;
			base.ShowInTaskbar = false;
			// The tip appears without taking focus from the window the user is working in.
			base.ShowActivated = false;
			base.BorderThickness = new Thickness(0.0);
			// Reserves one 75-pixel slot per tip plus one for this one: for count 2 the height is
			// 3 * (70 + 5) = 225, and the window top is 225 above the work-area bottom.
			double windowHeight = (double)(count + 1) * (WINDOW_Height + WINDOW_MARGIN);
			base.Height = windowHeight;
			base.Width = WINDOW_Width;
			// Aligns the window's right edge with the right edge of the work area.
			double width = SystemParameters.WorkArea.Right;
			base.Left = width - WINDOW_Width;
			base.Top = SystemParameters.WorkArea.Bottom - base.Height;
			InitMain(account, title, message, tipType);
		}

		private void InitMain(Flight.Base.BrokerAccount account, string title, string message, MessageTipType tipType)
		{
			// A failure while building the layout is logged, and the window keeps whatever content
			// was set before the failure.
			try
			{
				SolidColorBrush solidColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#979797"));
				WeldalioIcon closeIcon = new WeldalioIcon
				{
					Width = 12.0,
					Height = 12.0,
					Margin = new Thickness(-5.0, 0.0, 0.0, 0.0),
					IconFill = solidColorBrush
				};
				closeIcon.SetResourceReference(WeldalioIcon.IconGeometryProperty, "DrawingGroup.CloseBtn");
				WeldalioIcon tipIcon = new WeldalioIcon
				{
					Width = 24.0,
					Height = 24.0
				};
				// Error uses the DataRise brush and Success uses DataFall; any other tip type gets
				// the About glyph in Gold7.
				switch (tipType)
				{
				case MessageTipType.Success:
					tipIcon.SetResourceReference(WeldalioIcon.IconGeometryProperty, "DrawingGroup.TradeSuccess");
					tipIcon.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.DataFall);
					break;
				case MessageTipType.Error:
					tipIcon.SetResourceReference(WeldalioIcon.IconGeometryProperty, "DrawingGroup.TradeFail");
					tipIcon.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.DataRise);
					break;
				default:
					tipIcon.SetResourceReference(WeldalioIcon.IconGeometryProperty, "DrawingGroup.About");
					tipIcon.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.Gold7);
					break;
				}
				BorderMain.Opacity = 0.95;
				BorderExtension.SetBorderBrushKey(BorderMain, BrushKeys.L1);
				BorderExtension.SetBackgroundKey(BorderMain, BrushKeys.F1);
				TextBlockExtension.SetForegroundKey(tipTitle, BrushKeys.C1);
				TextBlockExtension.SetForegroundKey(tipMessage, BrushKeys.DataUnchanged);
				tipTitle.Text = title;
				tipMessage.Text = message;
				// The columns are a 50-pixel icon column, a star column for the text and a
				// 20-pixel close column; the rows are a 30-pixel title row and a star message row.
				Weldalio.Sdk.GridExtension.AddColumns(_gridMain, new GridLength(50.0, GridUnitType.Pixel), new GridLength(1.0, GridUnitType.Star), new GridLength(20.0, GridUnitType.Pixel));
				Weldalio.Sdk.GridExtension.AddRows(_gridMain, new GridLength(30.0, GridUnitType.Pixel), new GridLength(1.0, GridUnitType.Star));
				GridExtension.AddChildFLight(_gridMain, tipIcon, 0, 0, 1, 2);
				DockPanel closePanel = new DockPanel
				{
					HorizontalAlignment = HorizontalAlignment.Center,
					LastChildFill = false
				};
				// Clicking the close glyph passes this window to
				// MessageWorker.MakeFirstWindowDisappear instead of calling Close here.
				closeIcon.MouseDown += delegate
				{
					MessageWorker.MakeFirstWindowDisappear(this, null);
				};
				DockPanelExtension.AddChildFLight(closePanel, closeIcon, Dock.Right);
				GridExtension.AddChildFLight(_gridMain, closePanel, 2, 0, 1, 1);
				DockPanel titlePanel = new DockPanel
				{
					HorizontalAlignment = HorizontalAlignment.Left,
					LastChildFill = false
				};
				// With a null account the ? operator leaves the account text empty.
				TextBlock accountTextBlock = new TextBlock
				{
					Text = account?.AccountID,
					VerticalAlignment = VerticalAlignment.Bottom,
					FontSize = 14.0,
					FontWeight = FontWeights.Bold,
					Margin = new Thickness(2.0, 0.0, 0.0, 0.0)
				};
				TextBlockExtension.SetForegroundKey(accountTextBlock, BrushKeys.C1);
				// The badge is added only for a non-null account whose CompanyID passes IsMoNi. It
				// is docked before the title so it takes the right end, and with LastChildFill
				// false the title and then the account text stack from the left.
				if (account != null && Flight.Company.CompanyCollection.IsMoNi(account.CompanyID))
				{
					_simulatedTrade.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#27C2EF"));
					Border element = new Border
					{
						VerticalAlignment = VerticalAlignment.Bottom,
						Margin = new Thickness(6.0, 0.0, 0.0, 0.0),
						Padding = new Thickness(2.0, 1.0, 2.0, 1.0),
						BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#27C2EF")),
						BorderThickness = new Thickness(1.0),
						CornerRadius = new CornerRadius(2.0),
						Child = _simulatedTrade
					};
					DockPanelExtension.AddChildFLight(titlePanel, element, Dock.Right);
				}
				DockPanelExtension.AddChildFLight(titlePanel, tipTitle, Dock.Left);
				titlePanel.Children.Add(accountTextBlock);
				GridExtension.AddChildFLight(_gridMain, titlePanel, 1, 0, 1, 1);
				GridExtension.AddChildFLight(_gridMain, tipMessage, 1, 1, 1, 1);
				BorderMain.Child = _gridMain;
				base.Content = BorderMain;
				// Both storyboards become children of the shared storyboard, so MessageWorker's
				// pause and resume reach this window's animations too.
				MessageWorker.Storyboard.Children.Add(StoryLeft);
				MessageWorker.Storyboard.Children.Add(StoryDown);
				// Hovering calls MessageWorker.PauseStoryboard on enter and ResumeStoryboard on
				// leave, which holds the countdown to dismissal while the pointer is over the tip.
				base.MouseEnter += delegate
				{
					MessageWorker.PauseStoryboard();
				};
				base.MouseLeave += delegate
				{
					MessageWorker.ResumeStoryboard();
				};
			}
			catch (Exception e)
			{
				APMLogger.AddTradeExceptionAndLocal(e, "SuccessTipWindow.SuccessTipWindow", e.ToString());
			}
		}

		public void MoveLeftAnimation()
		{
			try
			{
				// Starts the border shifted by the full window width of 310, so it begins outside
				// the visible area and slides to 0 over 500 ms.
				DoubleAnimation animation = new DoubleAnimation
				{
					From = WINDOW_Width,
					To = 0.0,
					Duration = new Duration(TimeSpan.FromMilliseconds(MOVE_Left_TIMESPAN))
				};
				// The property path below needs a TranslateTransform to exist. MoveDownAnimation
				// animates the Y of this same transform, so this method must run first.
				BorderMain.RenderTransform = new TranslateTransform();
				StoryLeft.Children.Add(animation);
				Storyboard.SetTarget(animation, BorderMain);
				Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
				// Chains the fade-and-drop: the storyboard raises Completed with its clock as the
				// sender, not a TimeSpan, so the default stay delay applies.
				StoryLeft.Completed += MoveDownAnimation;
				StoryLeft.Begin();
			}
			catch (Exception e)
			{
				APMLogger.AddTradeExceptionAndLocal(e, "SuccessTipWindow.MoveLeftAnimation", e.ToString());
			}
		}

		/// <summary>
		/// A caller can pass a TimeSpan as obj to override the 3500 ms delay before dismissal, for
		/// example TimeSpan.Zero to start it at once.
		/// </summary>
		public void MoveDownAnimation(object obj, EventArgs e)
		{
			try
			{
				MessageWorker.Storyboard.Children.Remove(StoryLeft);
				TimeSpan beginTime = TimeSpan.FromMilliseconds(STAY_TIMESPAN);
				if (obj is TimeSpan)
				{
					beginTime = (TimeSpan)obj;
				}
				DoubleAnimation fadeAnimation = new DoubleAnimation
				{
					From = 1.0,
					To = 0.0,
					Duration = new Duration(TimeSpan.FromMilliseconds(DISAPPEAR_TIMESPAN))
				};
				StoryDown.Children.Add(fadeAnimation);
				Storyboard.SetTarget(fadeAnimation, this);
				Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath(UIElement.OpacityProperty));
				// Drops the border by the whole window height, for example 225 pixels when count
				// is 2, which moves it below the window's bottom edge while the window fades.
				DoubleAnimation dropAnimation = new DoubleAnimation
				{
					From = 0.0,
					To = base.Height,
					Duration = new Duration(TimeSpan.FromMilliseconds(DISAPPEAR_TIMESPAN))
				};
				StoryDown.Children.Add(dropAnimation);
				Storyboard.SetTarget(dropAnimation, BorderMain);
				Storyboard.SetTargetProperty(dropAnimation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.Y)"));
				StoryDown.Completed += AnimationFinish;
				// BeginTime delays the whole storyboard: by default the tip stays 3500 ms after
				// sliding in, then fades and drops over 500 ms.
				StoryDown.BeginTime = beginTime;
				StoryDown.Begin();
			}
			catch (Exception e2)
			{
				APMLogger.AddTradeExceptionAndLocal(e2, "SuccessTipWindow.MoveDownAnimation", e2.ToString());
			}
		}

		private void AnimationFinish(object obj, EventArgs e)
		{
			try
			{
				MessageWorker.Storyboard.Children.Remove(StoryDown);
				// Checked for null because raising an event with no subscribers would throw.
				if (this.PositionMoveDown != null)
				{
					this.PositionMoveDown(this);
				}
			}
			catch (Exception e2)
			{
				APMLogger.AddTradeExceptionAndLocal(e2, "SuccessTipWindow.AnimationFinish", e2.ToString());
			}
		}
	}
}
