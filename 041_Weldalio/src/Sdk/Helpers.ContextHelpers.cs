using System.Threading.Tasks;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk.Util;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>The new-listing sign's text (the field is a flag, 新上市标志; a set flag reads 新上市).</summary>
        public const string NewListingText = "新上市";

        /// <summary>An image of the picture at <paramref name="path"/> under the program's folder.</summary>
        public static Image GetResImage(string path) => Level2KickNotifyBox.GetResImage(path);

        /// <summary>The security of a market (its old id) and a code, as SecurityService gives it.</summary>
        public static Task<Security> GetSecurityAsync(uint MainOldId, string code)
        {
            return Singleton<SecurityService>.GetInstance().GetSecurityAsync(MainOldId.ToString(), code);
        }

        /// <summary>
        /// A custom title's width (from IHelpers' comment): a Chinese character or full-width bracket counts
        /// two, a letter, digit or bracket one; a title holding any other character gives -1.
        /// </summary>
        public static int GetTextLength(string text)
        {
            int width = 0;
            foreach (char c in text ?? string.Empty)
            {
                if ((c >= '\u4e00' && c <= '\u9fa5') || c == '（' || c == '）')
                    width += 2;
                else if ((c < 128 && char.IsLetterOrDigit(c)) || c == '(' || c == ')')
                    width += 1;
                else
                    return -1;
            }
            return width;
        }

        /// <summary>
        /// The text of the new-listing sign (QuoteFields.NewListingSign, 新上市标志): a flag, so a set one ("1", any
        /// non-zero number) reads 新上市 and an unset or empty one nothing.
        /// </summary>
        public static string GetNewListingSignText(string sign)
        {
            return double.TryParse(sign, out double flag) && flag != 0 ? NewListingText : string.Empty;
        }
    }
}
