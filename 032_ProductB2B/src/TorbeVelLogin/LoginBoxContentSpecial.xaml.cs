namespace Product.B2B.TorbeVelLogin
{
    /// <summary>
    /// The TorbeVel edition's login box, which its instance factory makes: the shared
    /// fund-account box.
    /// </summary>
    public class LoginBoxContentSpecial : FundAccountLoginBox
    {
    }
}
