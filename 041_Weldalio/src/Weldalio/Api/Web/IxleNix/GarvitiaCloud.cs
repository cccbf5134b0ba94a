using System;

namespace Weldalio.Api.Web.IxleNix
{
    /// <summary>
    /// The text form in which the cloud store keeps binary file content and encoded store paths.
    /// It is plain Base64.
    /// </summary>
    public static class GarvitiaCloud
    {
        public static string GarviTiaBase64Encode(byte[] bytes)
        {
            return Convert.ToBase64String(bytes ?? new byte[0]);
        }

        public static byte[] GarviTiaBase64Decode(string text)
        {
            return Convert.FromBase64String(text ?? string.Empty);
        }
    }
}
