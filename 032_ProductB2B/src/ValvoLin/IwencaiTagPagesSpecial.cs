/*
 * Chooses which Iwencai tabs are selected for this product by overriding SelectedTabItems with a
 * fixed list of keys.
 */
using Weldalio.Sdk;
using System.Collections.Generic;

namespace Product.B2B.ValvoLin
{
  internal class IwencaiTagPagesSpecial : IwencaiTagPages
  {
    protected override List<string> SelectedTabItems
    {
      get
      {
        // A new list is built on every read, so a caller that changes it does not alter what later
        // reads return.
        return new List<string>() {
          "Product.Iwencai.Main",
          "Product.Left.IWG" ,
          "Product.Left.LHB" ,
          "Product.RDDP" ,
          "Product.SJQD" ,
          "Product.WZMM" ,
          "Product.RZRQ" ,
          "Product.GGZJL" ,
          "Product.Left.YBZX" ,
          "Product.YJYG" ,
          "Product.Left.GGSD" ,
          "Product.Left.SJZX" ,
          "Product.Left.DZJY" ,
          "Product.Left.HGSJ" ,
          "Product.Left.CJRL" ,
          "Product.GZS" ,
          "Product.JJG" ,
          "Product.CPJG",
        };
      }
    }
  }
}
