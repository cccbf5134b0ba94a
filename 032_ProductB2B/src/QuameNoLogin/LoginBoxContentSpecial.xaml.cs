namespace Product.B2B.QuameNoLogin
{
    /// <summary>
    /// The QuameNo edition's login box, which its instance factory makes: the shared
    /// fund-account box.
    /// </summary>
    public class LoginBoxContentSpecial : FundAccountLoginBox
    {
    }
}
