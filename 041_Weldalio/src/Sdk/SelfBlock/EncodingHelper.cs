/*
 * Holds a shared GB2312 Encoding and joins key/value pairs into a query string without escaping
 * them.
 */
using System.Collections.Generic;
using System.Text;

namespace Weldalio.Sdk.SelfBlock
{
  public static class EncodingHelper
  {
    public static Encoding GbkEncoding { get; } = Encoding.GetEncoding("GB2312");

    public static string MakeQueryString(IDictionary<string, string> kvs)
    {
      var s = string.Empty;
      foreach (var kv in  kvs)
      {
        s += kv.Key + "=" + kv.Value + "&";
      }
      // Drops the trailing '&', so {a:1, b:2} gives "a=1&b=2" and an empty map gives an empty
      // string.
      if (s.Length > 0 && s[s.Length - 1] == '&')
      {
        s = s.Remove(s.Length - 1);
      }
      return s;
    }
  }
}
