namespace Product.B2B.LorroZaLogin
{
    /// <summary>
    /// The LorroZa edition's login box, which its instance factory makes: the shared
    /// fund-account box.
    /// </summary>
    public class LoginBoxContentSpecial : FundAccountLoginBox
    {
    }
}
