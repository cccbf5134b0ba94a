namespace Product.B2B.JalviRenLogin
{
    /// <summary>
    /// The JalviRen edition's login box, which its instance factory makes: the shared
    /// fund-account box.
    /// </summary>
    public class LoginBoxContentSpecial : FundAccountLoginBox
    {
    }
}
