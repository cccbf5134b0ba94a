/*
 * Checks a proposed name and returns a Chinese error message for the first rule it fails, or an
 * empty string when it passes.
 */
using System.Text.RegularExpressions;

namespace Weldalio.Sdk
{
   public class InputHelperr
    {
        public static string InputCorrect(string input, string pattern)
        {
            if (Regex.IsMatch(input, pattern))
                return "不能包含特殊字符";

            if (input.Length <= 0)
                return "名称不能为空";
            if (input.Length > 20)
                return "名称不能多于20个字符";

            return string.Empty;
        }
    }
}
