namespace Product.B2B.DalteNoLogin
{
    /// <summary>
    /// The DalteNo edition's login box, which its instance factory makes: the shared
    /// fund-account box.
    /// </summary>
    public class LoginBoxContentSpecial : FundAccountLoginBox
    {
    }
}
