namespace Product.B2B.ZenriZoLogin
{
    /// <summary>
    /// The ZenriZo edition's login box, which its instance factory makes: the shared
    /// fund-account box.
    /// </summary>
    public class LoginBoxContentSpecial : FundAccountLoginBox
    {
    }
}
