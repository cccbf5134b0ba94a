/*
 * Drives a WPF playback bar for replaying one day's intraday trend: a slider, five transport
 * buttons, a speed selector and a time readout. Setting Security, PlayDate or IsShowAution
 * rebuilds the trading time spans for the play date, sets MinTime and MaxTime, and reloads the bar
 * at its end position. Every button, slider drag and timer tick goes through the PlayTime setter,
 * which clamps the time, moves the slider, updates the text and raises CurTimeChanged. Transport
 * actions only work once UpdateEnabled has reported AllReady. The System.Timers timer fires off
 * the UI thread, so each tick is marshalled onto the dispatcher.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk.Apm;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.Widgets
{
	internal class TrendPlaybackProgressBar : Border, ISecuritySettable
	{
		/// <summary>
		/// Raised with the current security and the clamped play time on every PlayTime assignment,
		/// even when the time did not change.
		/// </summary>
		public delegate void TrendPlaybackTimeChanged(object sender, Security code, DateTime curTime);

		public event TrendPlaybackTimeChanged CurTimeChanged;

		private TrendPlaybackSlider Slider { get; } = new TrendPlaybackSlider();

		/// <summary>
		/// Holds the auction span first (when shown) followed by the trade spans in service order.
		/// The first start and the last stop define the playable range.
		/// </summary>
		private List<TradeTimeSpan> TimeSpanList { get; } = new List<TradeTimeSpan>();

		private Security _security = Security.BadSecurity;

		/// <summary>
		/// Caps the timer's ticks per second. Faster speed levels keep this tick rate and instead
		/// advance more than one second per tick.
		/// </summary>
		private const int MaxTimerSpeed = 30;

		private const string TimeFormat = "HH:mm:ss";

		public event RequestTrendDetailsData RequestTrendDetailsData;

		/// <summary>
		/// 重置滑动条的状态
		/// </summary>
		public void ResetSliderState()
		{
			// Hands the current spans and range to the slider before resetting it, so the slider's
			// geometry matches the rebuilt range.
			Slider.TimeSpanList = TimeSpanList;
			Slider.SetTimeRange(MinTime, MaxTime);
			Slider.Reset();

			// At the end already, only the thumb is repositioned, so CurTimeChanged is not raised
			// again. Otherwise the PlayTime setter moves to the end, still subject to the
			// LastDataTime clamp.
			if (PlayTime == MaxTime)
			{
				Slider.SliderValue = MaxTime;
			}
			else
			{
				PlayTime = MaxTime;
			}
		}

		#region Controls

		private TextBlock TimeTbk { get; } = new TextBlock
		{
			HorizontalAlignment = HorizontalAlignment.Left,
			Margin = new Thickness(6, 0, 0, 0)
		};

		private Label LblBackToStart { get; } = new Label();

		private Label LblRewind10Min { get; } = new Label
		{
			Margin = new Thickness(12, 0, 12, 0)
		};

		private Label LblPlayPause { get; } = new Label();

		private Label LblFast10Min { get; } = new Label
		{
			Margin = new Thickness(12, 0, 12, 0)
		};

		private Label LblGoToEnd { get; } = new Label();

		private WeldalioBorderComboBox CmbPleySpeed { get; } = new WeldalioBorderComboBox
		{
			Width = 64
		};

		/// <summary>
		/// Speed multipliers shown in the combo box. 60 and 120 exceed MaxTimerSpeed and therefore
		/// play with larger steps rather than faster ticks.
		/// </summary>
		public List<int> SpeedLevels { get; } = new List<int>
		{
			1 ,3, 10, MaxTimerSpeed, 60, 120
		};

		/// <summary>
		/// AutoReset keeps the timer firing until Stop is called. Its Interval is set only by
		/// SetPlayerTimerInternl.
		/// </summary>
		private System.Timers.Timer PlayerTimer { get; } = new System.Timers.Timer
		{
			AutoReset = true
		};

		#endregion

		#region Implementation of ISecuritySettable

		public Security Security
		{
			get => _security;
			set
			{
				// BadSecurity and repeated assignments are ignored, so no rebuild or reload
				// happens for them.
				if (value == Security.BadSecurity || _security == value) return;
				_security = value;
				ResetMinMaxTime();
			}
		}

		private void ResetMinMaxTime()
		{
			// Nothing can be laid out until a play date exists. Security or auction changes made
			// before that take effect when PlayDate is set.
			if (PlayDate == DateTime.MinValue)
				return;

			var list = new List<TradeTimeSpan>();
			// The auction span is included only when IsShowAution is true; both null and false
			// exclude it.
			if (IsShowAution == true)
			{
				var timeSpan = time_zone_market_info_service.instance.GetAuctionTimeSpan(Security, false);
				if (timeSpan != null)
				{
					list.Add(timeSpan);
				}
			}

			TradeTimeSpanCollection tradeTime =
				time_zone_market_info_service.instance.GetTradeTime(Security, false);
			if (tradeTime != null)
			{
				foreach (TradeTimeSpan span in tradeTime)
				{
					list.Add(span);
				}
			}

			TimeSpanList.Clear();
			// The date the cached data belongs to. MakeTradeTimeSpan shifts the service's spans
			// from this date onto PlayDate.
			var originDate = TrendDetailsDataCache.instance
				.GetDateTime(Security, string.Empty, "yyyyMMdd");
			foreach (TradeTimeSpan span in list)
			{
				TimeSpanList.Add(MakeTradeTimeSpan(span, originDate));
			}

			// With no spans, MinTime and MaxTime keep their previous values, yet Reload still
			// runs.
			if (TimeSpanList.Any())
			{
				MinTime = TimeSpanList.First().start;
				MaxTime = TimeSpanList.Last().stop;
			}

			Reload();
		}

		/// <summary>
		/// Moves a span by the whole-day difference between PlayDate and date, then widens it
		/// outward to 5-minute marks: the start rounds down and the stop rounds up.
		/// </summary>
		private TradeTimeSpan MakeTradeTimeSpan(TradeTimeSpan timeSpan, DateTime date)
		{
			var timeGap = PlayDate - date;
			//经UE确认，这里不需要做任何判断，直接对日期进行调整
			DateTime start = timeSpan.start.AddDays(timeGap.Days);
			DateTime stop = timeSpan.stop.AddDays(timeGap.Days);

			// 保证时间段始点与终点的分钟数为5的倍数，且不改变秒数
			if (start.Minute % 5 != 0)
			{
				// Unary minus binds first and C#'s remainder keeps the dividend's sign. For minute
				// 32, -32 % 5 is -2, so 09:32 becomes 09:30.
				start = start.AddMinutes(-start.Minute % 5);
			}

			if (stop.Minute % 5 != 0)
			{
				// For minute 31, 5 - 31 % 5 is 4, so 11:31 becomes 11:35.
				stop = stop.AddMinutes(5 - stop.Minute % 5);
			}

			return new TradeTimeSpan(start, stop);
		}

		/// <summary>
		/// Stops the timer first so no tick runs against the old range. It then reapplies the speed
		/// interval and resets the slider, which leaves playback at MaxTime.
		/// </summary>
		private void Reload()
		{
			StopPlay();
			SetPlayerTimerInternl();
			ResetSliderState();
		}

		#endregion

		/// <summary>
		/// Changed only by SetLblStatusPlay and SetLblStatusPause, so the button icon and this
		/// status always move together. Play marks the intended state, not proof that the timer is
		/// running.
		/// </summary>
		public TrendPlayStatus PlayStatus { get; private set; }

		public TrendDataReplyStatus ReplyStatus { get; private set; }

		public void StartPlay()
		{
			// A call made while already playing, or before data is AllReady, does nothing.
			if (ReplyStatus != TrendDataReplyStatus.AllReady || PlayStatus == TrendPlayStatus.Play)
				return;

			SetLblStatusPause();

			// Pressing play at the end replays from MinTime instead of stopping again immediately.
			if (PlayTime == MaxTime)
			{
				PlayTime = MinTime;
			}

			PlayerTimer.Start();
		}

		public void StopPlay()
		{
			// Guarded, so the repeated calls from the PlayTime setter and the tick handler are
			// harmless. Outside AllReady it leaves the timer untouched.
			if (ReplyStatus != TrendDataReplyStatus.AllReady || PlayStatus == TrendPlayStatus.Stop)
				return;

			SetLblStatusPlay();

			PlayerTimer.Stop();
		}

		private void SetLblStatusPlay()
		{
			LblPlayPause.set_text_tooltip("TrendPlayBack.ToolTip.Play");
			LblPlayPause.Content = PlayIcon;
			PlayStatus = TrendPlayStatus.Stop;
		}

		private void SetLblStatusPause()
		{
			LblPlayPause.set_text_tooltip("TrendPlayBack.ToolTip.Pause");
			LblPlayPause.Content = PauseIcon;
			PlayStatus = TrendPlayStatus.Play;
		}

		/// <summary>
		/// The interval is 1000 divided by the speed, capped at MaxTimerSpeed. For 10 that is 100
		/// ms; for 120 it is 1000/30, about 33.3 ms. The uncapped value is stored in
		/// State.SpeedLevel, which the tick handler uses to size each step.
		/// </summary>
		private void SetPlayerTimerInternl()
		{
			var cmbItem = CmbPleySpeed.SelectedItem as ComboBoxItem;
			if (cmbItem == null)
			{
				// With no selected speed there is no interval to apply, so playback is stopped
				// instead.
				StopPlay();
				return;
			}

			try
			{
				var speedLevel = (int)cmbItem.Tag;
				State.SpeedLevel = speedLevel;
				if (speedLevel > MaxTimerSpeed)
				{
					speedLevel = MaxTimerSpeed;
				}

				PlayerTimer.Interval = 1000d / speedLevel;
			}
			catch (Exception ex)
			{
				Logger.Error("SetPlayerTimerInternl Error " + ex.ToString(), true);
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
				{
					WidgetName = nameof(TrendPlaybackProgressBar),
					Business = nameof(SetPlayerTimerInternl)
				}, ex);
			}
		}

		private TrendDetailsState State { get; }
		private string BratenorName { get; }

		public TrendPlaybackProgressBar(TrendDetailsState state, string bratenorName)
		{
			State = state;
			BratenorName = bratenorName;
			// State must already be assigned here, because InitControls calls InitSpeedLevel,
			// which reads State.SpeedLevel.
			var content = InitControls();
			Child = content;

			PlayerTimer.Elapsed += PlayerTimer_Elapsed;
			Slider.SliderValueChanged += Slider_SliderValueChanged;
			Slider.SliderMouseDown += Slider_SliderMoseDown;
			Slider.SliderMouseUp += Slider_SliderMoseUp;
			Slider.SliderCanvasMouseDown += Slider_SliderCanvasMouseDown;
		}

		/// <summary>
		/// Only reports the click. Any position change arrives separately through
		/// SliderValueChanged.
		/// </summary>
		private void Slider_SliderCanvasMouseDown()
		{
			WeldalioBratenor.Current.SendActionNew(24889, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
				new[]
				{
					BratenorName, "进度条"
				});
		}

		private void Slider_SliderValueChanged()
		{
			// Routes drags through the PlayTime setter. The setter may clamp the value and write a
			// different one back to the slider.
			PlayTime = Slider.SliderValue;
		}

		private void Slider_SliderMoseDown()
		{
			// Pauses ticks during a drag so the timer does not move the thumb under the mouse.
			// PlayStatus is left unchanged.
			PlayerTimer.Stop();
		}

		private void Slider_SliderMoseUp()
		{
			// Resumes only if the bar was playing before the drag.
			if (PlayStatus == TrendPlayStatus.Play)
			{
				PlayerTimer.Start();
			}

			WeldalioBratenor.Current.SendActionNew(24889, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
				new[]
				{
					BratenorName, "进度条"
				});
		}

		/// <summary>
		/// 判断是否可播放的时间点
		/// </summary>
		public DateTime MinTime { get; private set; }

		/// <summary>
		/// 判断是否可播放的时间点
		/// </summary>
		public DateTime MaxTime { get; private set; }

		public DateTime ResetTime { get; private set; }
		/// <summary>
		/// 分时数据最后一条的时间，用于筛选时间差的播放数据
		/// </summary>
		public DateTime LastDataTime { get; set; }

		private DateTime _playDate;

		/// <summary>
		/// Stored without its time of day. Assigning another time on the same date changes nothing
		/// and does not rebuild.
		/// </summary>
		public DateTime PlayDate
		{
			get => _playDate;
			set
			{
				var date = value.Date;
				if (_playDate == date)
					return;

				_playDate = date;
				ResetMinMaxTime();
			}
		}

		/// <summary>
		/// Whether the auction span is prepended to TimeSpanList. Any change triggers a rebuild
		/// through ResetMinMaxTime.
		/// </summary>
		private bool? _isShowAution;
		/// <summary>
		/// 是否显示集合竞价线
		/// </summary>
		public bool? IsShowAution
		{
			get => _isShowAution;
			set
			{
				if (_isShowAution == value)
					return;

				_isShowAution = value;
				ResetMinMaxTime();
			}
		}

		/// <summary>
		/// 清空最后一条分时数据的时间
		/// </summary>
		public void ClearLastDataTime()
		{
			LastDataTime = DateTime.MinValue;
		}

		private DateTime _playTime;

		/// <summary>
		/// Clamps the value in two stages. It first bounds it to MinTime..MaxTime, and passing
		/// MaxTime also stops playback.
		/// </summary>
		private DateTime PlayTime
		{
			get => _playTime;
			set
			{
				var time = value;
				if (time < MinTime)
				{
					time = MinTime;
				}
				else if (time > MaxTime)
				{
					time = MaxTime;
					StopPlay();
				}
				// A time on LastDataTime's day but later than it is pulled back to the last time
				// that has data. After ClearLastDataTime the dates never match, so this step is
				// skipped.
				if ((LastDataTime.Date == time.Date) && (time > LastDataTime))
				{
					DateTime tempTime;
					if (TimeSpanList != null && TimeSpanList.Any())
					{
						tempTime = TimeSpanList.First().start;
						// Walks spans in order. If LastDataTime lies inside a span, that moment is
						// used. If a span starts after it, the previous span's stop is used.
						// Example: spans 09:30–11:30 and 13:00–15:00 with LastDataTime 12:10 turn
						// a request for 14:00 into 11:30 and stop playback.
						foreach (var tradeTimeSpan in TimeSpanList)
						{
							if (tradeTimeSpan.start <= LastDataTime && tradeTimeSpan.stop >= LastDataTime)
							{
								tempTime = LastDataTime;
								break;
							}
							else if (tradeTimeSpan.start > LastDataTime)
							{
								break;
							}
							else
							{
								tempTime = tradeTimeSpan.stop;
							}
						}
					}
					else
					{
						tempTime = LastDataTime;
					}
					time = tempTime;
					StopPlay();
				}
				// The field is written before UpdateTipsText and ShowPlayTrend, because both read
				// the new value.
				_playTime = time;
				Slider.SliderValue = time;
				UpdateTipsText();
				ShowPlayTrend();
			}
		}

		private string _tipsTextKey;

		/// <summary>
		/// When non-empty, the readout shows this localized message instead of the play time.
		/// </summary>
		public string TipsTextKey
		{
			get => _tipsTextKey;
			set
			{
				_tipsTextKey = value;
				UpdateTipsText();
			}
		}

		/// <summary>
		/// Applies a data-loading state to the bar's colors, enabled controls, readout and play
		/// icon.
		/// </summary>
		public void UpdateEnabled(TrendDataReplyStatus status)
		{
			var oldStatus = ReplyStatus;
			ReplyStatus = status;

			switch (status)
			{
				case TrendDataReplyStatus.AllReady:
				{
					SetIconBrushesKey(BrushKeys.Gray8, BrushKeys.Blue6);
					SetUIElementEnable(true, true);
					TipsTextKey = string.Empty;
					// Resets PlayStatus to Stop first, so StartPlay's guard lets it start.
					SetLblStatusPlay();

					// If data was loaded because the user pressed play, playback begins at once.
					// Otherwise the bar jumps to the end.
					if (oldStatus == TrendDataReplyStatus.PlayRequest)
					{
						StartPlay();
					}
					else
					{
						GoToEndTime();
					}
				}
					break;
				case TrendDataReplyStatus.NoRequest:
				{
					SetIconBrushesKey(BrushKeys.Gray6, BrushKeys.Blue6);
					// Only the play icon stays enabled, so the user can still trigger a load
					// through SwitchPlayStatus.
					SetUIElementEnable(false, true);
					TipsTextKey = string.Empty;
					SetLblStatusPlay();
				}
					break;
				case TrendDataReplyStatus.NomalRequest:
				{
					SetIconBrushesKey(BrushKeys.Gray6, BrushKeys.Blue6);
					SetUIElementEnable(false, false);
					TipsTextKey = "TrendPlayBack.PlaybackLoading";
					SetLblStatusPlay();
				}
					break;
				case TrendDataReplyStatus.PlayRequest:
				{
					SetIconBrushesKey(BrushKeys.Gray6, BrushKeys.Gray6);
					SetUIElementEnable(false, false);
					TipsTextKey = "TrendPlayBack.PlaybackLoading";
					// Shows the pause icon and sets PlayStatus to Play while loading, without
					// starting the timer. That PlayRequest status lets AllReady auto-start
					// playback later.
					SetLblStatusPause();
				}
					break;
				case TrendDataReplyStatus.NoResult:
				{
					SetIconBrushesKey(BrushKeys.Gray6, BrushKeys.Gray6);
					SetUIElementEnable(false, false);
					TipsTextKey = "TrendPlayBack.NoPlaybackResult";
					SetLblStatusPause();
				}
					break;
			}
		}

		/// <summary>
		/// The play icon is enabled separately from every other control, including the slider and
		/// the speed combo.
		/// </summary>
		private void SetUIElementEnable(bool otherEnable, bool playEnable)
		{
			PlayIcon.IsEnabled = playEnable;
			PauseIcon.IsEnabled = otherEnable;
			RewindToStartIcon.IsEnabled = otherEnable;
			RewindIcon.IsEnabled = otherEnable;
			FastForwardIcon.IsEnabled = otherEnable;
			FastToEndIcon.IsEnabled = otherEnable;
			Slider.IsEnabled = otherEnable;
			CmbPleySpeed.IsEnabled = otherEnable;
		}

		private void SetIconBrushesKey(string otherKey, string playKey)
		{
			PlayIcon.SetIconFillKeyWithReference(playKey);
			PauseIcon.SetIconFillKeyWithReference(otherKey);
			RewindToStartIcon.SetIconFillKeyWithReference(otherKey);
			RewindIcon.SetIconFillKeyWithReference(otherKey);
			FastForwardIcon.SetIconFillKeyWithReference(otherKey);
			FastToEndIcon.SetIconFillKeyWithReference(otherKey);
		}

		private void UpdateTipsText()
		{
			if (string.IsNullOrEmpty(TipsTextKey))
			{
				// Reads the field rather than the property, because the property's setter is what
				// calls this method.
				TimeTbk.Text = _playTime.ToString(TimeFormat);
			}
			else
			{
				TimeTbk.set_ui_text(TipsTextKey);
			}
		}

		/// <summary>
		/// Elapsed runs on a thread-pool thread, so all state changes are posted to the UI
		/// dispatcher.
		/// </summary>
		private void PlayerTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(delegate
			{
				// A tick can still be queued after playback stopped. It is discarded here instead
				// of advancing the time.
				if (PlayStatus == TrendPlayStatus.Stop)
				{
					StopPlay();
				}
				else
				{
					var speedLevel = State.SpeedLevel;
					// At speeds up to 30, each tick adds 1 s at speed ticks per second. Above 30,
					// each tick adds speed/30 s at 30 ticks per second. At 120, every 33.3 ms adds
					// 4 s, which is 120 s of trend per real second.
					PlayTime = speedLevel > MaxTimerSpeed ? PlayTime.AddSeconds(speedLevel * 1.0d / MaxTimerSpeed) : PlayTime.AddSeconds(1);
				}
			}));
		}

		private void ShowPlayTrend()
		{
			if (CurTimeChanged == null)
				return;
			CurTimeChanged(this, Security, PlayTime);
		}

		#region 核心功能<播放用到的图标>

		/// <summary>
		/// The fill colors given here are initial only. SetIconBrushesKey replaces them on each
		/// UpdateEnabled call.
		/// </summary>
		private WeldalioIcon PlayIcon { get; } = new WeldalioIcon("DrawingGroup.Play", BrushKeys.Blue6, BrushKeys.C4)
		{
			IconStretch = Stretch.None
		};

		private WeldalioIcon PauseIcon { get; } = new WeldalioIcon("DrawingGroup.Pause", BrushKeys.Gray8, BrushKeys.C4)
		{
			IconStretch = Stretch.None
		};

		private WeldalioIcon RewindToStartIcon { get; } = new WeldalioIcon("DrawingGroup.RewindToStart", BrushKeys.Gray8, BrushKeys.C4)
		{
			IconStretch = Stretch.None
		};

		private WeldalioIcon RewindIcon { get; } = new WeldalioIcon("DrawingGroup.Rewind", BrushKeys.Gray8, BrushKeys.C4)
		{
			IconStretch = Stretch.None
		};

		private WeldalioIcon FastForwardIcon { get; } = new WeldalioIcon("DrawingGroup.FastForward", BrushKeys.Gray8, BrushKeys.C4)
		{
			IconStretch = Stretch.None
		};

		private WeldalioIcon FastToEndIcon { get; } = new WeldalioIcon("DrawingGroup.FastToEnd", BrushKeys.Gray8, BrushKeys.C4)
		{
			IconStretch = Stretch.None
		};
		#endregion

		private UIElement InitControls()
		{
			// The slider, time readout, transport buttons and speed selector are laid out in one
			// grid, docked at the top of a 60-pixel panel.
			var sliderGird = new Grid()
			{
				Margin = new Thickness(50, 0, 50, 0),
			};
			sliderGird.AddRows(new GridLength(20, GridUnitType.Star), GridLength.Auto, new GridLength(12, GridUnitType.Pixel));
			sliderGird.AddColumns(new GridLength(10, GridUnitType.Star), GridLength.Auto, new GridLength(10, GridUnitType.Star));

			var dock = new DockPanel()
			{
				Height = 60,
			};
			dock.AddChild(sliderGird, Dock.Top);

			this.SetBackgroundKey(BrushKeys.F3);
			Slider.SetBackgroundKey(BrushKeys.F3);

			sliderGird.AddChild(Slider, 0, 3, 0);
			sliderGird.AddChild(TimeTbk, 0, 1);
			TimeTbk.SetForegroundKey(BrushKeys.Gray8);

			var backTimeDock =
				new DockPanel() { LastChildFill = false, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 3, 0, 0) };

			LblBackToStart.Content = RewindToStartIcon;
			LblRewind10Min.Content = RewindIcon;
			LblPlayPause.Content = PlayIcon;
			LblFast10Min.Content = FastForwardIcon;
			LblGoToEnd.Content = FastToEndIcon;

			LblBackToStart.MouseLeftButtonDown += LblBackToStart_MouseLeftButtonDown;
			LblRewind10Min.MouseLeftButtonDown += LblRewind10Min_MouseLeftButtonDown;
			LblPlayPause.MouseLeftButtonDown += LblPlayPause_MouseLeftButtonDown;
			LblFast10Min.MouseLeftButtonDown += LblFast10Min_MouseLeftButtonDown;
			LblGoToEnd.MouseLeftButtonDown += LblGoToEnd_MouseLeftButtonDown;

			LblBackToStart.set_text_tooltip("TrendPlayBack.ToolTip.BackToStart");
			LblRewind10Min.set_text_tooltip("TrendPlayBack.ToolTip.Rewind10Min");
			LblPlayPause.set_text_tooltip("TrendPlayBack.ToolTip.Play");
			LblFast10Min.set_text_tooltip("TrendPlayBack.ToolTip.Fast10Min");
			LblGoToEnd.set_text_tooltip("TrendPlayBack.ToolTip.GoToEnd");

			backTimeDock.AddChild(LblBackToStart, Dock.Left);
			backTimeDock.AddChild(LblRewind10Min, Dock.Left);
			backTimeDock.AddChild(LblPlayPause, Dock.Left);
			backTimeDock.AddChild(LblFast10Min, Dock.Left);
			backTimeDock.AddChild(LblGoToEnd, Dock.Left);
			sliderGird.AddChild(backTimeDock, 1, 1);

			var speedLevelDock = new DockPanel()
			{
				LastChildFill = true,
				HorizontalAlignment = HorizontalAlignment.Right,
				Margin = new Thickness(0, 0, 6, 0)
			};
			var speedLevelTbk = new TextBlock
			{
				Margin = new Thickness(0, 0, 12, 0)
			};
			speedLevelTbk.set_ui_text("TrendPlayBack.PlaySpeed");
			speedLevelTbk.SetForegroundKey(BrushKeys.Gray8);
			CmbPleySpeed.SetForegroundKey(BrushKeys.Gray8);
			speedLevelDock.AddChild(speedLevelTbk, Dock.Left);
			speedLevelDock.AddChild(CmbPleySpeed, Dock.Left);
			sliderGird.AddChild(speedLevelDock, 2, 1);

			InitSpeedLevel();
			return dock;
		}

		private void InitSpeedLevel()
		{
			// The handler is detached while items are filled, so choosing the stored level does
			// not run SetPlayerTimerInternl or report an action. The interval is applied later by
			// Reload.
			CmbPleySpeed.SelectionChanged -= SpeedCmb_SelectionChanged;
			CmbPleySpeed.Items.Clear();
			foreach (int item in SpeedLevels)
			{
				var cmbItem = new ComboBoxItem
				{
					Content = Languages.GetCurrentLanguageText(string.Format("{0}倍", item)),
					Tag = item
				};
				CmbPleySpeed.Items.Add(cmbItem);
				if (item == State.SpeedLevel)
				{
					CmbPleySpeed.SelectedItem = cmbItem;
				}
			}

			// If State.SpeedLevel matches no listed level, the last entry is selected.
			if (CmbPleySpeed.SelectedIndex == -1)
			{
				CmbPleySpeed.SelectedIndex = CmbPleySpeed.Items.Count - 1;
			}

			CmbPleySpeed.SelectionChanged += SpeedCmb_SelectionChanged;
		}

		private void SpeedCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Applies the new speed immediately; a running timer keeps running with the new
			// interval.
			SetPlayerTimerInternl();
			WeldalioBratenor.Current.SendActionNew(24889, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
				new[]
				{
					BratenorName, "播放倍速"
				});
		}

		#region 事件处理
		/// <summary>
		/// 回到起点时间
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LblBackToStart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			BackToStart();
			WeldalioBratenor.Current.SendActionNew(24886, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
				new[]
				{
					BratenorName, "起点"
				});
		}

		/// <summary>
		/// 快退10分钟按钮
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LblRewind10Min_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			BackTenMinutes();
		}

		/// <summary>
		/// 播放/暂停按钮
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LblPlayPause_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			SwitchPlayStatus();
		}

		/// <summary>
		/// 快进10分钟按钮
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LblFast10Min_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			FastTenMinutes();
		}

		/// <summary>
		/// 快进到结束时间
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LblGoToEnd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			GoToEndTime();
			WeldalioBratenor.Current.SendActionNew(24887, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
				new[]
				{
					BratenorName, "终点"
				});
		}

		/// <summary>
		/// 切换播放状态
		/// </summary>
		public void SwitchPlayStatus()
		{
			if (ReplyStatus != TrendDataReplyStatus.AllReady)
			{
				// Before data is loaded, pressing play while idle with no request made asks the
				// owner to load data as a PlayRequest. Any other non-ready state ignores the
				// press.
				if (PlayStatus == TrendPlayStatus.Stop && ReplyStatus == TrendDataReplyStatus.NoRequest)
				{
					RequestTrendDetailsData?.Invoke(TrendDataReplyStatus.PlayRequest);
				}
				return;
			}

			if (PlayStatus == TrendPlayStatus.Play)
			{
				StopPlay();
				WeldalioBratenor.Current.SendActionNew(24875, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
					new[]
					{
						BratenorName, "播放"
					});
			}
			else
			{
				StartPlay();
				WeldalioBratenor.Current.SendActionNew(24879, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
					new[]
					{
						BratenorName, "暂停"
					});
			}
		}

		/// <summary>
		/// 回到起点
		/// </summary>
		public void BackToStart()
		{
			if (ReplyStatus != TrendDataReplyStatus.AllReady)
				return;

			// Moves the position without changing PlayStatus, so a playing bar continues from the
			// start.
			PlayTime = MinTime;
		}

		/// <summary>
		/// 快退10分钟
		/// </summary>
		public void BackTenMinutes()
		{
			if (ReplyStatus != TrendDataReplyStatus.AllReady)
				return;

			// Steps ten clock minutes and can land in the gap between trading spans. The setter
			// only clamps to the overall range and to LastDataTime.
			PlayTime = PlayTime.AddMinutes(-10);
			WeldalioBratenor.Current.SendActionNew(24881, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
				new[]
				{
					BratenorName, "快退"
				});
		}

		/// <summary>
		/// 快进10分钟
		/// </summary>
		public void FastTenMinutes()
		{
			if (ReplyStatus != TrendDataReplyStatus.AllReady)
				return;

			PlayTime = PlayTime.AddMinutes(10);
			WeldalioBratenor.Current.SendActionNew(24884, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
				new[]
				{
					BratenorName, "快进"
				});
		}

		/// <summary>
		/// 跳转到最后
		/// </summary>
		public void GoToEndTime()
		{
			// Also allowed in NoRequest, so the bar can sit at its end position before any data
			// has been requested.
			if (ReplyStatus != TrendDataReplyStatus.AllReady && ReplyStatus != TrendDataReplyStatus.NoRequest)
				return;

			PlayTime = MaxTime;
		}
		#endregion
	}
}
