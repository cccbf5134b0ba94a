namespace Product.B2B.CyraRioLogin
{
    /// <summary>
    /// The CyraRio edition's login box, which its instance factory makes: its older box
    /// (YH.LoginBoxWidget) lists the same accounts and verification as ZalmeVo's, so it is that box.
    /// </summary>
    public class LoginBoxContentSpecial : ZalmeVoLogin.LoginBoxContentSpecial
    {
    }
}
