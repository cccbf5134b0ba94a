using System.Collections.Generic;

namespace Product.B2B.NormeVikLogin
{
    /// <summary>
    /// The NormeVik edition's login box, which its instance factory makes: the shared
    /// fund-account box with the accounts and verification of the edition's older box (LoginBoxWidget.YH).
    /// </summary>
    public class LoginBoxContentSpecial : FundAccountLoginBox
    {
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>
        {
            new AccountListItem(AccountType.ClientID, "客户号"),
            new AccountListItem(AccountType.FundAccount, "资金账号"),
            new AccountListItem(AccountType.SH_A, "上证A股"),
            new AccountListItem(AccountType.SZ_A, "深证A股"),
            new AccountListItem(AccountType.SH_B, "上证B股"),
            new AccountListItem(AccountType.SZ_B, "深圳B股"),
        };

        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>
        {
            new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
            new VerifyListItem(VerifyType.SSLEncryption, "SSL加密"),
            new VerifyListItem(VerifyType.DynamicToken, "玖天卫士"),
            new VerifyListItem(VerifyType.UKey, "玖天优盾"),
        };
    }
}
