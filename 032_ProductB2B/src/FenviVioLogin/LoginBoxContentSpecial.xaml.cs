/*
 * Login panel for this edition. It offers one account type, the client number, and two
 * verification modes: a local code or SSL encryption.
 */
namespace Product.B2B.FenviVioLogin
{
	using System.Collections.Generic;

	/// <summary>
	/// LoginBoxContentSpecial.xaml 的交互逻辑
	/// </summary>
	public partial class LoginBoxContentSpecial : LoginContentBase
	{
		protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>()
		{
			new(AccountType.ClientID, "客户号"),
        };

		protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>()
		{
			new(VerifyType.LocalAuthCode, "验证码"),
			new(VerifyType.SSLEncryption, "SSL加密"),
		};


		public LoginBoxContentSpecial()
		{
			// Must run first so that the named XAML controls exist before InitLoginContent and the
			// data-context assignment use them.
			InitializeComponent();
			InitLoginContent();
			VerifyCompleteControl.DataContext = VerifyModel;
		}

		protected override void InitUserControls()
		{
			base.InitUserControls();
			// Runs after the base setup and passes the left carousel to SetOperationImgResource.
			SetOperationImgResource(LeftCarousel);
		}
	}
}
