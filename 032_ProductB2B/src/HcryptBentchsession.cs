namespace Product.B2B
{
    /// <summary>
    /// Stand-in for the sign-in server's reply decryption, which always refuses. It would read the sign-in
    /// server's encrypted reply into its passport text; no reply is read: every one is refused with an error
    /// code and no passport.
    /// </summary>
    internal static class HcryptBentchsession
    {
        public static string OnSessionNotify(byte[] data, ref int errorCode, ref string errorMessage)
        {
            errorCode = -1;
            errorMessage = "认证服务不可用";
            return string.Empty;
        }
    }
}
