/*
 * Exposes two fixed client-mode strings, "regular" and "qstudio", as read-only static properties.
 */
namespace Product.B2B
{
    public static class MulitTradeClient
    {
        public static string Regular
        {
            get
            {
                return "regular";
            }
        }

        public static string Qstudio
        {
            get
            {
                return "qstudio";
            }
        }

    }
}
