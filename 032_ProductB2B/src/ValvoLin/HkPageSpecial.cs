/*
 * Limits the Hong Kong market page of this product to a fixed set of tabs by overriding the base
 * page's enabled-page list; the last entry comes from a separate key class.
 */
using System.Collections.Generic;
using Weldalio.Sdk;
using HkTabNames = Weldalio.NanoApps.LegacyPages.TabNames.HkPage;

namespace Product.B2B.ValvoLin
{
  public class HkPageSpecial : HkPage
  {
    protected override List<string> EnabledPages { get; set; } = new List<string>() {
      HkTabNames.HkHome,
      HkTabNames.HKIndex,
      HkTabNames.AllHK,
      HkTabNames.SsHk,
      HkTabNames.ChinaHkComparision ,
      HkTabNames.HKInfo,
      HongKongSecondAndThirdPageKeys.HongKongBlocks,
    };
  }
}
