namespace Product.B2B.SydeNoLogin
{
    /// <summary>
    /// The SydeNo edition's login box, which its instance factory makes: the shared
    /// fund-account box.
    /// </summary>
    public class LoginBoxContentSpecial : FundAccountLoginBox
    {
    }
}
