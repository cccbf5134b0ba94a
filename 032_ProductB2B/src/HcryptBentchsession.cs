namespace Product.B2B
{
    /// <summary>
    /// STAND-IN (the guide: sign-in services are not rebuilt and get a plain stand-in that always refuses). Reads
    /// the sign-in server's encrypted reply into its passport text. The server's encryption was not shipped, so no
    /// reply is read: every one is refused with an error code and no passport.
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
