namespace Product.B2B.ZalvoTroLogin
{
    /// <summary>
    /// The ZalvoTro edition's login box, which its instance factory makes: the shared
    /// fund-account box.
    /// </summary>
    public class LoginBoxContentSpecial : FundAccountLoginBox
    {
    }
}
