/*
 * Reports arbitrage-strategy events through APMImport.AddApmLog as JSON, with module
 * "pc-bussiness" and log type "apm_error". AddError and AddCount send under the fixed businesses
 * "DiyArbiFailed" and "DiyArbiBusiness", with error code "0" and the enum's GetDescription text as
 * subname. CollectDiyArbitrageLog sends under "DiyArbitrage" and passes its numeric error code as
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json.Nodes;
using Weldalio.Core.RPC.Proto;

namespace Weldalio.Util;

public static class ApmDiyArbi
{
     public static void AddError(DiyArbiBusinessType method, string name, string strategyDetail, string errorMsg, string source = "")
     {

          // Source defaults to "", so all four keys are always present.
          var data = new JsonObject
                     {
                          { "ContractName", name },
                          { "StrategyDetail", strategyDetail },
                          { "ErrorMsg", errorMsg },
                          { "Source", source }
                     };
          var dataString = data.ToJsonString();
          APMImport.AddApmLog("pc-bussiness", "apm_error", "DiyArbiFailed", method.GetDescription(), "0", dataString);
     }

     public static void AddCount(DiyArbiBusinessType method, string name, string strategyDetail)
     {
          // Only the contract name and strategy detail are sent; AddCount carries no error text.
          var data    = new JsonObject
                        {
                             { "ContractName", name },
                             { "StrategyDetail", strategyDetail }
                        };
          var dataString = data.ToJsonString();

          APMImport.AddApmLog("pc-bussiness", "apm_error", "DiyArbiBusiness", method.GetDescription(), "0", dataString);
     }

     public static void CollectDiyArbitrageLog(string methodType,
                                               string errorMsg,
                                               string arbitrageName = null,
                                               string prefix = null,
                                               string contractCode = null,
                                               int    errorCode = -1)
     {
          // ArbitrageMethodType and ErrorMsg are always added. The three optional keys are added
          // only when non-null, so an empty string is still included. The default errorCode of -1
          // is sent as "-1".
          var data = new JsonObject();
          data.Add("ArbitrageMethodType", methodType);
          data.Add("ErrorMsg", errorMsg);
          if (arbitrageName != null)
          {
               data.Add("ArbitrageName", arbitrageName);
          }
          if (prefix != null)
          {
               data.Add("ArbitrageDetail", prefix);
          }
          if (contractCode != null)
          {
               data.Add("ArbitrageCode", contractCode);
          }

          var dataString = data.ToJsonString();

          APMImport.AddApmLog("pc-bussiness", "apm_error", "DiyArbitrage", "DiyArbitrageFailed", errorCode.ToString(), dataString);
     }
}
