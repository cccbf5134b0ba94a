/*
 * Code-behind for the product's login box. It limits the choices to a fund account with a local
 * verification code and sets the carousel image and the stock level-2 login type. It also opens
 * the user agreement and privacy pages in a separate web process.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.Auth;

namespace Product.B2B.NorreTixLogin;

public partial class LoginBoxContentSpecial
{
    protected override List<AccountListItem> AccountComboxItems { get; } = new()
    {
        new AccountListItem(AccountType.FundAccount, "资金账号")
    };

    protected override List<VerifyListItem> VerifyComboxItems { get; } = new()
    {
        new VerifyListItem(VerifyType.LocalAuthCode, "验证码")
    };

    public LoginBoxContentSpecial()
    {
        // InitializeComponent runs first so that named controls such as VerifyCompleteControl
        // exist before they are initialised and bound.
        InitializeComponent();
        InitLoginContent();
        VerifyCompleteControl.DataContext = VerifyModel;
    }

    protected override void InitUserControls()
    {
        base.InitUserControls();
        SetOperationImgResource(LeftCarousel);
        L2LoginModel.L2LoginTypes = L2LoginTypes.Stock;
    }


    protected override void QuickLoginUseDefaultPassword()
    {
        // With left Ctrl, left Shift and Z all held, it fills in a random password and starts a
        // fast login. Any other key state does nothing.
        if (Keyboard.IsKeyDown(Key.Z) &&
            Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
        {
            InputRandomPassword();
            OnClickLoginButton(LoginTypes.Fast);
        }
    }

    #region 用户协议

    private string UserAgreementUrl => "https://h5.brokerage.example/pages/builderPage.html#/?key=FLUSHUSER";

    private string PrivacyPolicyUrl => "https://h5.brokerage.example/pages/builderPage.html#/?key=FLUSHPRIVACY";

    private void UserAgreement_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        Utility.Instance.StartWebProcess(UserAgreementUrl);
        // Marking the event handled stops the mouse-down from routing any further once the browser
        // process has been started.
        e.Handled = true;
    }

    private void PrivacyPolicy_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        Utility.Instance.StartWebProcess(PrivacyPolicyUrl);
        e.Handled = true;
    }

    #endregion
}
