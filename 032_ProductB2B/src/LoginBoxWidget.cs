/*
 * Builds and drives a two-panel login box: a left panel with a clickable promotional image and a
 * rolling picture strip, and a right panel with account, password and verification inputs,
 * trading-category radio buttons, option checkboxes and three login buttons. The constructor wires
 * handlers, lays out both panels and fills the combo boxes from the abstract item lists that
 * subclasses provide. On load it imports the network settings, migrates and loads the user
 * history, and restores the last active user's choices. A login click turns the form into a user
 * record, then DoLogin authenticates, saves the history, starts the data services and finally
 * raises LoginSuccess. A shared interlocked flag in LoginStatus keeps a second login from starting
 * while one is running, and the error paths reset it along with the progress bar and cursor.
 */
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.DataModel;
using Weldalio.Core.Proxy;
using Weldalio.Core.Protocols;
using Weldalio.NanoApps;
using Weldalio.Sdk;
using Weldalio.Sdk.Abstractions;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;

namespace Product.B2B
{
	/// <summary>
	/// Subclasses supply the title, the account and verification item lists and, optionally, the
	/// trading categories; everything else about the login flow is fixed here.
	/// </summary>
	public abstract class LoginBoxWidget : UserControl
	{
		/// <summary>
		/// One entry of the account-type combo: the tag stored on the ComboBoxItem and the text it
		/// shows.
		/// </summary>
		public struct AccountListItem
		{
			public AccountType type;

			public string text;

			public AccountListItem(AccountType type, string text)
			{
				this.type = type;
				this.text = text;
			}
		}

		public struct VerifyListItem
		{
			public VerifyType type;

			public string text;

			public VerifyListItem(VerifyType type, string text)
			{
				this.type = type;
				this.text = text;
			}
		}

		/// <summary>
		/// FundAccount and Hide share the same underlying value, so they compare equal and any
		/// check against FundAccount also matches Hide.
		/// </summary>
		public enum AccountType
		{
			FundAccount = 48,
			Hide = 48,
			ClientID = 107,
			SH_A = 50,
			SZ_A = 49,
			SH_B = 53,
			SZ_B = 52
		}

		/// <summary>
		/// The selected value of this type decides the verification input's mode: password masking,
		/// a shown code block, or a PIN that can be skipped.
		/// </summary>
		public enum VerifyType
		{
			UKey = 53,
			LocalAuthCode = 54,
			DynamicToken = 49,
			Communication = 48,
			SSLEncryption = 70
		}

		/// <summary>
		/// Signature of the LoginSuccess event, which receives the login's cancellation token, the
		/// helper built by GetLoginInfo and the login type that was chosen.
		/// </summary>
		public delegate Task LoginOkExHandler(CancellationToken token, WeituoHelper weituohelp, LoginTypes type);

		/// <summary>
		/// Its token is passed both to DoLogin and to the LoginSuccess handlers.
		/// </summary>
		private CancellationTokenSource LogingCts = new CancellationTokenSource();

		private SystemButtonGroup GroupBtns = new SystemButtonGroup
		{
			Focusable = false,
			HorizontalAlignment = HorizontalAlignment.Right
		};

		private StackPanel TradePanel;

		private TransparentButton btn_settings;

		private string LeftImageJumpUrl;

		/// <summary>
		/// Created only when the left image has a jump URL; it polls every 100 ms so a press on the
		/// image can be told apart from a drag.
		/// </summary>
		private System.Timers.Timer MouseTimer;

		/// <summary>
		/// Cursor position captured when the left image is pressed, compared against the live
		/// cursor in Timer_Elapsed.
		/// </summary>
		private WinApi.POINT dwPoint;

		/// <summary>
		/// Holds the single browser window opened from the left image; it is reused while open and
		/// set back to null when it closes.
		/// </summary>
		private WeldalioWindow web_window;

		private ComboBox AccountCombox = new ComboBox
		{
			Focusable = false,
			Width = 250.0,
			Height = 28.0,
			HorizontalAlignment = HorizontalAlignment.Left
		};

		/// <summary>
		/// Filled from the server list in OnGetServerListDone and shown only when an account type
		/// other than the first is selected.
		/// </summary>
		private ComboBox AccountBranchCombox = new ComboBox
		{
			Focusable = false,
			Height = 28.0,
			Margin = new Thickness(10.0, 0.0, 0.0, 0.0),
			Visibility = Visibility.Collapsed
		};

		private BaseControl.UserNameTextBox user_name_box = new BaseControl.UserNameTextBox
		{
			TabIndex = 0,
			Height = 28.0,
			Margin = new Thickness(0.0, 5.0, 0.0, 5.0),
			Width = 250.0,
			HorizontalAlignment = HorizontalAlignment.Left
		};

		private BaseControl.PasswordTextBox password_box = new BaseControl.PasswordTextBox
		{
			TabIndex = 1,
			Height = 28.0,
			Margin = new Thickness(0.0, 5.0, 0.0, 5.0),
			Width = 250.0,
			HorizontalAlignment = HorizontalAlignment.Left
		};

		private BaseControl.LoginButton HqAndWtBtn = new BaseControl.LoginButton
		{
			Focusable = false,
			Width = 80.0,
			Height = 28.0
		};

		private BaseControl.LoginButton DlWtBtn = new BaseControl.LoginButton
		{
			Focusable = false,
			Width = 75.0,
			Height = 28.0,
			Margin = new Thickness(10.0, 0.0, 10.0, 0.0)
		};

		private BaseControl.LoginButton HqllButton = new BaseControl.LoginButton
		{
			Focusable = false,
			Width = 75.0,
			Height = 28.0
		};

		private ComboBox VerifyCombox = new ComboBox
		{
			Focusable = false,
			Width = 100.0,
			Height = 28.0
		};

		/// <summary>
		/// The Tag on each radio button is the category read back by GetYWLBBtnCheckedType and
		/// matched by SetYWLBBtnChecked.
		/// </summary>
		private RadioButton radbtnPT = new RadioButton
		{
			Focusable = false,
			Margin = new Thickness(0.0, 0.0, 10.0, 0.0),
			Visibility = Visibility.Hidden,
			Tag = YWLBTypes.Putong
		};

		private RadioButton radbtnXY = new RadioButton
		{
			Focusable = false,
			Margin = new Thickness(10.0, 0.0, 10.0, 0.0),
			Visibility = Visibility.Hidden,
			Tag = YWLBTypes.Xinyong
		};

		private RadioButton radbtnQQ = new RadioButton
		{
			Focusable = false,
			Margin = new Thickness(10.0, 0.0, 10.0, 0.0),
			Visibility = Visibility.Hidden,
			Tag = YWLBTypes.Qiquan
		};

		private VerifyControl VerifyCtr = new VerifyControl
		{
			TabIndex = 2,
			Height = 28.0,
			Margin = new Thickness(10.0, 0.0, 0.0, 0.0)
		};

		private BaseControl.TextBlockWithWordSpace TitleText = new BaseControl.TextBlockWithWordSpace
		{
			Focusable = false,
			FontSize = 22.0,
			FontWeight = FontWeights.SemiBold,
			VerticalAlignment = VerticalAlignment.Center
		};

		private Image LeftImage = new Image();

		private WeldalioIcon image_btn_setting = new WeldalioIcon("DrawingGroup.Login.Settings", "ToggleButton.Down", "ToggleButton.Down");

		private BaseControl.LoadingProcess process = new BaseControl.LoadingProcess(2.0)
		{
			VerticalAlignment = VerticalAlignment.Bottom
		};

		private CheckBox HiddenCheckBox = new CheckBox
		{
			Focusable = false,
			FontSize = 12.0,
			VerticalContentAlignment = VerticalAlignment.Center,
			IsChecked = false,
			Margin = new Thickness(0.0, 0.0, 5.0, 0.0)
		};

		private CheckBox RememberCheckbox = new CheckBox
		{
			Focusable = false,
			FontSize = 12.0,
			VerticalContentAlignment = VerticalAlignment.Center,
			IsChecked = false,
			Margin = new Thickness(5.0, 0.0, 5.0, 0.0)
		};

		private CheckBox GSHQCheckbox = new CheckBox
		{
			Focusable = false,
			FontSize = 12.0,
			VerticalContentAlignment = VerticalAlignment.Center,
			IsChecked = false,
			Margin = new Thickness(5.0, 0.0, 5.0, 0.0)
		};

		private CheckBox SSLDefaultCheckBox = new CheckBox
		{
			Focusable = false,
			FontSize = 12.0,
			VerticalContentAlignment = VerticalAlignment.Center,
			IsChecked = true,
			Margin = new Thickness(5.0, 0.0, 0.0, 0.0)
		};

		private TransparentButton SetBtn = new TransparentButton
		{
			Padding = new Thickness(7.0),
			Focusable = false
		};

		/// <summary>
		/// An empty list hides all three category radio buttons and makes EnableRzrqTrade false.
		/// </summary>
		public virtual List<YWLBTypes> TradeYWLBTypes { get; } = new List<YWLBTypes>();

		public string user_name { get; set; } = string.Empty;

		public string password { get; set; } = string.Empty;

		public string branch { get; set; } = string.Empty;

		public Level2Info Level2Info { get; set; } = new Level2Info();

		public abstract string Title { get; }

		public abstract AccountListItem[] AccountItemList { get; }

		public abstract VerifyListItem[] VerifyItemList { get; }

		protected virtual double TitleTextFontSize => 22.0;

		public bool EnableRzrqTrade => TradeYWLBTypes.Any();

		public virtual string DefaultDebugAccount => null;

		public virtual string DefaultDebugPasswd => null;

		public virtual RollPictureSetting RollSetting { get; } = new RollPictureSetting();

		/// <summary>
		/// Order matters here: Init creates btn_settings before InitRightPanle docks it, and
		/// TradePanel exists only after InitRightPanle, which SetYWLBBtnVisable needs.
		/// </summary>
		public LoginBoxWidget()
		{
			HqAndWtBtn.set_ui_text("LoginBoxWidget.LoginMode.MarketAndTransaction");
			DlWtBtn.set_ui_text("LoginBoxWidget.LoginMode.Transaction");
			HqllButton.set_ui_text("LoginBoxWidget.LoginMode.Market");
			radbtnPT.set_ui_text("LoginBoxWidget.TransactionMode.Normal");
			radbtnXY.set_ui_text("LoginBoxWidget.TransactionMode.Credit");
			radbtnQQ.set_ui_text("LoginBoxWidget.TransactionMode.Option");
			HiddenCheckBox.set_ui_text("LoginBoxWidget.HideAccount");
			RememberCheckbox.set_ui_text("LoginBoxWidget.RememberAccount");
			GSHQCheckbox.set_ui_text("LoginBoxWidget.QuickMarketInfo");
			SSLDefaultCheckBox.set_ui_text("LoginBoxWidget.SSLDefault");
			// Each construction rebinds process-wide hooks, so authentication and user history go
			// through the B2B implementations from here on.
			AuthCenter.AuthAsync = AuthCenterB2BManager.Manager.AuthAsync;
			NewProtocol.UserRecordHistory = new UserRecordHistoryB2B();
			BeginInit();
			base.Width = 680.0;
			base.Height = 350.0;
			base.Resources = new ResourceDictionary
			{
				Source = new Uri("pack://Application:,,,/Product.B2B;component/B2BComm/LoginBox/LoginStyle.xaml")
			};
			// The chained Element calls require Debug/Cef/Console with an enable attribute in the
			// config; the console flag is on only when that attribute is exactly "true".
			Helpers.IsOpenCefConsole = ((NewProtocol.DataCenter.ConfigXml.Element("Debug").Element("Cef").Element("Console").Attribute("enable").Value == "true") ? true : false);
			this.SetBackgroundKey("BaseBrush.Background");
			// Init attaches the combo SelectionChanged handlers, so the InitAccountCombo and
			// InitVerifyCombo calls below fire them when they set SelectedIndex, setting the input
			// hints and verify mode.
			Init();
			DockPanel dockPanel = new DockPanel
			{
				LastChildFill = true
			};
			DockPanel child = InitLeftPanle();
			DockPanel child2 = InitRightPanle();
			dockPanel.AddChild(child, Dock.Left);
			dockPanel.AddChild(child2, Dock.Right);
			base.Loaded += HandleLoaded;
			base.Unloaded += UnLoadedHandled;
			base.KeyDown += HandleKeyDown;
			HiddenCheckBox.Unchecked += delegate
			{
				user_name_box.EnabelPasswordMode = false;
			};
			HiddenCheckBox.Checked += delegate
			{
				user_name_box.EnabelPasswordMode = true;
			};
			// Visibility of the radio buttons is decided once, here; which one is checked is
			// decided later in HandleLoaded.
			if (EnableRzrqTrade)
			{
				SetYWLBBtnVisable();
			}
			InitAccountCombo();
			InitVerifyCombo();
			base.Content = dockPanel;
			EndInit();
			if (ProductEditionConfig.IsTestEdition)
			{
				MakeLoginMessageWindow("本程序为测试版本，请不要发布使用！");
			}
			// Focus is set after EndInit and after any test-edition dialog has been closed.
			user_name_box.TextBox.SetFocus();
			if (B2BProduct.Config.EnableTradePreLoad)
			{
				PreLoadDLGManager.Instanse.StartPreLoad();
			}
		}

		/// <summary>
		/// With exactly one FundAccount entry the combo is hidden, the entry's text becomes the
		/// user-name hint and the handler is detached; otherwise every entry is added and index 0
		/// selected, which raises AccountCombox_SelectionChanged.
		/// </summary>
		public virtual void InitAccountCombo()
		{
			AccountCombox.Items.Clear();
			// An empty list fails the Length check and falls to the loop, which adds nothing, so
			// SelectedIndex is set on an empty combo.
			if (AccountItemList.Length == 1 && AccountItemList[0].type == AccountType.FundAccount)
			{
				AccountCombox.Visibility = Visibility.Collapsed;
				user_name_box.TextBox.SetMarkContent(AccountItemList[0].text);
				AccountCombox.SelectionChanged -= AccountCombox_SelectionChanged;
				return;
			}
			AccountListItem[] accountItemList = AccountItemList;
			for (int i = 0; i < accountItemList.Length; i++)
			{
				AccountListItem item = accountItemList[i];
				AccountCombox.Items.Add(new ComboBoxItem
				{
					Tag = item.type,
					Content = item.text
				});
			}
			// Selecting the first item collapses the branch combo, because the handler treats
			// index 0 as the no-branch case.
			AccountCombox.SelectedIndex = 0;
		}

		/// <summary>
		/// Selecting index 0 raises VerifyCombox_SelectionChanged, which configures the verify
		/// input for the first verification type.
		/// </summary>
		public virtual void InitVerifyCombo()
		{
			VerifyCombox.Items.Clear();
			VerifyListItem[] verifyItemList = VerifyItemList;
			for (int i = 0; i < verifyItemList.Length; i++)
			{
				VerifyListItem vertiy = verifyItemList[i];
				VerifyCombox.Items.Add(new ComboBoxItem
				{
					Tag = vertiy.type,
					Content = vertiy.text
				});
			}
			VerifyCombox.SelectedIndex = 0;
		}

		/// <summary>
		/// Subscribes to the data center's online and offline events; UnLoadedHandled removes these
		/// two again.
		/// </summary>
		private void Init()
		{
			NewProtocol.DataCenter.Onlined += OnlinedEventHandler;
			NewProtocol.DataCenter.Offlined += OfflinedEventHandler;
			AccountCombox.SelectionChanged += AccountCombox_SelectionChanged;
			VerifyCombox.SelectionChanged += VerifyCombox_SelectionChanged;
			HqAndWtBtn.Click += HqAndWtBtn_Click;
			DlWtBtn.Click += DlWtBtn_Click;
			GSHQCheckbox.Click += GSHQCheckbox_Click;
			HqllButton.Click += HqllButton_Click;
			SSLDefaultCheckBox.Click += DefaultCheckBox_Click;
			HqllButton.SetBackgroundKey("BaseBrush.Background");
			HqllButton.SetForegroundKey("BaseBrush.Text");
			HqllButton.SetBorderBrushKey("BaseBrush.Border");
			user_name_box.TextBox.SetFocus();
			// Created here rather than as a field initializer so its Click handler can build the
			// settings window that points back to this control.
			btn_settings = new TransparentButton
			{
				Content = image_btn_setting,
				Padding = new Thickness(7.0),
				Focusable = false
			};
			// Each click builds a fresh network-settings widget in a modal window; confirming
			// closes it with a true result and rebuilds the HTTP proxy from the new settings,
			// while cancelling closes it with false.
			btn_settings.Click += delegate
			{
				WeldalioWindow settingWindow = MakeSettingWindow();
				Widget widget = ModuleHost.CreateWidget(WidgetKeys.NetworkSettings);
				widget.Padding = new Thickness(10.0, 20.0, 10.0, 5.0);
				(widget as INetworkConfiguarable).Ok += delegate
				{
					settingWindow.DialogResult = true;
					ProxyInit();
				};
				(widget as INetworkConfiguarable).Cancel += delegate
				{
					settingWindow.DialogResult = false;
				};
				(widget as INetworkConfiguarable).Owner = this;
				settingWindow.Content = widget;
				settingWindow.ShowDialog();
			};
		}

		/// <summary>
		/// Returns a modal, non-resizable, draggable window centred on screen that reuses this
		/// control's resource dictionary, with the minimize and maximize buttons hidden once it
		/// loads.
		/// </summary>
		private WeldalioWindow MakeSettingWindow()
		{
			WeldalioWindow window = new WeldalioWindow(normalmode: false, isheadTitle: false)
			{
				Owner = Window.GetWindow(this),
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				ResizeMode = ResizeMode.NoResize,
				Width = 535.0,
				Height = 335.0
			};
			window.SetResourceReference(Window.TitleProperty, "Product.LoginBox.Setting");
			window.Padding = ThickNessHelper.zero;
			window.EnableDragging();
			window.Resources = base.Resources;
			window.SetBorderBrushKey("BaseBrush.TextHighLight");
			window.SetTitleContentByKey("LoginBoxWidget.NetSetting");
			window.Loaded += delegate
			{
				window.CaptionBar.Title.SetForegroundKey("BaseBrush.TextHighLight");
				window.CaptionBar.SetForegroundKey("BaseBrush.TextHighLight");
				window.CaptionBar.SetBackgroundKey("BaseBrush.Background");
				window.CaptionBar.SetBorderBrushKey("BaseBrush.CaptionBar.Border");
				window.MinimizeButton.Visibility = Visibility.Collapsed;
				window.MaximizeButton.Visibility = Visibility.Collapsed;
			};
			return window;
		}

		/// <summary>
		/// Only the change to checked does anything: a modal Level2 dialog opens, prefilled with
		/// the current Level2Info when it already has a user name.
		/// </summary>
		private void GSHQCheckbox_Click(object sender, RoutedEventArgs e)
		{
			bool? isChecked = GSHQCheckbox.IsChecked;
			// Both conditions together just test IsChecked == true.
			if (isChecked.GetValueOrDefault() && isChecked.HasValue)
			{
				WeldalioWindow window = new WeldalioWindow(normalmode: false, isheadTitle: false);
				Level2LoginBox content = new Level2LoginBox();
				if (Level2Info.Username.Length > 0)
				{
					content.Info = Level2Info;
				}
				window.EnableEscapeQuit();
				window.Focus();
				window.SizeToContent = SizeToContent.WidthAndHeight;
				window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				window.Content = content;
				window.Owner = Window.GetWindow(this);
				window.ShowInTaskbar = false;
				window.SetTitleContentByKey("LoginBoxWidget.SettingQuickMarketInfo");
				window.Loaded += delegate(object sender2, RoutedEventArgs e2)
				{
					window.MinimizeButton.Visibility = Visibility.Collapsed;
					window.MaximizeButton.Visibility = Visibility.Collapsed;
					window.CaptionBar.SetBackgroundKey("BaseBrush.Background");
					window.BorderThickness = new Thickness(1.0);
				};
				// Only an OK result keeps the dialog's credentials; closing any other way unchecks
				// the box again so the checkbox never shows enabled without saved details.
				isChecked = window.ShowDialog();
				if (true == isChecked)
				{
					Level2Info = content.Info;
				}
				else
				{
					GSHQCheckbox.IsChecked = false;
				}
			}
		}

		/// <summary>
		/// The input is cleared on every change so a code typed for one type is never sent as
		/// another.
		/// </summary>
		private void VerifyCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBoxItem comboBoxItem = VerifyCombox.SelectedItem as ComboBoxItem;
			if (comboBoxItem != null)
			{
				VerifyType verifyType = (VerifyType)comboBoxItem.Tag;
				// Communication passwords and SSL PINs are masked; the other types show their
				// input in plain text.
				VerifyCtr.setPasswordMode(verifyType == VerifyType.Communication || verifyType == VerifyType.SSLEncryption);
				VerifyCtr.Clear();
				// Only the local code shows the code block to copy, and only the SSL PIN offers
				// the default-PIN checkbox.
				if (verifyType == VerifyType.LocalAuthCode)
				{
					VerifyCtr.NumbBlock.Visibility = Visibility.Visible;
					SSLDefaultCheckBox.Visibility = Visibility.Collapsed;
					VerifyCtr.SetMarkContent("");
				}
				else if (verifyType == VerifyType.SSLEncryption)
				{
					VerifyCtr.NumbBlock.Visibility = Visibility.Collapsed;
					SSLDefaultCheckBox.Visibility = Visibility.Visible;
					VerifyCtr.SetMarkContent("请输入PIN码");
				}
				else
				{
					VerifyCtr.NumbBlock.Visibility = Visibility.Collapsed;
					SSLDefaultCheckBox.Visibility = Visibility.Collapsed;
					VerifyCtr.SetMarkContent($"请输入{comboBoxItem.Content}");
				}
				// Re-evaluated after every type change because the default-PIN checkbox only
				// disables the input while SSL is the selected type.
				OnSSLDefaultCheckBoxChecked();
			}
		}

		private void HqAndWtBtn_Click(object sender, RoutedEventArgs e)
		{
			OnClickLoginButton(LoginTypes.HQAndWeituo);
		}

		private void DlWtBtn_Click(object sender, RoutedEventArgs e)
		{
			OnClickLoginButton(LoginTypes.OnlyWeituo);
		}

		private void HqllButton_Click(object sender, RoutedEventArgs e)
		{
			OnClickLoginButton(LoginTypes.Guest);
		}

		private void DefaultCheckBox_Click(object sender, RoutedEventArgs e)
		{
			OnSSLDefaultCheckBoxChecked();
		}

		/// <summary>
		/// The verify input is disabled and cleared only when the SSL type is selected and the
		/// default-PIN box is checked; in every other state it is re-enabled.
		/// </summary>
		private void OnSSLDefaultCheckBoxChecked()
		{
			if (get_comm_type() == VerifyType.SSLEncryption)
			{
				bool? isChecked = SSLDefaultCheckBox.IsChecked;
				if (isChecked.GetValueOrDefault() && isChecked.HasValue)
				{
					VerifyCtr.IsEnabled = false;
					VerifyCtr.Clear();
					return;
				}
			}
			VerifyCtr.IsEnabled = true;
		}

		/// <summary>
		/// Index 0 uses the wide account combo alone; any other index narrows it to 100 and shows
		/// the branch combo beside it.
		/// </summary>
		private void AccountCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (AccountCombox.SelectedIndex == 0)
			{
				AccountBranchCombox.Visibility = Visibility.Collapsed;
				AccountCombox.Width = 250.0;
			}
			else
			{
				AccountBranchCombox.Visibility = Visibility.Visible;
				AccountCombox.Width = 100.0;
			}
			// Builds the hint from the item's text, then removes doubled suffixes: an item text
			// ending in 账号 gives 请输入…账号账号, which the first Replace turns back into a single 账号,
			// and 客户号 loses the appended 账号 entirely.
			user_name_box.TextBox.SetMarkContent($"请输入{((ComboBoxItem)AccountCombox.SelectedItem).Content}账号".Replace("账号账号", "账号").Replace("客户号账号", "客户号"));
		}

		private DockPanel InitLeftPanle()
		{
			Grid pnl = new Grid();
			Grid grid = new Grid();
			setOperationImg(grid);
			pnl.Children.Add(grid);
			pnl.Children.Add(GetRollPicGrid());
			DockPanel dockPanel = new DockPanel
			{
				Width = 340.0,
				Background = Brushes.SkyBlue
			};
			dockPanel.AddChild(pnl, Dock.Top);
			return dockPanel;
		}

		/// <summary>
		/// Image files that are missing or have a blank path are skipped, so the roller may get
		/// fewer images than configured, or none.
		/// </summary>
		private Grid GetRollPicGrid()
		{
			List<OperationInfoItem> subImage = B2BProduct.OperationInfoHelper.Info.LoginSubImage;
			List<ImageSource> list = new List<ImageSource>();
			foreach (OperationInfoItem item in subImage)
			{
				string localPath = item.LocalPath;
				if (!string.IsNullOrWhiteSpace(localPath) && File.Exists(localPath))
				{
					list.Add(Utility.Instance.LoadImage(localPath));
				}
			}
			Grid grid = new Grid();
			RollPictureControl child = new RollPictureControl(list, RollSetting);
			grid.Children.Add(child);
			return grid;
		}

		/// <summary>
		/// Adds the left image to the given grid; with a jump URL it also becomes clickable, and
		/// without a configured local file it falls back to the bundled login picture.
		/// </summary>
		private void setOperationImg(Grid ImgGrid)
		{
			LeftImageJumpUrl = B2BProduct.OperationInfoHelper.Info.LoginImage.JumpUrl;
			if (!string.IsNullOrEmpty(LeftImageJumpUrl))
			{
				ImgGrid.Cursor = Cursors.Hand;
				ImgGrid.MouseLeftButtonDown += OprtImgJump_Click;
				// The timer is enabled as soon as it is created; OprtImgJump_Click restarts it
				// after storing the press position.
				MouseTimer = new System.Timers.Timer();
				MouseTimer.Interval = 100.0;
				MouseTimer.Enabled = true;
				MouseTimer.Elapsed += Timer_Elapsed;
			}
			// Load failures are logged and leave the image without a source, so the panel still
			// renders.
			string localPath = B2BProduct.OperationInfoHelper.Info.LoginImage.LocalPath;
			try
			{
				if (!string.IsNullOrWhiteSpace(localPath) && File.Exists(localPath))
				{
					LeftImage.Source = Utility.Instance.LoadImage(localPath);
				}
				else
				{
					string text = Utility.Instance.GetPath("ProductRes/B2BLogin.png");
					if (File.Exists(text))
					{
						LeftImage.Source = Utility.Instance.LoadImage(text);
					}
				}
			}
			catch (Exception e)
			{
				Logger.Error("setOperationImg error:" + e.Message, true);
			}
			LeftImage.Stretch = Stretch.Fill;
			RenderOptions.SetBitmapScalingMode(LeftImage, BitmapScalingMode.HighQuality);
			ImgGrid.Children.Add(LeftImage);
		}

		/// <summary>
		/// The timer fires on a thread-pool thread, so the cursor and mouse-button checks are
		/// marshalled to the UI dispatcher.
		/// </summary>
		private void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			Application.Current.Dispatcher.BeginInvoke((Action)delegate
			{
				try
				{
					WinApi.POINT lpPoint = default(WinApi.POINT);
					WinApi.GetCursorPos(ref lpPoint);
					// A move of 5 pixels or more on either axis counts as a drag and cancels the
					// jump; for example a press at (100,100) and a cursor at (103,106) stops the
					// timer.
					if (Math.Abs(lpPoint.x - dwPoint.x) >= 5 || Math.Abs(lpPoint.y - dwPoint.y) >= 5)
					{
						MouseTimer.Stop();
					}
					else if (Mouse.LeftButton != MouseButtonState.Pressed)
					{
						// The button was released near where it was pressed, so it is treated as a
						// click and opens the jump URL.
						MouseTimer.Stop();
						show_operation_window("Operation.AD", LeftImageJumpUrl);
					}
				}
				catch
				{
					MouseTimer.Stop();
				}
			});
		}

		/// <summary>
		/// Records where the press happened and starts polling; the jump itself waits for the
		/// release checked in Timer_Elapsed.
		/// </summary>
		private void OprtImgJump_Click(object sender, RoutedEventArgs e)
		{
			WinApi.GetCursorPos(ref dwPoint);
			MouseTimer.Start();
		}

		/// <summary>
		/// Does nothing for an empty URL; otherwise it navigates the already open browser window or
		/// creates one 950 by 700 window.
		/// </summary>
		public void show_operation_window(string key, string url)
		{
			if (!string.IsNullOrEmpty(url))
			{
				if (web_window != null)
				{
					if (web_window.Content is CefWinformBrowser browser)
					{
						browser.Url = url;
					}
					web_window.Activate();
				}
				else
				{
					CefWinformBrowser content = new CefWinformBrowser(new DispatchType[0])
					{
						Url = url,
						Background = Brushes.White
					};
					web_window = new WeldalioWindow(normalmode: true, isheadTitle: false);
					web_window.EnableEscapeQuit();
					web_window.Content = content;
					web_window.Width = 950.0;
					web_window.Height = 700.0;
					web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					// Disposing the browser and clearing the field on close lets the next call
					// build a new window instead of touching a closed one.
					web_window.Closed += delegate(object sender3, EventArgs e3)
					{
						((sender3 as WeldalioWindow).Content as CefWinformBrowser)?.CefDisposed();
						web_window = null;
					};
					web_window.Show();
				}
			}
		}

		/// <summary>
		/// Stacks, top to bottom, the caption strip with settings and system buttons, the icon and
		/// title, the category radios, the account and password inputs, the verification row, the
		/// option checkboxes and the login buttons, with the progress bar docked at the bottom.
		/// </summary>
		private DockPanel InitRightPanle()
		{
			DockPanel dockPanel = new DockPanel
			{
				LastChildFill = false,
				Height = 32.0
			};
			GroupBtns.MaximizeButton.Visibility = Visibility.Collapsed;
			dockPanel.AddChild(GroupBtns, Dock.Right);
			dockPanel.AddChild(btn_settings, Dock.Right);
			DockPanel dockPanel2 = new DockPanel
			{
				LastChildFill = false,
				Margin = new Thickness(45.0, 10.0, 0.0, 15.0),
				HorizontalAlignment = HorizontalAlignment.Left
			};
			TitleText.Text = Title;
			TitleText.FontSize = TitleTextFontSize;
			TitleText.SetForegroundKey("BaseBrush.Main");
			Image child = new Image
			{
				Source = WindowCaptionBar.CreateIconImageSource(),
				Width = 30.0,
				Height = 30.0,
				VerticalAlignment = VerticalAlignment.Center,
				Margin = new Thickness(0.0, 0.0, 10.0, 0.0)
			};
			dockPanel2.AddChild(child, Dock.Left);
			dockPanel2.AddChild(TitleText, Dock.Right);
			// Kept in a field because SetYWLBBtnChecked, SetYWLBBtnVisable and
			// GetYWLBBtnCheckedType all walk its children.
			TradePanel = new StackPanel
			{
				Orientation = Orientation.Horizontal,
				Margin = new Thickness(0.0, 0.0, 0.0, 5.0)
			};
			TradePanel.Children.Add(radbtnPT);
			TradePanel.Children.Add(radbtnXY);
			TradePanel.Children.Add(radbtnQQ);
			// Only Checked is handled, so switching categories reloads the stored record for the
			// newly checked button.
			radbtnPT.Checked += YWLBTypesChanged;
			radbtnXY.Checked += YWLBTypesChanged;
			radbtnQQ.Checked += YWLBTypesChanged;
			StackPanel stackPanel = new StackPanel
			{
				Orientation = Orientation.Vertical
			};
			DockPanel dockPanel3 = new DockPanel
			{
				LastChildFill = true,
				Margin = new Thickness(0.0, 0.0, 0.0, 5.0)
			};
			dockPanel3.AddChild(AccountCombox, Dock.Left);
			dockPanel3.AddChild(AccountBranchCombox, Dock.Left);
			stackPanel.Children.Add(dockPanel3);
			stackPanel.Children.Add(user_name_box);
			stackPanel.Children.Add(password_box);
			DockPanel dockPanel4 = new DockPanel
			{
				LastChildFill = true,
				Margin = new Thickness(0.0, 5.0, 0.0, 5.0)
			};
			dockPanel4.Children.Add(VerifyCombox);
			dockPanel4.AddChild(SSLDefaultCheckBox, Dock.Right);
			dockPanel4.Children.Add(VerifyCtr);
			DockPanel dockPanel5 = new DockPanel
			{
				LastChildFill = false,
				Margin = new Thickness(45.0, 0.0, 45.0, 0.0)
			};
			StackPanel stackPanel2 = new StackPanel
			{
				Orientation = Orientation.Horizontal,
				Margin = new Thickness(0.0, 5.0, 0.0, 5.0)
			};
			stackPanel2.Children.Add(HiddenCheckBox);
			stackPanel2.Children.Add(RememberCheckbox);
			stackPanel2.Children.Add(GSHQCheckbox);
			dockPanel5.AddChild(TradePanel, Dock.Top);
			dockPanel5.AddChild(stackPanel, Dock.Top);
			dockPanel5.AddChild(dockPanel4, Dock.Top);
			dockPanel5.AddChild(stackPanel2, Dock.Top);
			DockPanel dockPanel6 = new DockPanel
			{
				LastChildFill = false,
				Margin = new Thickness(45.0, 10.0, 0.0, 0.0)
			};
			dockPanel6.AddChild(HqAndWtBtn, Dock.Left);
			dockPanel6.AddChild(DlWtBtn, Dock.Left);
			dockPanel6.AddChild(HqllButton, Dock.Left);
			DockPanel dockPanel7 = new DockPanel
			{
				LastChildFill = false
			};
			dockPanel7.AddChild(dockPanel, Dock.Top);
			dockPanel7.AddChild(dockPanel2, Dock.Top);
			dockPanel7.AddChild(dockPanel5, Dock.Top);
			dockPanel7.AddChild(dockPanel6, Dock.Top);
			dockPanel7.AddChild(process, Dock.Bottom);
			return dockPanel7;
		}

		/// <summary>
		/// Switches the form to the category of the checked radio button and restores the saved
		/// record for that category, or clears the inputs when there is none.
		/// </summary>
		private void YWLBTypesChanged(object sender, RoutedEventArgs e)
		{
			RadioButton radioButton = sender as RadioButton;
			if (radioButton == null || !(radioButton.Tag is YWLBTypes type))
			{
				return;
			}
			user_name_box.ChangeUserYWLBTypes(type);
			// The lookup passes an empty user name and matches on category alone.
			UserRecordB2B userRecordB2B = NewProtocol.UserRecordHistory.FindUserhistoryRecord("", type) as UserRecordB2B;
			if (userRecordB2B != null)
			{
				// Records store the combo texts rather than tags, so matching uses the text
				// argument.
				SelectCommboItemWithValue(AccountCombox, null, userRecordB2B.AccountTypes);
				SelectCommboItemWithValue(VerifyCombox, null, userRecordB2B.VerifyTypes);
				HiddenCheckBox.IsChecked = userRecordB2B.HiddenAccout;
				GSHQCheckbox.IsChecked = userRecordB2B.EnableLevel2;
				// A remembered account restores only the user name; the password and verification
				// inputs are cleared.
				if (userRecordB2B.RememberAccout)
				{
					RememberCheckbox.IsChecked = true;
					user_name_box.Text = userRecordB2B.InputedUserName;
					password_box.Text = "";
					VerifyCtr.Clear();
				}
				// The stored Level2 password is Base64-decoded, and DecrptyPassword also writes
				// the decoded text into the password property.
				if (userRecordB2B.EnableLevel2)
				{
					Level2Info.Username = userRecordB2B.Level2Username;
					Level2Info.Password = DecrptyPassword(userRecordB2B.Level2Password);
				}
			}
			else
			{
				VerifyCtr.Clear();
				user_name_box.Text = "";
				password_box.Text = "";
			}
		}

		public WeldalioWindow ParentWindow => Window.GetWindow(this) as WeldalioWindow;

		/// <summary>
		/// Runs once because it unsubscribes itself first, then loads settings and history and
		/// restores the last user before hooking the server-list callback.
		/// </summary>
		private void HandleLoaded(object obj, EventArgs e)
		{
			base.Loaded -= HandleLoaded;
			if (Logger.EnableDebugLog)
			{
				NewProtocol.RunMonitor.OpenMonitorWindow();
			}
			Window window = Window.GetWindow(this);
			window.ResizeMode = ResizeMode.NoResize;
			window.SetResourceReference(Window.TitleProperty, "LoginBoxWidget.Login");
			try
			{
				// Without a settings file the current network config is written out; with one, it
				// is imported into the network manager.
				if (!File.Exists(NewProtocol.NetWorkSettingFilePath))
				{
					NetworkManager.Current.ExportConfig().Save(NewProtocol.NetWorkSettingFilePath);
				}
				else
				{
					NetworkManager.Current.ImportConfig(XElement.Load(NewProtocol.NetWorkSettingFilePath));
				}
				if (!Directory.Exists(NewProtocol.AppdataPath))
				{
					Directory.CreateDirectory(NewProtocol.AppdataPath);
				}
				// When the history at UserHistoryPath exists it is loaded and any file at
				// UserHistoryFilePath is deleted; when only the latter exists it is imported,
				// re-saved to UserHistoryPath and deleted; when neither exists an empty history is
				// saved.
				if (File.Exists(NewProtocol.UserHistoryPath))
				{
					string text = File.ReadAllText(NewProtocol.UserHistoryPath);
					// The stored text goes through WeldalioHelper.D before it is parsed as XML.
					XElement xElement = XElement.Parse(WeldalioHelper.D(text));
					NewProtocol.UserRecordHistory.ImportConfig(xElement, typeof(UserRecordB2B));
					if (File.Exists(NewProtocol.UserHistoryFilePath))
					{
						File.Delete(NewProtocol.UserHistoryFilePath);
					}
				}
				else if (File.Exists(NewProtocol.UserHistoryFilePath))
				{
					NewProtocol.UserRecordHistory.ImportConfig(XElement.Load(NewProtocol.UserHistoryFilePath), typeof(UserRecordB2B));
					NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryPath);
					File.Delete(NewProtocol.UserHistoryFilePath);
				}
				else
				{
					NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryPath);
				}
			}
			catch (Exception ex)
			{
				Logger.Warning(ex.Message);
			}
			// The saved category and default-PIN state are restored only when categories are
			// enabled and an active user exists; otherwise the normal category is checked.
			UserRecordB2B userRecordB2B = NewProtocol.UserRecordHistory.GetActiveUser() as UserRecordB2B;
			if (EnableRzrqTrade && userRecordB2B != null)
			{
				SetYWLBBtnChecked(userRecordB2B.YWLBTypes);
				SSLDefaultCheckBox.IsChecked = userRecordB2B.SSLEncryptionDefault;
				OnSSLDefaultCheckBoxChecked();
			}
			else
			{
				SetYWLBBtnChecked(YWLBTypes.Putong);
			}
			// The server list reaches OnGetServerListDone through the parent window; this assumes
			// the control is hosted in a WeldalioWindow.
			ParentWindow.func_handle = OnGetServerListDone;
			ProxyInit();
		}

		/// <summary>
		/// Selects the first item whose Tag string equals tag or whose Content string equals text;
		/// with no match the selection is left unchanged.
		/// </summary>
		private void SelectCommboItemWithValue(ComboBox comboBox, string tag = null, string text = null)
		{
			foreach (ComboBoxItem item in comboBox.Items)
			{
				if ((tag != null && item.Tag.ToString() == tag) || (text != null && item.Content.ToString() == text))
				{
					comboBox.SelectedItem = item;
					break;
				}
			}
		}

		/// <summary>
		/// Parses a wt_yybids value of alternating id and name fields from the copied data and
		/// fills the branch combo on the UI thread.
		/// </summary>
		public void OnGetServerListDone(int hWnd, int type, CopyData.COPYDATASTRUCT_C_SHARP_EX pStruct)
		{
			string value = XElement.Parse(pStruct.lpData).Element("data").Element("wt_yybids").Value;
			string[] yyblist = value.Split('|');
			Dispatcher.BeginInvoke((Action)delegate
			{
				// Fields are read in pairs, so "01|North|02|South" gives two items tagged 01 and
				// 02, and an odd trailing field is skipped by the num + 1 check.
				for (int num = 0; num + 1 < yyblist.Length; num += 2)
				{
					ComboBoxItem comboBoxItem = new ComboBoxItem();
					comboBoxItem.Content = yyblist[num + 1].ToString();
					comboBoxItem.Tag = yyblist[num].ToString();
					AccountBranchCombox.Items.Add(comboBoxItem);
				}
				// The first branch is the default; the active user's saved branch id then
				// overrides it when one matches a tag.
				AccountBranchCombox.SelectedIndex = 0;
				if (NewProtocol.UserRecordHistory.GetActiveUser() is UserRecordB2B userRecordB2B)
				{
					SelectCommboItemWithValue(AccountBranchCombox, userRecordB2B.YYBID);
				}
			});
		}

		/// <summary>
		/// Detaches content and the handlers added in the constructor and Init, and drops the
		/// progress bar reference.
		/// </summary>
		private void UnLoadedHandled(object obj, RoutedEventArgs e)
		{
			if (Parent is WeldalioWindow weldalioWindow)
			{
				weldalioWindow.Content = null;
			}
			base.Content = null;
			process = null;
			NewProtocol.DataCenter.Onlined -= OnlinedEventHandler;
			NewProtocol.DataCenter.Offlined -= OfflinedEventHandler;
			base.Unloaded -= UnLoadedHandled;
			base.KeyDown -= HandleKeyDown;
		}

		/// <summary>
		/// Enter moves focus to the next field while the user name, password or verification input
		/// is still empty, and only logs in once all three have text.
		/// </summary>
		private void HandleKeyDown(object obj, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// A whitespace-only verification input counts as empty here.
				if (user_name_box.Text.Length == 0 || password_box.Text.Length == 0 || string.IsNullOrWhiteSpace(VerifyCtr.GetVerifyInputBoxText()))
				{
					TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
					if (Keyboard.FocusedElement is UIElement uIElement)
					{
						uIElement.MoveFocus(request);
						e.Handled = true;
					}
				}
				else
				{
					OnClickLoginButton(LoginTypes.HQAndWeituo);
				}
			}
			// In test builds every key press also checks the quick-login key chords.
			if (ProductEditionConfig.IsTestEdition)
			{
				QuickLoginUseDefaultPassword();
			}
		}

		/// <summary>
		/// Ctrl+Shift with Z, X or C triggers a combined, trade-only or guest login by raising the
		/// matching button's Click event.
		/// </summary>
		private void QuickLoginUseDefaultPassword()
		{
			if (Keyboard.IsKeyDown(Key.Z) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
			{
				InputRandomPassword();
				HqAndWtBtn.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
			}
			if (Keyboard.IsKeyDown(Key.X) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
			{
				InputRandomPassword();
				DlWtBtn.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
			}
			if (Keyboard.IsKeyDown(Key.C) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
			{
				HqllButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
			}
		}

		/// <summary>
		/// Fills an empty password with a fixed test value and, for the local code type, copies the
		/// displayed code into the input, so the validation in CreateUserRecord passes.
		/// </summary>
		private void InputRandomPassword()
		{
			if (string.IsNullOrWhiteSpace(password_box.Text))
			{
				password_box.Text = "123456";
			}
			ComboBoxItem comboBoxItem = VerifyCombox.SelectedItem as ComboBoxItem;
			if (comboBoxItem != null && (VerifyType)comboBoxItem.Tag == VerifyType.LocalAuthCode)
			{
				VerifyCtr.InputBox.Text = VerifyCtr.TargetVerifyText;
			}
		}

		/// <summary>
		/// Validation failures return before any login starts; exceptions from DoLogin are logged
		/// and the locker, progress bar and cursor are reset.
		/// </summary>
		public async void OnClickLoginButton(LoginTypes type)
		{
			UserRecord user_record = CreateUserRecord(LoginData.ModifyPasswordCue, LoginData.ExpireTimestamp, type);
			if (user_record == null)
			{
				return;
			}
			try
			{
				// The login type passed in ends up in the WeituoHelper and in the LoginSuccess
				// handlers.
				await DoLogin(user_record, LogingCts.Token, type);
			}
			catch (Exception ex)
			{
				Logger.Output(ex.ToString(), LogLevel.Error);
				LoginStatus.ResetLocker();
				LoginFailed();
				base.Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Returns null after showing a message and focusing the offending input when validation
		/// fails; otherwise it builds a UserRecordB2B from the form's state.
		/// </summary>
		private UserRecord CreateUserRecord(bool is_passwd_unchanged, string expire_timestamp, LoginTypes type, bool is_third_login = false)
		{
			string text = user_name_box.Text;
			string text2 = password_box.Text;
			// Guest logins use fixed credentials and skip every input check.
			if (type == LoginTypes.Guest)
			{
				text = "guest";
				text2 = "guest";
			}
			else
			{
				if (text.Length == 0)
				{
					MakeLoginMessageWindow("请输入账号");
					user_name_box.TextBox.SetFocus();
					return null;
				}
				if (text2.Length == 0)
				{
					MakeLoginMessageWindow("密码不能为空");
					password_box.PassWord.SetFocus();
					return null;
				}
				if (VerifyCombox.SelectedItem is ComboBoxItem comboBoxItem)
				{
					VerifyType verifyType = (VerifyType)comboBoxItem.Tag;
					object content = comboBoxItem.Content;
					string verifyInputBoxText = VerifyCtr.GetVerifyInputBoxText();
					// Every type except SSL needs non-blank input, and the local code must also
					// equal the displayed code exactly.
					if (verifyType != VerifyType.SSLEncryption)
					{
						if (string.IsNullOrWhiteSpace(verifyInputBoxText))
						{
							MakeLoginMessageWindow($"{content}不能为空");
							VerifyCtr.InputBox.Focus();
							return null;
						}
						if (verifyType == VerifyType.LocalAuthCode && !verifyInputBoxText.Equals(VerifyCtr.TargetVerifyText))
						{
							MakeLoginMessageWindow("请输入正确验证码");
							VerifyCtr.InputBox.Focus();
							return null;
						}
					}
					else
					{
						// The SSL PIN needs at least 6 characters unless the default-PIN box is
						// checked, in which case the input may be empty.
						bool? isChecked = SSLDefaultCheckBox.IsChecked;
						if (!(isChecked.GetValueOrDefault() && isChecked.HasValue) && verifyInputBoxText.Length < 6)
						{
							MakeLoginMessageWindow("PIN码不能少于6位，请重新输入！");
							VerifyCtr.InputBox.Focus();
							return null;
						}
					}
				}
			}
			// A repeat login whose saved password is no longer valid at the stored expiry drops
			// the expiry value from the new record.
			if (!LoginData.IsNewLogin && !LoginData.IsSavedPassword(LoginData.ExpireTimestamp))
			{
				expire_timestamp = "";
			}
			// The Level2 password is kept Base64-encoded in the record, and the branch id falls
			// back to an empty string when no branch is selected.
			UserRecordB2B userRecordB2B = new UserRecordB2B(text, text2, is_modify_password_cue: false, is_third_login, is_passwd_unchanged, expire_timestamp)
			{
				YWLBTypes = GetYWLBBtnCheckedType(),
				VerifyTypes = VerifyCombox.Text,
				AccountTypes = AccountCombox.Text,
				YYBID = ((((ComboBoxItem)AccountBranchCombox.SelectedItem)?.Tag?.ToString()) ?? ""),
				EnableLevel2 = GSHQCheckbox.IsChecked.Value,
				HiddenAccout = HiddenCheckBox.IsChecked.Value,
				RememberAccout = RememberCheckbox.IsChecked.Value,
				Level2Username = Level2Info.Username,
				Level2Password = EncryPassword(Level2Info.Password),
				SSLEncryptionDefault = SSLDefaultCheckBox.IsChecked.Value
			};
			return userRecordB2B;
		}

		/// <summary>
		/// Shows a modal tip window with an OK button and the message centred in a 38-pixel body.
		/// </summary>
		private void MakeLoginMessageWindow(string message)
		{
			LoginMessageWindow w = MakeLoginWindow(message, "DrawingGroup.LoginError.Big", "Common.Tip", showOk: true);
			w.message_textblock.VerticalAlignment = VerticalAlignment.Center;
			w.text_dock_panel.VerticalAlignment = VerticalAlignment.Center;
			w.body_dock_panel.Height = 38.0;
			w.body_dock_panel.VerticalAlignment = VerticalAlignment.Top;
			w.Focus();
			w.ShowDialog();
		}

		/// <summary>
		/// Runs three stages in order, token, services, success, and stops at the first stage that
		/// reports failure.
		/// </summary>
		private async Task DoLogin(UserRecord user_record, CancellationToken global_token, LoginTypes type, bool is_password_convert = true)
		{
			// Atomically sets the shared login flag; a click while a login is already in flight
			// returns here without doing anything.
			if (Interlocked.Exchange(ref LoginStatus.LoginingLocker, 1) != 0)
			{
				return;
			}
			Logger.Info("【0】DoLogin Start");
			BeforeLogin();
			NetworkManager.Current.CreateProxyProvider();
			string text = user_record.SavedPassword;
			UserRecord userRecord = NewProtocol.UserRecordHistory.FindUserhistoryRecord(user_record.InputedUserName, null);
			// When the entered password equals the stored one, it is taken to be the saved Base64
			// form and decoded before use.
			if (is_password_convert && userRecord != null && userRecord.SavedPassword.Equals(text))
			{
				text = DecrptyPassword(text);
			}
			if (type == LoginTypes.Guest)
			{
				NewProtocol.Password = (password = "guest");
				NewProtocol.UserName = (user_name = "guest");
			}
			else
			{
				password = text;
				NewProtocol.Password = text;
				user_name = user_record.InputedUserName;
				NewProtocol.UserName = user_record.InputedUserName;
			}
			// GetUserToken has already shown the error, and on its token-check failures reset the
			// locker, before returning false.
			if (!(await GetUserToken(user_record, type)))
			{
				return;
			}
			AuthSucceedProcess(user_record, global_token);
			if (!(await ConnectServices()))
			{
				return;
			}
			await LoginSuccessProcess(type, global_token);
		}

		/// <summary>
		/// Authenticates either as a registered guest through the B2C route or through the B2B
		/// route with the form's WeituoHelper, checks the resulting token and, with Level2 checked,
		/// adds a second B2C passport.
		/// </summary>
		private async Task<bool> GetUserToken(UserRecord user_record, LoginTypes type)
		{
			// This flag is set true only for the guest B2C call below and cleared at the start of
			// every attempt.
			AuthPassportV1.NeedFixPassportValueString = false;
			WeldalioBratenor.Current.SendActionLazy(25079, PageNames.GlobalPage, BratenorInputDevice.NotDefined, BratenorUserInput.NotDefined, BratenorBurying.NotDefined, "登录点击", "性能");
			Logger.Info($"【{BenchMarkManager.Current.stopwatch.ElapsedMilliseconds}】 AuthAsync start!");
			// The guest B2C route needs a guest login, the Level2 box unchecked and the
			// configuration allowing it; any other guest login goes through the B2B route with the
			// fixed guest credentials.
			if (type == LoginTypes.Guest && !GSHQCheckbox.IsChecked.Value && LoginConfiguration.IsGuestLoginB2c())
			{
				UserRecord guestRecord = await NewProtocol.UserRecordHistory.GetGuestUser();
				if (guestRecord.IsBad())
				{
					Logger.Error("游客账号注册失败");
					MessageBox.Show("注册游客账户失败！");
					return false;
				}
				NewProtocol.Password = guestRecord.SavedPassword;
				NewProtocol.UserName = guestRecord.InputedUserName;
				try
				{
					AuthPassportV1.NeedFixPassportValueString = true;
					NewProtocol.CurrentToken = await AuthCenter.AuthB2CAsync(NewProtocol.UserName, NewProtocol.Password);
				}
				catch (Exception ex4)
				{
					Logger.Error("游客登陆失败:" + ex4.ToString());
					MessageBox.Show("游客账号暂时登录失败,请尝试其他方式");
					return false;
				}
				NewProtocol.UserRecordHistory.SetActiveUser(guestRecord);
				NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryPath);
			}
			else
			{
				AuthCenterB2BManager.Manager.helper = GetLoginInfo(type);
				NewProtocol.CurrentToken = await AuthCenter.AuthAsync(NewProtocol.UserName, NewProtocol.Password);
			}
			Logger.Info($"【{BenchMarkManager.Current.stopwatch.ElapsedMilliseconds}】 AuthAsync finished!");
			// A null token means the auth center could not be reached.
			if (NewProtocol.CurrentToken == null)
			{
				show_error_message(-100, "认证中心连接失败");
				LoginFailed();
				base.Cursor = Cursors.Arrow;
				LoginStatus.ResetLocker();
				return false;
			}
			// The first bad part, checked in the order public key, info, passport, supplies the
			// error code and message shown, and the verification code is refreshed for the retry.
			if (NewProtocol.CurrentToken.AuthPublicKey.IsBad || NewProtocol.CurrentToken.Info.IsBad || NewProtocol.CurrentToken.AuthPassport.IsBad)
			{
				int code = -100;
				string text = "未知错误";
				if (NewProtocol.CurrentToken == null)
				{
					code = -1;
					text = "Cannot connect to auth center";
				}
				else if (NewProtocol.CurrentToken.AuthPublicKey.IsBad)
				{
					code = NewProtocol.CurrentToken.AuthPublicKey.ErrorCode;
					text = NewProtocol.CurrentToken.AuthPublicKey.ErrorMessage;
				}
				else if (NewProtocol.CurrentToken.Info.IsBad)
				{
					code = NewProtocol.CurrentToken.Info.ErrorCode;
					text = NewProtocol.CurrentToken.Info.ErrorMessage;
				}
				else if (NewProtocol.CurrentToken.AuthPassport.IsBad)
				{
					code = NewProtocol.CurrentToken.AuthPassport.ErrorCode;
					text = NewProtocol.CurrentToken.AuthPassport.ErrorMessage;
				}
				show_error_message(code, text);
				LoginFailed();
				VerifyCtr.UpdateVerifyNum();
				base.Cursor = Cursors.Arrow;
				LoginStatus.ResetLocker();
				return false;
			}
			// Level2 needs its own B2C authentication; its passport is attached to the B2B
			// passport and the record keeps the Base64 Level2 password.
			if (GSHQCheckbox.IsChecked.Value)
			{
				AuthTokenV1 authTokenV = await AuthCenter.AuthB2CAsync(Level2Info.Username, Level2Info.Password);
				if (IsShowLevel2LoginError(authTokenV))
				{
					return false;
				}
				(NewProtocol.CurrentToken.AuthPassport as AuthPassportB2B).B2CPassport = authTokenV.AuthPassport;
				(user_record as UserRecordB2B).Level2Password = EncryPassword(Level2Info.Password);
			}
			return true;
		}

		/// <summary>
		/// Publishes the token, switches the user name to the token's user id, stores or clears the
		/// saved password and writes the history to disk.
		/// </summary>
		private void AuthSucceedProcess(UserRecord user_record, CancellationToken global_token)
		{
			NewProtocol.DataCenter.UserToken = NewProtocol.CurrentToken;
			user_record.Token = NewProtocol.CurrentToken;
			user_name = user_record.Token.UserId;
			NewProtocol.UserName = user_name;
			// A WT_yyb entry in the passport, when present, becomes the token's branch id.
			if (user_record.Token.AuthPassport.PassportValueDictionary.TryGetValue("WT_yyb", out var value))
			{
				user_record.Token.BranchID = value;
			}
			// A saved password is stored as the Base64 of its ASCII bytes, the same form DoLogin
			// decodes on the next login.
			if (!user_record.IsPasswordSaved)
			{
				user_record.SavedPassword = string.Empty;
			}
			else
			{
				byte[] bytes = Encoding.ASCII.GetBytes(NewProtocol.Password);
				user_record.SavedPassword = Convert.ToBase64String(bytes);
			}
			NewProtocol.UserRecordHistory.SetActiveUser(user_record);
			// Without Remember the record is still made active and then removed from history with
			// the active name cleared, so nothing of this user is kept after the save below.
			if (!RememberCheckbox.IsChecked.Value)
			{
				NewProtocol.UserRecordHistory.DeleteUser(user_name_box.Text, GetYWLBBtnCheckedType());
				NewProtocol.UserRecordHistory.ActiveUserName = string.Empty;
			}
			NewProtocol.UserRecordHistory.Save(NewProtocol.UserHistoryPath);
			// A cancelled login releases the lock here, though DoLogin still continues to the
			// service stage.
			if (global_token.IsCancellationRequested)
			{
				LoginStatus.ResetLocker();
			}
		}

		/// <summary>
		/// Starts the data center connection and, on failure, shows an error and resets the
		/// progress bar, cursor and locker.
		/// </summary>
		private async Task<bool> ConnectServices()
		{
			Logger.Info($"【{BenchMarkManager.Current.stopwatch.ElapsedMilliseconds}】 TryStartAsync start!");
			bool started = await NewProtocol.DataCenter.TryStartAsync();
			Logger.Info($"【{BenchMarkManager.Current.stopwatch.ElapsedMilliseconds}】 TryStartAsync finished!");
			if (!started)
			{
				show_error_message(-100, "服务连接失败");
				LoginFailed();
				base.Cursor = Cursors.Arrow;
				LoginStatus.ResetLocker();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Completes the progress bar, notifies the data service, awaits the LoginSuccess
		/// subscribers, starts session monitoring and only then releases the login lock.
		/// </summary>
		private async Task LoginSuccessProcess(LoginTypes type, CancellationToken global_token)
		{
			Logger.Info($"【{BenchMarkManager.Current.stopwatch.ElapsedMilliseconds}】 process.Completed start!");
			process.Completed(0.0);
			DataService.OnLoginOK(global_token);
			Logger.Info($"【{BenchMarkManager.Current.stopwatch.ElapsedMilliseconds}】 LoginSuccess start!");
			// The helper passed on is the one GetLoginInfo stored before the B2B authentication.
			await LoginSuccess(LogingCts.Token, AuthCenterB2BManager.Manager.helper, type);
			Logger.Info($"【{BenchMarkManager.Current.stopwatch.ElapsedMilliseconds}】 LoginSuccess finished!");
			WeldalioBratenor.Current.SendActionLazy(25046, PageNames.GlobalPage, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.NotDefined, "登录完成", "性能");
			await NewProtocol.DataCenter.StartSessionMonitor();
			LoginStatus.ResetLocker();
		}

		/// <summary>
		/// Also called after the network settings dialog is confirmed, so proxy changes take effect
		/// without restarting.
		/// </summary>
		private void ProxyInit()
		{
			NetworkManager.Current.CreateProxyProvider();
			ProxyProvider.Current.HttpGlobalProxy();
		}

		/// <summary>
		/// Gathers the credentials from NewProtocol and the account type, verification type and
		/// input, default-PIN state, trading category and branch from the form into one helper for
		/// the B2B authentication.
		/// </summary>
		private WeituoHelper GetLoginInfo(LoginTypes logintype)
		{
			WeituoHelper weituoHelper = new WeituoHelper();
			weituoHelper.account = NewProtocol.UserName;
			weituoHelper.trade_pwd = NewProtocol.Password;
			weituoHelper.account_type = getAccoun_type();
			weituoHelper.login_type = logintype;
			weituoHelper.comm_type = get_comm_type();
			weituoHelper.comm_pwd = VerifyCtr.GetVerifyInputBoxText();
			weituoHelper.default_pincode = SSLDefaultCheckBox.IsChecked;
			weituoHelper.ywlb = GetYWLBBtnCheckedType();
			weituoHelper.deptid = (((ComboBoxItem)AccountBranchCombox.SelectedItem)?.Tag?.ToString()) ?? "";
			weituoHelper.deptname = (((ComboBoxItem)AccountBranchCombox.SelectedItem)?.Content.ToString()) ?? "";
			return weituoHelper;
		}

		private void show_error_message(int code, string message)
		{
			MakeErrorWindow(code, message);
		}

		/// <summary>
		/// Shows a modal error without an OK button, with the code written as eight hex digits:
		/// -100 appears as 0xFFFFFF9C and -1 as 0xFFFFFFFF.
		/// </summary>
		private void MakeErrorWindow(int code, string message)
		{
			LoginMessageWindow loginMessageWindow = MakeLoginWindow(message, "DrawingGroup.LoginError.Big", "LoginBoxWidget.LoginError.Title", showOk: false);
			TextBlock textBlock = new TextBlock
			{
				Text = $"错误码: 0x{code:X8}",
				Margin = new Thickness(0.0, 2.0, 0.0, 0.0)
			};
			textBlock.SetFontSizeKey("FontSize.Small");
			loginMessageWindow.text_dock_panel.Children.Add(textBlock);
			loginMessageWindow.ShowDialog();
		}

		/// <summary>
		/// Builds a centred, non-resizable message window owned by this control's window; with
		/// showOk an OK button closes it with a true result.
		/// </summary>
		public LoginMessageWindow MakeLoginWindow(string message, string picKey, string titleKey, bool showOk = true, bool showCancel = false)
		{
			LoginMessageWindow window = new LoginMessageWindow(message, picKey, "")
			{
				Owner = Window.GetWindow(this),
				MinWidth = 320.0,
				MinHeight = 155.0,
				SizeToContent = SizeToContent.WidthAndHeight,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				ResizeMode = ResizeMode.NoResize
			};
			window.SetForegroundKey("BaseBrush.TextHighLight");
			window.Padding = ThickNessHelper.zero;
			window.EnableDragging();
			window.Resources = base.Resources;
			window.SetBorderBrushKey("BaseBrush.TextHighLight");
			window.SetTitleContentByKey(titleKey);
			window.Loaded += delegate
			{
				window.CaptionBar.Title.SetForegroundKey("BaseBrush.TextHighLight");
				window.CaptionBar.SetForegroundKey("BaseBrush.TextHighLight");
				window.CaptionBar.SetBackgroundKey("BaseBrush.Background");
				window.CaptionBar.SetBorderBrushKey("BaseBrush.CaptionBar.Border");
				window.MinimizeButton.Visibility = Visibility.Collapsed;
				window.MaximizeButton.Visibility = Visibility.Collapsed;
			};
			if (showOk)
			{
				BaseControl.OkButton okButton = new BaseControl.OkButton("LoginBox.DialogOK");
				window.button_dock.LastChildFill = false;
				window.button_dock.AddChild(okButton, Dock.Right);
				okButton.Click += delegate
				{
					window.DialogResult = true;
				};
			}
			return window;
		}

		/// <summary>
		/// Starts the progress bar animation with two key/value pairs and shows the busy cursor;
		/// Math.Floor leaves these whole numbers unchanged.
		/// </summary>
		private void BeforeLogin()
		{
			process.Processing(new Dictionary<double, double>
			{
				{
					Math.Floor(270.0),
					500.0
				},
				{
					Math.Floor(360.0),
					60000.0
				}
			});
			base.Cursor = Cursors.AppStarting;
		}

		private void OnlinedEventHandler()
		{
			Logger.Debug($"【{BenchMarkManager.Current.stopwatch.ElapsedMilliseconds}】触发 DataCenter.Onlined 事件");
		}

		private void OfflinedEventHandler()
		{
			Logger.Info("触发 DataCenter.Offlined 事件");
		}

		/// <summary>
		/// Resets the progress bar; callers restore the cursor and locker themselves.
		/// </summary>
		private void LoginFailed()
		{
			process.Reset();
		}

		/// <summary>
		/// Matches the combo's displayed text against the item list and falls back to FundAccount
		/// when no text matches, as when the combo was hidden.
		/// </summary>
		private AccountType getAccoun_type()
		{
			AccountListItem[] accountItemList = AccountItemList;
			for (int i = 0; i < accountItemList.Length; i++)
			{
				AccountListItem accountListItem = accountItemList[i];
				if (accountListItem.text == AccountCombox.Text)
				{
					return accountListItem.type;
				}
			}
			return AccountType.FundAccount;
		}

		/// <summary>
		/// With nothing selected this reports LocalAuthCode.
		/// </summary>
		private VerifyType get_comm_type()
		{
			if (VerifyCombox.SelectedItem is ComboBoxItem comboBoxItem)
			{
				return (VerifyType)comboBoxItem.Tag;
			}
			return VerifyType.LocalAuthCode;
		}

		/// <summary>
		/// Checks the first radio button tagged with the given category; checking it raises
		/// YWLBTypesChanged, which restores that category's saved record.
		/// </summary>
		private void SetYWLBBtnChecked(YWLBTypes type)
		{
			foreach (object child in TradePanel.Children)
			{
				if (child is RadioButton radioButton && (YWLBTypes)radioButton.Tag == type)
				{
					radioButton.IsChecked = true;
					break;
				}
			}
		}

		/// <summary>
		/// Shows only the radio buttons whose category is listed in TradeYWLBTypes.
		/// </summary>
		private void SetYWLBBtnVisable()
		{
			if (EnableRzrqTrade)
			{
				foreach (object child in TradePanel.Children)
				{
					if (child is RadioButton radioButton && TradeYWLBTypes.Contains((YWLBTypes)radioButton.Tag))
					{
						radioButton.Visibility = Visibility.Visible;
						// With all three categories shown, each button gets a left margin of 0 and
						// a right margin of 9 so the row fits the panel.
						if (TradeYWLBTypes.Count == 3)
						{
							Thickness margin = radioButton.Margin;
							radioButton.Margin = new Thickness(0.0, margin.Top, 9.0, margin.Bottom);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the category of the first checked radio button, or Putong when none is checked.
		/// </summary>
		private YWLBTypes GetYWLBBtnCheckedType()
		{
			YWLBTypes result = YWLBTypes.Putong;
			foreach (object child in TradePanel.Children)
			{
				if (child is RadioButton radioButton)
				{
					bool? isChecked = radioButton.IsChecked;
					if (isChecked.GetValueOrDefault() && isChecked.HasValue)
					{
						result = (YWLBTypes)radioButton.Tag;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Awaited at the end of a successful login in LoginSuccessProcess.
		/// </summary>
		public event LoginOkExHandler LoginSuccess;

		/// <summary>
		/// Returns true after showing the error and resetting the progress bar, cursor and locker
		/// when the Level2 token is null or any part of it is bad, and false when it can be used.
		/// </summary>
		private bool IsShowLevel2LoginError(AuthTokenV1 level2token)
		{
			if (level2token == null)
			{
				show_error_message(-100, "同花顺账号认证中心连接失败");
				LoginFailed();
				base.Cursor = Cursors.Arrow;
				LoginStatus.ResetLocker();
				return true;
			}
			if (level2token.AuthPublicKey.IsBad || level2token.Info.IsBad || level2token.AuthPassport.IsBad)
			{
				int code = -100;
				string text = "未知错误";
				if (level2token == null)
				{
					code = -1;
					text = "Cannot connect to auth center";
				}
				else if (level2token.AuthPublicKey.IsBad)
				{
					code = level2token.AuthPublicKey.ErrorCode;
					text = level2token.AuthPublicKey.ErrorMessage;
				}
				else if (level2token.Info.IsBad)
				{
					code = level2token.Info.ErrorCode;
					text = level2token.Info.ErrorMessage;
				}
				else if (level2token.AuthPassport.IsBad)
				{
					code = level2token.AuthPassport.ErrorCode;
					text = level2token.AuthPassport.ErrorMessage;
				}
				show_error_message(code, "raltavex" + text);
				LoginFailed();
				base.Cursor = Cursors.Arrow;
				LoginStatus.ResetLocker();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the Base64 of the word's ASCII bytes; Encoding.ASCII turns any non-ASCII
		/// character into '?'.
		/// </summary>
		private string EncryPassword(string word)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(word);
			return Convert.ToBase64String(bytes);
		}

		/// <summary>
		/// Reverses EncryPassword and also stores the result in the password property; input that
		/// is not valid Base64 makes FromBase64String throw FormatException.
		/// </summary>
		private string DecrptyPassword(string word)
		{
			byte[] bytes = Convert.FromBase64String(word);
			password = Encoding.ASCII.GetString(bytes);
			return password;
		}
	}
}
