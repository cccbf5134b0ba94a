/*
 * Product config service holding two guest account names; ApplicationSpecial.Initialize registers
 * it as a singleton.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using System.Collections.Generic;

namespace Product.B2B.ValvoLin
{
  public class ValvoLinProductConfig : ProductConfigService
  {
    public override List<string> GuestNames
    {
      get;
      set;
    } = new List<string>() {
        "guest",
        "zygj_guest",
      };
  }
}
