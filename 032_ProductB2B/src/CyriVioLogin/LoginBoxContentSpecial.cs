namespace Product.B2B.CyriVioLogin
{
    /// <summary>
    /// The CyriVio edition's login box, which its instance factory makes: the shared
    /// fund-account box.
    /// </summary>
    public class LoginBoxContentSpecial : FundAccountLoginBox
    {
    }
}
