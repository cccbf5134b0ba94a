/*
 * Lists four language keys, each with its locale text in a Description attribute.
 */
using System.ComponentModel;


namespace Weldalio.Core
{
  public enum LanguageKey
  {
    [Description("zh_cn")] Zh_Cn,
    [Description("en_us")] En_Us,
    [Description("zh_tw")] Zh_Tw,
    [Description("ja_jp")] Ja_Jp,
  }
}
