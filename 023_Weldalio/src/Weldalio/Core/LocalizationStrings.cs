using System.Resources;

namespace Weldalio.Core
{
    /// <summary>
    /// The sign-in texts (messages, and the form values the auth requests carry) that AuthCenter
    /// reads by name. They are the program's resources "Weldalio.Core.LocalizationStrings": each
    /// member reads its resource by its own name, and a read throws MissingManifestResourceException until the resources are present.
    /// </summary>
    public static class LocalizationStrings
    {
        private static readonly ResourceManager ResourceManager =
            new ResourceManager("Weldalio.Core.LocalizationStrings", typeof(LocalizationStrings).Assembly);

        public static string AuthFormContextType => ResourceManager.GetString(nameof(AuthFormContextType));
        public static string AuthUserID => ResourceManager.GetString(nameof(AuthUserID));
        public static string BackLineResponseBody => ResourceManager.GetString(nameof(BackLineResponseBody));
        public static string BackLineStatusDescription => ResourceManager.GetString(nameof(BackLineStatusDescription));
        public static string BusinessLogin => ResourceManager.GetString(nameof(BusinessLogin));
        public static string ContentType => ResourceManager.GetString(nameof(ContentType));
        public static string EmptyString => ResourceManager.GetString(nameof(EmptyString));
        public static string EncryptSuccessAndZipContext => ResourceManager.GetString(nameof(EncryptSuccessAndZipContext));
        public static string EncryptionOperation => ResourceManager.GetString(nameof(EncryptionOperation));
        public static string GetAuthPublicKeyBySocketTryAgain => ResourceManager.GetString(nameof(GetAuthPublicKeyBySocketTryAgain));
        public static string GetPublicKeyFailedException => ResourceManager.GetString(nameof(GetPublicKeyFailedException));
        public static string GetPublicKeyFailedExceptionStatusCode => ResourceManager.GetString(nameof(GetPublicKeyFailedExceptionStatusCode));
        public static string InitHttpClientWithFactoryException => ResourceManager.GetString(nameof(InitHttpClientWithFactoryException));
        public static string InterfaceGetAuthInfoException => ResourceManager.GetString(nameof(InterfaceGetAuthInfoException));
        public static string LeftStackTrace => ResourceManager.GetString(nameof(LeftStackTrace));
        public static string MessageBoxCaption => ResourceManager.GetString(nameof(MessageBoxCaption));
        public static string NetErrorAuthData => ResourceManager.GetString(nameof(NetErrorAuthData));
        public static string NetErrorPassport => ResourceManager.GetString(nameof(NetErrorPassport));
        public static string NetErrorRequest => ResourceManager.GetString(nameof(NetErrorRequest));
        public static string PasspContextException => ResourceManager.GetString(nameof(PasspContextException));
        public static string PassportContextError => ResourceManager.GetString(nameof(PassportContextError));
        public static string SchemadeGroup => ResourceManager.GetString(nameof(SchemadeGroup));
        public static string ZipContext => ResourceManager.GetString(nameof(ZipContext));
    }
}
