using Weldalio.Core;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The futures industry chains: which products a chain diagram holds. FuturesChain compares
    /// contracts by their simplified code (the product letters without the month).
    /// </summary>
    public static class IndustryChain
    {
        /// <summary>
        /// Keeps the letters before the first digit, at most two of them: "rb2405" gives "rb",
        /// "a2405" gives "a", a code holding "TL" gives one character, a code that starts with a
        /// digit gives "".
        /// </summary>
        public static string GetSimplifyCode(Security security)
        {
            string code = security.Code.ToString();
            var arr = code.ToCharArray();

            int len = arr.Length;
            for (int i = code.Length - 1; i >= 0; i--)
            {
                if (arr[i] >= '0' && arr[i] <= '9')
                {
                    len = i;
                }
            }

            if (code.Contains("TL")) len = 1;

            if (len > 2) len = 2;
            return code.Substring(0, len);
        }
    }
}
