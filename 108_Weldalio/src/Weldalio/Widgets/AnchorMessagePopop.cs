/*
 * Builds a popup card that describes a live-stream anchor and fills it from an Anchor object. The
 * constructor creates every control and lays them out in a vertical stack of captioned sections
 * through Create_Dockpanel. It then wraps the stack in a blue-bordered Border that becomes the
 * popup's child. Assigning CurrentAnchor calls UpdateUI, which writes the avatar, introduction,
 * circle name, up to three key tags and the certification details into those same controls. The
 * controls are reused across assignments, so UpdateUI resets visibility and the tag children each
 * time before filling them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
namespace Weldalio.Widgets
{
	internal class AnchorMessagePopop : Popup
	{
		private StackPanel Content_Panel;
		private Border Content_Border;
		private Label HeadImage;
		private TextBlock txtInfo;
		private Label CircleNameLabel;
		private Label TagsLabel;
		private Label HeadImage1;
		private WrapPanel Wrap_Panel;
		private TextBlock CertificatedTitle;
		private TextBlock certNoTextBlock;
		private TextBlock brokeragenameTextBlock;
		private TextBlock locationTextBlock;
		private TextBlock departnameTextBlock;
		private Anchor _Anchor;
		/// <summary>
		/// Setting this property is the only path shown that refreshes the popup. The setter
		/// redraws even when the same anchor is assigned again, and a null value is stored but
		/// leaves the displayed content unchanged.
		/// </summary>
		public Anchor CurrentAnchor
		{
			get
			{
				return this._Anchor;
			}
			set
			{
				this._Anchor = value;
				this.UpdateUI(this._Anchor);
			}
		}
		/// <summary>
		/// Copies one anchor's data into the prebuilt controls. Any exception is caught and
		/// discarded, so controls updated before the throw keep the new values while later ones
		/// keep those of the previous anchor.
		/// </summary>
		private void UpdateUI(Anchor _Anchor)
		{
			try
			{
				if (_Anchor == null)
				{
					return;
				}
				// An Fid of "-100" replaces the avatar URL with a bundled resource image; both
				// avatar labels always receive the same picture.
				if (_Anchor.Fid == "-100")
				{
					HeadImage.Content = LiveShowCacheData.GetResImage("res/iwencai.png");
					HeadImage1.Content = LiveShowCacheData.GetResImage("res/iwencai.png");
				}
				else
				{
					HeadImage.Content = LiveShowCacheData.get_Fill_image(_Anchor.AvatarUrl);
					HeadImage1.Content = LiveShowCacheData.get_Fill_image(_Anchor.AvatarUrl);
				}
				// The nine leading spaces indent the first line of the wrapped introduction; a
				// null introduction clears the text.
				this.txtInfo.Text = ((_Anchor.Introduction == null) ? "" : ("         " + _Anchor.Introduction));
				this.CircleNameLabel.Content = ((_Anchor.CircleName == null) ? "" : _Anchor.CircleName);
				// Collapsed first so a title from the previous anchor is hidden when this one has
				// none; the old Text stays but is not shown.
				this.CertificatedTitle.Visibility = Visibility.Collapsed;
				if (_Anchor.CertificatedTitle != null && _Anchor.CertificatedTitle.Length > 0)
				{
					this.CertificatedTitle.Visibility = Visibility.Visible;
					this.CertificatedTitle.Text = _Anchor.CertificatedTitle;
				}
				// The panel is cleared first, so the tags of the previous anchor do not stay
				// visible when KeyTags is null.
				this.Wrap_Panel.Children.Clear();
				if (_Anchor.KeyTags != null)
				{
					// The normalization writes back into the anchor's own KeyTags, so the Anchor
					// object itself is changed. Example: ["stocks", "funds"] loses its brackets
					// and quotes to become stocks, funds, which splits into "stocks" and " funds".
					_Anchor.KeyTags = _Anchor.KeyTags.Replace("[", "");
					_Anchor.KeyTags = _Anchor.KeyTags.Replace("]", "");
					_Anchor.KeyTags = _Anchor.KeyTags.Replace("\r\n", "");
					_Anchor.KeyTags = _Anchor.KeyTags.Replace("\"", "");
					string[] array = _Anchor.KeyTags.Split(new char[]
					{
						','
					});
					// A borderless spacer label 10 wide is placed before the tags as a left
					// indent. An empty KeyTags string still splits into one empty element, which
					// gives one empty bordered tag.
					this.Wrap_Panel.Children.Add(new Label
					{
						Width = 10.0,
						BorderThickness = ThickNessHelper.zero
					});
					for (int i = 0; i < array.Length; i++)
					{
						// Only the first three tags are shown; any further elements are ignored.
						if (i >= 3)
						{
							break;
						}
						// All spaces are removed from the first tag. Later tags are trimmed of the
						// space left over from ", " separators.
						if (i == 0)
						{
							array[i] = array[i].Replace(" ", "");
						}
						array[i] = array[i].Trim();
						ContentControl contentControl = new Label
						{
							Content = array[i],
							Margin = new Thickness(3.0, 5.0, 3.0, 3.0),
							BorderThickness = new Thickness(1.0),
							HorizontalContentAlignment = HorizontalAlignment.Center
						};
						contentControl.SetBorderBrushKey(BrushKeys.L2);
						this.Wrap_Panel.Children.Add(contentControl);
					}
				}
				// All four detail blocks are collapsed and recolored before they are refilled, so
				// fields that this anchor lacks do not show the previous anchor's values.
				this.certNoTextBlock.Visibility = Visibility.Collapsed;
				this.brokeragenameTextBlock.Visibility = Visibility.Collapsed;
				this.locationTextBlock.Visibility = Visibility.Collapsed;
				this.departnameTextBlock.Visibility = Visibility.Collapsed;
				CertificatedTitle.SetForegroundKey(BrushKeys.C2);
				certNoTextBlock.SetForegroundKey(BrushKeys.C2);
				brokeragenameTextBlock.SetForegroundKey(BrushKeys.C2);
				locationTextBlock.SetForegroundKey(BrushKeys.C2);
				departnameTextBlock.SetForegroundKey(BrushKeys.C2);
				// With IsMutiLive "0", only the first message in ListAnchorMsg is used, and each
				// non-empty field becomes visible with its prefix. An empty list, or an IsMutiLive
				// value other than "0" and "1", leaves all four blocks collapsed.
				if (_Anchor.ListAnchorMsg.Count != 0 && _Anchor.IsMutiLive == "0")
				{
					if (_Anchor.ListAnchorMsg[0].certNo != null && _Anchor.ListAnchorMsg[0].certNo.Length > 0)
					{
						this.certNoTextBlock.Visibility = Visibility.Visible;
						this.certNoTextBlock.Text = "证券职业资格号: " + _Anchor.ListAnchorMsg[0].certNo;
					}
					if (_Anchor.ListAnchorMsg[0].brokeragename != null && _Anchor.ListAnchorMsg[0].brokeragename.Length > 0)
					{
						this.brokeragenameTextBlock.Visibility = Visibility.Visible;
						this.brokeragenameTextBlock.Text = "所在机构: " + _Anchor.ListAnchorMsg[0].brokeragename;
					}
					if (_Anchor.ListAnchorMsg[0].location != null && _Anchor.ListAnchorMsg[0].location.Length > 0)
					{
						this.locationTextBlock.Visibility = Visibility.Visible;
						this.locationTextBlock.Text = "所在地: " + _Anchor.ListAnchorMsg[0].location;
					}
					if (_Anchor.ListAnchorMsg[0].departname != null && _Anchor.ListAnchorMsg[0].departname.Length > 0)
					{
						this.departnameTextBlock.Visibility = Visibility.Visible;
						this.departnameTextBlock.Text = "营业部: " + _Anchor.ListAnchorMsg[0].departname;
						// This return only ends the method early; no step follows, so it has the
						// same effect as falling through.
						return;
					}
				}
				else if (_Anchor.ListAnchorMsg.Count != 0 && _Anchor.IsMutiLive == "1")
				{
					// With IsMutiLive "1", messages whose userId equals AnChorUserID are shown. If
					// several match, later ones overwrite the text of earlier ones. Fields set by
					// an earlier match stay visible even when a later match leaves them empty. If
					// no message matches, the blocks stay collapsed.
					foreach (AnchorMessage anchorMessage in _Anchor.ListAnchorMsg)
					{
						if (anchorMessage.userId == _Anchor.AnChorUserID)
						{
							if (anchorMessage.certNo != null && anchorMessage.certNo.Length > 0)
							{
								this.certNoTextBlock.Visibility = Visibility.Visible;
								this.certNoTextBlock.Text = "证券职业资格号: " + anchorMessage.certNo;
							}
							if (anchorMessage.brokeragename != null && anchorMessage.brokeragename.Length > 0)
							{
								this.brokeragenameTextBlock.Visibility = Visibility.Visible;
								this.brokeragenameTextBlock.Text = "所在机构: " + anchorMessage.brokeragename;
							}
							if (anchorMessage.location != null && anchorMessage.location.Length > 0)
							{
								this.locationTextBlock.Visibility = Visibility.Visible;
								this.locationTextBlock.Text = "所在地: " + anchorMessage.location;
							}
							if (anchorMessage.departname != null && anchorMessage.departname.Length > 0)
							{
								this.departnameTextBlock.Visibility = Visibility.Visible;
								this.departnameTextBlock.Text = "营业部: " + anchorMessage.departname;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// The order of these calls fixes the vertical order of the sections: header with avatar
		/// and circle name, introduction, tags, then anchor details. It must run after the field
		/// controls exist, because each step adds them to the panel.
		/// </summary>
		private void Create_Dockpanel()
		{
			this.Content_Panel.Width = 332.0;
			this.Add_Head_Panel();
			this.Add_LiveRoom_Intro();
			this.Add_KeyTags();
			this.Add_Anchor_Msg();
		}
		private void Add_Head_Panel()
		{
			DockPanel element = new DockPanel();
			DockPanel.SetDock(this.HeadImage, Dock.Top);
			DockPanel.SetDock(this.CircleNameLabel, Dock.Top);
			element.Children.Add(this.HeadImage);
			element.Children.Add(this.CircleNameLabel);
			this.Content_Panel.Children.Add(element);
		}
		private void Add_LiveRoom_Intro()
		{
			// Each section starts with a caption panel whose text is looked up from the given
			// resource key.
			DockPanel panel = this.Create_Info_Head_Style("LiveShow.LiveBrif");
			this.Content_Panel.Children.Add(panel);
			this.txtInfo.SetForegroundKey(BrushKeys.C2);
			this.txtInfo.TextWrapping = TextWrapping.Wrap;
			DockPanel.SetDock(this.txtInfo, Dock.Bottom);
			this.Content_Panel.Children.Add(this.txtInfo);
		}
		private void Add_KeyTags()
		{
			DockPanel panel = this.Create_Info_Head_Style("LiveShow.LiveTag");
			panel.Margin = new Thickness(0.0, 3.0, 0.0, 0.0);
			this.Content_Panel.Children.Add(panel);
			DockPanel.SetDock(this.Wrap_Panel, Dock.Bottom);
			this.Content_Panel.Children.Add(this.Wrap_Panel);
		}
		private void Add_Anchor_Msg()
		{
			DockPanel element = this.Create_Info_Head_Style("LiveShow.LiverInfo");
			this.Content_Panel.Children.Add(element);
			// The details row holds the small avatar docked left, with an empty label below it,
			// and a column of certification text blocks beside it. MinHeight keeps the row at
			// least 60 tall when every block is collapsed.
			DockPanel dockPanel = new DockPanel
			{
				Margin = new Thickness(0.0, 5.0, 0.0, 0.0),
				MinHeight = 60.0
			};
			DockPanel avatar_panel = new DockPanel();
			DockPanel.SetDock(avatar_panel, Dock.Left);
			DockPanel.SetDock(this.HeadImage1, Dock.Top);
			avatar_panel.Children.Add(this.HeadImage1);
			avatar_panel.Children.Add(new Label());
			dockPanel.Children.Add(avatar_panel);
			DockPanel certificate_panel = new DockPanel
			{
				Margin = new Thickness(5.0, 0.0, 0.0, 5.0)
			};
			DockPanel.SetDock(this.CertificatedTitle, Dock.Top);
			DockPanel.SetDock(this.certNoTextBlock, Dock.Top);
			DockPanel.SetDock(this.brokeragenameTextBlock, Dock.Top);
			DockPanel.SetDock(this.locationTextBlock, Dock.Top);
			DockPanel.SetDock(this.departnameTextBlock, Dock.Top);
			certificate_panel.Children.Add(this.CertificatedTitle);
			certificate_panel.Children.Add(this.certNoTextBlock);
			certificate_panel.Children.Add(this.brokeragenameTextBlock);
			certificate_panel.Children.Add(this.locationTextBlock);
			certificate_panel.Children.Add(this.departnameTextBlock);
			DockPanel.SetDock(certificate_panel, Dock.Left);
			dockPanel.Children.Add(certificate_panel);
			this.Content_Panel.Children.Add(dockPanel);
		}
		private DockPanel Create_Info_Head_Style(string txt_key)
		{
			DockPanel dockPanel = new DockPanel();
			DockPanel caption_panel = new DockPanel();
			Border border = new Border
			{
				Width = 3.0,
				Height = 15.0
			};
			border.Background = LiveShowCacheData.blue_brush;
			DockPanel.SetDock(border, Dock.Left);
			TextBlock textBlock = new TextBlock
			{
				Margin = new Thickness(5.0, 0.0, 0.0, 0.0)
			};
			textBlock.set_ui_text(txt_key);
			textBlock.SetForegroundKey(BrushKeys.C2);
			DockPanel.SetDock(textBlock, Dock.Left);
			caption_panel.Children.Add(border);
			caption_panel.Children.Add(textBlock);
			dockPanel.Children.Add(new Label());
			Border divider = new Border
			{
				Height = 1.0,
				Width = 300.0
			};
			divider.SetBackgroundKey(BrushKeys.L2);
			DockPanel.SetDock(caption_panel, Dock.Top);
			DockPanel.SetDock(divider, Dock.Bottom);
			dockPanel.Children.Add(caption_panel);
			dockPanel.Children.Add(divider);
			DockPanel.SetDock(dockPanel, Dock.Top);
			return dockPanel;
		}

        /// <summary>
        /// Every control is created here before Create_Dockpanel, which places these same
        /// instances. The avatar labels show placeholder text until an anchor is assigned.
        /// </summary>
        public AnchorMessagePopop()
        {
            this.Content_Panel = new StackPanel
            {
                Orientation = Orientation.Vertical
            };
            this.Content_Border = new Border();
            this.HeadImage = new Label
            {
                Margin = new Thickness(0.0, 7.0, 0.0, 0.0),
                Width = 45.0,
                Height = 45.0,
                BorderThickness = ThickNessHelper.zero,
                Content = "头像"
            };
            this.txtInfo = new TextBlock
            {
                Margin = new Thickness(5.0, 0.0, 5.0, 0.0)
            };
            this.CircleNameLabel = new Label
            {
                Foreground = Brushes.White,
                Width = 332.0,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            this.TagsLabel = new Label
            {
                Content = "",
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left
            };
            this.HeadImage1 = new Label
            {
                Margin = new Thickness(5.0, 0.0, 0.0, 0.0),
                Width = 36.0,
                Height = 36.0,
                BorderThickness = ThickNessHelper.zero,
                Content = "头像"
            };
            this.Wrap_Panel = new WrapPanel
            {
                Orientation = Orientation.Horizontal,
                MinHeight = 20.0
            };
            this.CertificatedTitle = new TextBlock
            {
                MinHeight = 0.0
            };
            this.certNoTextBlock = new TextBlock
            {
                FontSize = 13.0
            };
            this.brokeragenameTextBlock = new TextBlock
            {
                FontSize = 13.0
            };
            this.locationTextBlock = new TextBlock
            {
                FontSize = 13.0
            };
            this.departnameTextBlock = new TextBlock
            {
                FontSize = 13.0
            };
            this.Create_Dockpanel();
            this.Content_Border.BorderThickness = new Thickness(1.0);
            this.Content_Border.BorderBrush = LiveShowCacheData.blue_brush;
            this.Content_Border.Child = this.Content_Panel;
            this.Content_Panel.SetBackgroundKey(BrushKeys.F3);
            // The bordered stack becomes the Popup's only child; nothing here opens or positions
            // the popup.
            base.Child = this.Content_Border;
        }
    }
}
