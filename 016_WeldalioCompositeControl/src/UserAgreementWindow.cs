/*
 * Shows an agreement dialog built from two fixed texts and a privacy text read from a file under
 * the application path. Acceptance is recorded per user as a comma-separated list of user IDs in
 * the LoginAccountID setting. If the current user ID is already in that list, no button row is
 * added and no timer runs, so the window only displays text. Otherwise the Loaded handler runs a
 * one-second countdown on the countdown button and then swaps in the agree button. Agreeing
 * appends the ID and sets DialogResult to true, cancelling sets it to false, and closing disposes
 * the timer.
 */
using Flight.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using InnerUser = Flight.Util.InnerUser;
using System;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Timer = System.Timers.Timer;

namespace Weldalio.CompositeControl
{
	public class UserAgreementWindow : WeldalioWindow
	{
		/// <summary>
		/// Created only in the Loaded handler for an unsigned user and null otherwise, which is why
		/// the Closing handler checks it.
		/// </summary>
		private Timer _timer;

		private Grid gridMain = new Grid();

		private RichTextBox richTextBox = new RichTextBox
		{
			IsReadOnly = true,
			BorderThickness = new Thickness(0.0),
			Padding = new Thickness(10.0, 20.0, 10.0, 10.0)
		};

		/// <summary>
		/// Tag holds the remaining seconds as a number and must start at the same value shown in
		/// Content.
		/// </summary>
		private DialogButton _btnCountdown = new DialogButton
		{
			IsDefault = false,
			Margin = new Thickness(0.0, 0.0, 20.0, 0.0),
			Content = "同意（10s）",
			Tag = 10
		};

		private OkButton _btnAgree = new OkButton
		{
			IsDefault = false,
			Margin = new Thickness(0.0, 0.0, 20.0, 0.0),
			Content = "同意"
		};

		private OkButton _btnCancel = new OkButton
		{
			IsDefault = false,
			Margin = new Thickness(20.0, 0.0, 0.0, 0.0),
			Content = "取消"
		};

		public UserAgreementWindow()
			: base(true, false)
		{
			SetResourceReference(FrameworkElement.StyleProperty, typeof(WeldalioWindow));
			ContentControlExtension.SetBackgroundKey(_btnCancel, BrushKeys.F3);
			base.Title = "用户协议";
			base.Height = 680.0;
			base.Width = 900.0;
			// The window is owned by, and centred on, the application's main window.
			base.Owner = System.Windows.Application.Current.MainWindow;
			base.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			InitText();
			InitMain();
			base.Content = gridMain;
			EnableDragging();
			HideMaxAndMinBtn();
			base.Closing += RiskStatementWindow_Closing;
			base.Loaded += RiskStatementWindow_Loaded;
		}

		private void RiskStatementWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_timer != null)
			{
				_timer.Dispose();
			}
		}

		/// <summary>
		/// HasSigned reads the setting again here. It gives the same answer as in InitMain, so the
		/// timer runs exactly when the button row exists.
		/// </summary>
		private void RiskStatementWindow_Loaded(object sender, RoutedEventArgs e)
		{
			SetTitleContent("用户协议");
			if (!HasSigned())
			{
				_timer = new Timer(1000.0);
				_timer.AutoReset = true;
				_timer.Elapsed += Timer_Elapsed;
				_timer.Enabled = true;
				// Disables the countdown button and hides the agree button; Hidden rather than
				// Collapsed keeps the agree button's space reserved in the centred row.
				EnableAgreeButton(false);
			}
		}

		private void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Elapsed fires on a thread-pool thread, so the button updates are marshalled to the
			// UI thread. The Enabled check skips any callbacks still queued after the count
			// reaches zero.
			base.Dispatcher.InvokeAsync(delegate
			{
				if (_timer.Enabled)
				{
					// Tag 10 becomes 9 and the text gets a (9) suffix. At 0 the suffix is dropped,
					// the timer stops and the agree button replaces the countdown button.
					int num = -1 + Convert.ToInt32(_btnCountdown.Tag);
					_btnCountdown.Tag = num;
					_btnCountdown.Content = "同意" + ((num == 0) ? "" : $"（{num}）");
					if (num == 0)
					{
						_timer.Enabled = false;
						EnableAgreeButton(true);
					}
				}
			});
		}

		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			base.DialogResult = false;
			Close();
		}

		/// <summary>
		/// Reached only through the agree button, which exists only when the timer was created.
		/// </summary>
		private void OnOkClick(object sender, RoutedEventArgs e)
		{
			_timer.Enabled = false;
			Sign();
			base.DialogResult = true;
			Close();
		}

		/// <summary>
		/// Returns true only when the setting is non-blank and one comma-separated entry equals the
		/// user ID exactly. For example, "a,b" matches "b", but entries are not trimmed, so "a, b"
		/// does not match "b".
		/// </summary>
		public static bool HasSigned()
		{
			string value = SettingManager.Instance.GetValue("LoginAccountID", "", true);
			string[] array = value.Split(',');
			if (!string.IsNullOrWhiteSpace(value) && array.Contains(InnerUser.GetUserId()))
			{
				return true;
			}
			return false;
		}

		private void Sign()
		{
			string value = SettingManager.Instance.GetValue("LoginAccountID", "", true);
			// A blank setting becomes just the ID; otherwise the ID is appended after a comma, for
			// example "a" becomes "a,b".
			string value2 = (string.IsNullOrWhiteSpace(value) ? InnerUser.GetUserId() : (value + "," + InnerUser.GetUserId()));
			SettingManager.Instance.SetValue("LoginAccountID", value2);
		}

		private void InitMain()
		{
			// Starts with one star row and two equal star columns for the text; a 40-pixel button
			// row is added below only for an unsigned user.
			Weldalio.Sdk.GridExtension.AddRows(gridMain, new GridLength(1.0, GridUnitType.Star));
			Weldalio.Sdk.GridExtension.AddColumns(gridMain, new GridLength(1.0, GridUnitType.Star), new GridLength(1.0, GridUnitType.Star));
			Grid grid = new Grid
			{
				VerticalAlignment = VerticalAlignment.Stretch,
				HorizontalAlignment = HorizontalAlignment.Stretch
			};
			StackPanel stackPanel = new StackPanel
			{
				Orientation = Orientation.Horizontal,
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalAlignment = HorizontalAlignment.Center
			};
			PanelExtension.SetBackgroundKey(stackPanel, BrushKeys.F1);
			GridExtension.SetBackgroundKey(grid, BrushKeys.F1);
			stackPanel.Children.Add(_btnCountdown);
			stackPanel.Children.Add(_btnAgree);
			stackPanel.Children.Add(_btnCancel);
			grid.Children.Add(stackPanel);
			ScrollViewer scrollViewer = new ScrollViewer
			{
				VerticalAlignment = VerticalAlignment.Stretch,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
				VerticalScrollBarVisibility = ScrollBarVisibility.Auto
			};
			scrollViewer.Content = richTextBox;
			_btnAgree.Click += OnOkClick;
			_btnCancel.Click += OnCancelClick;
			GridExtension.AddChildFLight(gridMain, scrollViewer, 0, 0, 2, 1);
			// A user who has already signed gets no buttons, so the dialog can only be closed from
			// the window frame.
			if (!HasSigned())
			{
				Weldalio.Sdk.GridExtension.AddRow(gridMain, new GridLength(40.0));
				GridExtension.AddChildFLight(gridMain, grid, 0, 1, 2, 1);
			}
		}

		/// <summary>
		/// Passing true shows the agree button and hides the disabled countdown button, which stays
		/// disabled. Passing false disables the countdown button and hides the agree button.
		/// </summary>
		private void EnableAgreeButton(bool enable)
		{
			if (enable)
			{
				_btnAgree.Visibility = Visibility.Visible;
				_btnCountdown.Visibility = Visibility.Hidden;
			}
			else
			{
				_btnCountdown.IsEnabled = false;
				_btnAgree.Visibility = Visibility.Hidden;
			}
		}

		private void InitText()
		{
			// The sections are appended in a fixed order: disclaimer, risk notice, then the
			// privacy text from file.
			FlowDocument flowDocument = new FlowDocument();
			Disclaimer(ref flowDocument);
			Riskment(ref flowDocument);
			PrivacyPolicy(ref flowDocument);
			richTextBox.Document = flowDocument;
		}

		private void Disclaimer(ref FlowDocument doc)
		{
			// Each section is a centred, bold 16-point title paragraph followed by a 15-point body
			// paragraph.
			Paragraph titleParagraph = new Paragraph
			{
				TextAlignment = TextAlignment.Center,
				FontSize = 16.0,
				FontWeight = FontWeights.Bold
			};
			titleParagraph.Inlines.Add("免责条款声明");
			doc.Blocks.Add(titleParagraph);
			Paragraph bodyParagraph = new Paragraph
			{
				FontSize = 15.0
			};
			bodyParagraph.Inlines.Add("    星河期货通（其中包括但不限于公司的董事、执行官、雇员、顾问和代理商）和内容提供商对此项服务及其内容的准确性、完整性不做任何形式的担保。因为互联网以及卫星通讯方面的各种因素，所以不担保服务可靠性，对服务的及时性、安全性、出错发生都不作担保。\r\n\r\n    软件里展示的k线图、指标等图表，以及开平仓提示等内容仅供参考，这是我们根据交易所发布的报价数据，用自有的统计算法进行深加工而成的，星河期货通和交易所对于任何因使用或无法使用此项服务而直接或间接引起的赔偿、损失、债务或是任何交易结果均不承担责任和义务。\r\n\r\n    星河期货通软件（其中包括但不限于公司的董事、执行官、雇员、顾问和代理商）和内容提供商将尽力避免，但极少数用户仍可能存在功能使用上的理解偏差和新功能迭代上线相关通知不到位的情况，因此问题造成的理解偏差和损失星河期货通均不承担赔偿责任和义务。 星河期货通（其中包括但不限于公司的董事、执行官、雇员、咨询者和代理商）和内容提供商对于任何因使用或无法使用此项服务而直接或间接引起的赔偿、损失、债务或是任何交易中止均不承担责任和义务。此声明永久有效。\r\n\r\n");
			doc.Blocks.Add(bodyParagraph);
			Paragraph signatureParagraph = new Paragraph
			{
				TextAlignment = TextAlignment.Right
			};
			signatureParagraph.Inlines.Add("星河软件有限公司\r\n\r\n");
			doc.Blocks.Add(signatureParagraph);
		}

		private void Riskment(ref FlowDocument doc)
		{
			Paragraph titleParagraph = new Paragraph
			{
				TextAlignment = TextAlignment.Center,
				FontSize = 16.0,
				FontWeight = FontWeights.Bold
			};
			titleParagraph.Inlines.Add("期货通客户端风险告知书");
			doc.Blocks.Add(titleParagraph);
			Paragraph bodyParagraph = new Paragraph
			{
				FontSize = 15.0
			};
			bodyParagraph.Inlines.Add("    您使用软件之前，必须仔细阅读下面的内容，以便全面地了解使用软件的风险。 星河期货通（PC）行情交易客户端由星河软件有限公司（下称“星河”）开发和运营，在交易所的行情发布许可授权下，接入交易所获取行情数据，交易网关后台对接证券/期货公司的交易结算系统的开放接口。软件系统已经尽可能采取有效措施保护交易活动的安全，尽管如此，本着对用户负责的态度，在此提醒用户，使用本软件存在且不限于下列风险：\r\n   (一) 在不限于以下故障情况出现时，可能会使您的委托指令无法发出，或产生错误指令：\r\n    （1）系统与交易所、证券/期货公司的远程数据通讯线路发生故障，而交易所还在正常进行交易。\r\n    （2）系统的计算机设备出现故障，而交易所还在正常进行交易。\r\n    （3）用户交易终端与后台系统的通讯线路发生故障，而证券/期货公司和交易所还在正常交易。\r\n    （4）突然停电而导致计算机系统中断。\r\n    （5）用户在交易过程中因自身原因进行的误操作。\r\n    （6）其他不可预测的系统风险或者技术风险。\r\n   (二) 委托交易的数据传输可能因通讯繁忙或丢包等原因出现中断、停顿、延迟、数据错误、丢失或不完全，造成交易出现延迟、停顿、中断，从而会发生您不能及时、完整完成交易的风险。因此，您在使用该软件时，及时查证核实成交情况。\r\n   (三) 由于出现网络故障或网络繁忙或交易网关负载过重，或因受到网络黑客、网络病毒的攻击和入侵等原因，软件可能会出现故障，您可能不能及时进入或通过该系统进行正常交易，或接到错误信息，或不能使用软件提供的全部或部分功能（包括但不限于各种自助和预设触发条件的下单功能等）。鉴于上述风险的存在，您在使用本软件的时候，应当使用其它信息系统或其它交易手段进行验证，并及时查证成交情况。\r\n   (四) 软件发布的行情信息及其它证券/期货信息，因为网络延时等原因有可能出现错误或被误导，从而导致您做出错误判断，因此，您在使用该软件时，应对比其他软件，或采用其它手段，并及时查对行情数据。\r\n   (五) 条件单和止损单，设定委托发出的条件，当条件满足时，交易系统将委托单自动报入交易所，当条件不满足时，委托单保留在云端服务器中。 云端服务器可能会出现某些不可控状况，从而导致用户交易损失。\r\n   (六) 软件的条件单、止损单，对操作者有一定的交易经验与基础要求，请慎重考虑使用。\r\n   (七) 软件中部分功能是由多条指令组成，用户应自行确认所有指令是否全部执行成功。在多条指令执行期间，由于断网、软件关闭，但不限于以上因素所导致指令未完全执行引起的任何问题，星河和期货通软件不承担任何责任和义务。软件按照用户命令发出具体交易指令，最终结果视交易柜台反馈确定。\r\n   （1）反手：由平仓 + 反向开仓指令组成，用户应自行留意相关平仓、开仓指令是否有效执行。\r\n   （2）改价：由撤单 + 下单委托指令组成，用户应自行留意相关撤单、委托指令是否有效执行。\r\n   (八) 由于交易所交易规则所限，软件中包括但不限于各种自助和预设触发条件的下单功能所发生的交易委托不一定能够成交。\r\n   (九) 由于用户对开户资料、交易账户、交易密码等重要资料保护不当，造成被他人盗用，仿冒而产生的亏损由用户自己负责。\r\n   (十) 由于您开立的证券/期货交易账户交由他人使用，出现未按您本人意图买卖证券/期货合约和提取资金的情况，所产生的后果 由您本人承担。\r\n   (十一) 云端交易只是星河提供的一项软件功能便利，在服务器、网络、软件等故障导致功能失效情况下，由用户自己承担由此引起的交易损失，星河和证券/期货公司均不会为此担责。\r\n  另，请务必先使用模拟版体验软件功能，充分了解软件各项功能后再实盘使用，避免发生因操作失误，或理解偏差而导致的交易损失，我司对此无法承担责任，请谅解！本揭示书未能尽述一切有关软件电子交易风险的重要事项，用户应该在细心研究、熟悉软件后，方可使用。 证券/期货公司和星河，都不会因为您使用或无法使用该软件而造成的损失承担责任。\r\n  星河期货通本着对用户负责的态度，会持续完善产品缺陷并提升用户体验。如有任何有关产品的疑问和建议，欢迎拨打官方400-000-0000热线或者联系在线客服向我们反馈。\r\n\r\n");
			doc.Blocks.Add(bodyParagraph);
		}

		private void PrivacyPolicy(ref FlowDocument doc)
		{
			try
			{
				// The first line of the file is the title and the rest is the body. Both reads
				// finish before any block is added, so a missing or unreadable file is logged and
				// the document keeps only the first two sections.
				using (TextReader textReader = File.OpenText(Path.Combine(ApplicationHelper.CurrentPath, "res\\doc\\期货通PC用户隐私协议.txt")))
				{
					string titleLine = textReader.ReadLine();
					string bodyText = textReader.ReadToEnd();
					Paragraph paragraph = new Paragraph
					{
						TextAlignment = TextAlignment.Center,
						FontSize = 16.0,
						FontWeight = FontWeights.Bold
					};
					paragraph.Inlines.Add(titleLine);
					doc.Blocks.Add(paragraph);
					Paragraph bodyParagraph = new Paragraph
					{
						FontSize = 15.0
					};
					bodyParagraph.Inlines.Add(bodyText);
					doc.Blocks.Add(bodyParagraph);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Quote.LogError(ex.ToString());
			}
		}
	}
}
