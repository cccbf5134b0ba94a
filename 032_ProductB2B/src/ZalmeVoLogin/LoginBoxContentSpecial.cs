using System.Collections.Generic;

namespace Product.B2B.ZalmeVoLogin
{
    /// <summary>
    /// The ZalmeVo edition's login box, which its instance factory makes: the shared
    /// fund-account box with the accounts and verification of the edition's older box (LoginBoxWidget.SG).
    /// </summary>
    public class LoginBoxContentSpecial : FundAccountLoginBox
    {
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>
        {
            new AccountListItem(AccountType.ClientID, "客户号"),
            new AccountListItem(AccountType.SH_A, "上证A股"),
            new AccountListItem(AccountType.SZ_A, "深证A股"),
            new AccountListItem(AccountType.SH_B, "上证B股"),
            new AccountListItem(AccountType.SZ_B, "深圳B股"),
        };

        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>
        {
            new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
        };
    }
}
