using System.Collections.Generic;

namespace Product.B2B.TorlaRioLogin
{
    /// <summary>
    /// The TorlaRio edition's login box, which its instance factory makes: the shared
    /// fund-account box with the account and verification kinds of the edition's older box (LoginBoxWidget.GD).
    /// </summary>
    public class LoginBoxContentSpecial : FundAccountLoginBox
    {
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>
        {
            new AccountListItem(AccountType.FundAccount, "请输入普通/融资融券账号"),
        };

        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>
        {
            new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
            new VerifyListItem(VerifyType.Communication, "通讯密码"),
        };
    }
}
