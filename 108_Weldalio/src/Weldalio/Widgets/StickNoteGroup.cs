/*
 * Edits the sticky notes kept for one security: earlier notes listed in a scroll area, a new note
 * to type into, and a title box with confirm and cancel buttons. When loaded, it reads the stored
 * notes and title from the sticky-note manager and starts an async request for the security's name
 * to build the window title. Confirm, or Cancel after the user agrees to save, runs SaveNote.
 * SaveNote runs a content-security check on the title and on each edited note, then writes the
 * notes and the title back. After that it raises CloseWindow and tells every IUpdateNote in the
 * main window to refresh. The IsSave flag makes a second save on the same instance return true
 * without doing anything.
 */
using Weldalio.Api.Quotes.Cache;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using Weldalio.UI;
using Weldalio.Context;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Util;
using Weldalio.Core.Extension;
using Weldalio.Sdk.ContentSecurity;
using GridExtension = Weldalio.UI.Controls.GridExtension;
using SecurityAppId = Weldalio.Sdk.ContentSecurity.SecurityAppId;

namespace Weldalio.Widgets
{
	/// <summary>
	/// 便签编辑组件
	/// </summary>
	public class StickNoteGroup : UserControl, ICloseWindow, ILogicSealMember
	{
		WeldalioStatisticsTextBox TxtDescription;
		Button ConfirmButton;
		DockPanel MainConfirmPanel;
		Button CancelButton;

		private readonly DockPanel group_panel = new DockPanel();

		Security _security = Security.BadSecurity;

		/// <summary>
		/// A null or bad security is swapped for a fixed fallback, so later code can read
		/// security.Code without a null check.
		/// </summary>
		public Security security
		{
			get => _security;
			set
			{
				_security = value;
				if (Security.IsNullOrBad(_security))
				{
					_security = new Security("USHI", new Code("1A0001"));
				}
			}
		}

		public bool isLogicSealMember
		{
			get => true;
			set { }
		}

		public XmlDocument notes_xml = new XmlDocument();

		public StickNoteGroup()
		{

			var tv = new ScrollViewer { Content = this.group_panel };
			var account = Sdk.NewProtocol.CurrentToken.Info.Account;

			tv.Margin = new Thickness(2);
			var grid = new System.Windows.Controls.Grid();
			GridExtension.SetBackgroundKey(grid, BrushKeys.F2);
			// The star row holds the scrolling note list and takes the leftover height; the
			// 50-pixel row holds the confirm panel.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Pixel) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) });

			// Must run before the lines below, because it is what assigns MainConfirmPanel and
			// TxtDescription.
			InitConfirmPanel();

			DockPanel.SetDock(tv, Dock.Top);
			DockPanel.SetDock(MainConfirmPanel, Dock.Bottom);

			Grid.SetColumn(tv, 0);
			Grid.SetColumn(MainConfirmPanel, 0);

			Grid.SetRow(tv, 0);
			Grid.SetRow(MainConfirmPanel, 1);

			grid.Children.Add(tv);
			grid.Children.Add(MainConfirmPanel);
			this.Content = grid;

			Loaded += new RoutedEventHandler(this.Stick_note_group_Loaded);
			PreviewKeyDown += Stick_note_group_PreviewKeyDown;

		}

		private void Stick_note_group_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
		}

		/// <summary>
		/// 关闭窗口事件
		/// </summary>
		/// <param name="isConfirm"></param>
		public event CloseWindowHandle CloseWindow;

		/// <summary>
		/// 在初始化时,查看该用户的组是否被创建,如果被创建,则进行读取,若没有创建,则重新创建
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Stick_note_group_Loaded(object sender, RoutedEventArgs e)
		{
			var account = Sdk.NewProtocol.CurrentToken.Info.Account;

			SecurityStickyNote note_info = WidgetPluginService.StickyNoteManager.GetStickyNote(security);

			// 设置便签标题
			if (null != note_info && note_info.Title != null)
			{
				TxtDescription.Text = note_info.Title;
			}

			// The new, empty note is stamped with the current local time in the same text form as
			// stored notes. IsModifyed is set to true so SaveNote will pick it up.
			var group_stick_note = new Stickynote(account, DateTime.Now.ToString("yyyy年MM月dd日 tt HH:mm:ss"))
			{
				IsModifyed = true,
			};
			group_stick_note.delete_button.Visibility = Visibility.Hidden;
			group_stick_note.note_box.Focus();
			group_stick_note.MinHeight = 180;

			if (null != note_info)
			{
				// Stored notes are docked to the bottom in the order they are read, so each later
				// one sits above the earlier ones.
				foreach (var now in note_info.StickyNotes)
				{
					var a = new Stickynote(account, now.TimeStamp);

					a.note_box.Text = now.Content;

					this.group_panel.AddChild(a, Dock.Bottom);
				}
			}

			group_stick_note.note_box.Focusable = true;
			// Added last, so with DockPanel's default LastChildFill it fills the space the stored
			// notes leave. GetIsTip and the focus call below both find it as the final child.
			this.group_panel.AddChild(group_stick_note, Dock.Top);
			(this.group_panel.Children[this.group_panel.Children.Count - 1] as Stickynote).note_box.Focus();
			this.DoRequest(sender);
		}

		private async void DoRequest(object sender)
		{
			// The window title is only changed when the control is hosted in a window, and the
			// code assumes that window is a WeldalioWindow.
			var b = Window.GetWindow(sender as DependencyObject);
			if (b != null)
			{
				string format = "股市便签 ({0}{1} Alt+Q 快速调用)";
				string stockname = string.Empty;
				(b as WeldalioWindow).CaptionBar.Title.Margin =
					new Thickness(5, 0, 0, 0);
				stockname = string.Format(Sdk.Helpers.StickyNotesTitle, security.Code.ToString());
				if (Security.IsNullOrBad(security))
				{
					return;
				}
				// Asks only for the security_name field. The window title is rewritten only if the
				// reply contains a name for this security, so without one the existing title
				// stays.
				var dataResponseV2WithCacheInfo = await Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { security }, new QuoteField[] { QuoteFields.security_name }, "");

				var response = new RealtimeReplyDataWithCache(dataResponseV2WithCacheInfo);
				dataResponseV2WithCacheInfo.RealTimeResponse.Reset();
				object obj;
				if (response.Data.ContainsKey(security) && response.Data[security].TryGetValue(QuoteFields.security_name, out obj))
				{
					String titel = string.Format(format, obj.ValueAsString(), security.Code.ToString());
					b.Title = titel;
					(b as WeldalioWindow).SetTitleContent(titel);
				}
			}
		}
		private DockPanel InitConfirmPanel()
		{
			// LastChildFill is false and every child is docked to the right, so children line up
			// from the right edge in the order they are added: Cancel, then Confirm, then the
			// title box, then the tip label.
			MainConfirmPanel = new DockPanel
			{
				Height = 40,
				LastChildFill = false,
				VerticalAlignment = VerticalAlignment.Center
			};
			ConfirmButton = new WeldalioPrimaryButton
			{
				Margin = new Thickness(5),
				MinWidth = 60
			};
			ConfirmButton.Click += this.ConfirmButton_Click;
			CancelButton = new WeldalioSecondaryButton
			{
				Margin = new Thickness(5, 5, 20, 5),
				MinWidth = 60,
				ContentKey = "Common.DialogCancel"
			};
			CancelButton.Click += this.CancelButton_Click;

			Label TipTextMark = new Label
			{
				VerticalAlignment = VerticalAlignment.Center,
			};
			TipTextMark.SetContentKey("Charting.MyNotes.TipTextMark");

			TxtDescription = new WeldalioStatisticsTextBox
			{
				PreviewTextKey = "Common.MaxEightChar",
				MaxLength = 8,
				Width = 160,
				Margin = new Thickness(0, 0, 10, 0)
			};

			DockPanel.SetDock(CancelButton, Dock.Right);
			DockPanel.SetDock(ConfirmButton, Dock.Right);
			DockPanel.SetDock(TxtDescription, Dock.Right);
			DockPanel.SetDock(TipTextMark, Dock.Right);
			this.MainConfirmPanel.Children.Add(CancelButton);
			this.MainConfirmPanel.Children.Add(ConfirmButton);
			this.MainConfirmPanel.Children.Add(TxtDescription);
			this.MainConfirmPanel.Children.Add(TipTextMark);
			return MainConfirmPanel;
		}
		private async void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			var parent_window = Window.GetWindow(sender as DependencyObject);
			// Tag is set to "IsConfirm" here, so the "true" check below passes unless something
			// else sets Tag to "true" in between. The window then closes, unless saving failed, in
			// which case Tag is cleared and the window stays open.
			parent_window.Tag = "IsConfirm";

			var SaveNoteResult = true;

			// The save prompt appears only when GetIsTip reports something to save. If the user
			// declines, SaveNoteResult stays true and the window closes without saving.
			if (true == this.GetIsTip())
			{
				var isClose = Sdk.Helpers.TipIsClose("Common.Tip.MyNotes.IsNeedSave") == true;
				if (isClose)
				{
					parent_window.IsEnabled = false;
					SaveNoteResult = await this.SaveNote(sender);
					parent_window.IsEnabled = true;
				}
			}
			if (parent_window.Tag == null || (String)parent_window.Tag != "true")
			{
				if (!SaveNoteResult)
				{
					parent_window.Tag = null;
					return;
				}

				parent_window.Close();
				return;
			}
		}

		private bool IsSave = false;

		/// <summary>
		/// Returns false, and focuses the offending box, as soon as any content-security check
		/// fails; nothing is written in that case.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> SaveNote(object sender)
		{
			if (IsSave == false)
			{
				Boolean IsSuccess = await ContentSecurityTip.ContentSecurityTipAsync(SecurityAppId.笔记, TxtDescription.Text,
					TxtDescription, (0, 4));
				if (IsSuccess == false)
				{
					TxtDescription.Focus();
					return false;
				}
				// Only visible, modified notes with text are checked; the loop assumes every child
				// of the panel is a Stickynote.
				foreach (Stickynote curr_note in this.group_panel.Children)
				{
					if (curr_note.Visibility == Visibility.Visible && curr_note.IsModifyed)
					{

						if (!string.IsNullOrEmpty(curr_note.note_box.Text))
						{
							IsSuccess = await ContentSecurityTip.ContentSecurityTipAsync(SecurityAppId.笔记, curr_note.note_box.Text,
								curr_note.note_box, (0, 4));
							if (IsSuccess == false)
							{
								curr_note.note_box.Focus();
								return false;
							}
						}

					}
				}
				var parent_window = Window.GetWindow(sender as DependencyObject);
				parent_window.IsEnabled = true;
				List<StickyNote> notes = new List<StickyNote>();

				List<string> timestampList = new List<string>();

				// Visible notes that are enabled, modified and non-empty become the notes to save.
				// The timestamps of all non-visible notes are collected into a separate list that
				// is passed with them.
				foreach (Stickynote curr_note in this.group_panel.Children)
				{
					if (curr_note.Visibility == Visibility.Visible)
					{
						if (curr_note.note_box.IsEnabled && curr_note.IsModifyed && curr_note.note_box.Text != "")
						{
							var note = new StickyNote();
							note.TimeStamp = curr_note.m_tag_string;
							note.Content = curr_note.note_box.Text;

							notes.Add(note);
						}
						continue;
					}
					timestampList.Add(curr_note.m_tag_string);
				}
				WidgetPluginService.StickyNoteManager.SetStickyNote(security, notes, timestampList);

				WidgetPluginService.StickyNoteManager.SetStickyNoteTitle(security, TxtDescription.Text, true, true);

				if (this.CloseWindow != null)
				{
					this.CloseWindow(true);
				}

				// Searches the main window's visual tree and asks every IUpdateNote element to
				// refresh, so other views pick up the saved notes.
				foreach (IUpdateNote visual in VirtualTreeHelpers.FindVisualChildren<IUpdateNote>((DependencyObject)Application.Current.MainWindow))
				{
					visual.UpdateNote();
				}
				IsSave = true;
			}
			return true;
		}

		public Image GetResImage(string path)
		{
			// The path is appended directly to the application's base directory to build the file
			// URI.
			ImageSource imageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + path));
			Image image = new Image();
			image.Source = imageSource;
			return image;
		}

		/// <summary>
		/// 确认按钮事件,保存该用户的便签
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void ConfirmButton_Click(object sender, RoutedEventArgs e)
		{
			var parent_window = Window.GetWindow(sender as DependencyObject);
			parent_window.Tag = "IsConfirm";
			// The window is disabled while the async save runs, which blocks repeated clicks, and
			// is enabled again afterwards whatever the result.
			parent_window.IsEnabled = false;
			var SaveNoteResult = await this.SaveNote(sender);
			parent_window.IsEnabled = true;
			if (parent_window.Tag == null || (String)parent_window.Tag != "true")
			{
				if (!SaveNoteResult)
				{
					parent_window.Tag = null;
					return;
				}

				parent_window.Close();
				return;
			}
		}

		/// <summary>
		/// 是否是提示用户
		/// </summary>
		/// <returns></returns>
		public bool GetIsTip()
		{
			// A collapsed child counts as a pending change. Otherwise, text typed in the last
			// child, the new note added on load, also counts.
			foreach (var item in this.group_panel.Children)
			{
				if ((item as Stickynote).Visibility == Visibility.Collapsed)
				{
					return true;
				}
			}
			if (!String.IsNullOrEmpty((this.group_panel.Children[this.group_panel.Children.Count - 1] as Stickynote).note_box.Text))
			{
				return true;
			}
			return false;
		}
	}
}
