/*
 * Holds one block for a widget, asks the shared batched query for that block's rise percentage and
 * relays the outcome to UpdateAvgHandle subscribers. IsHasCheckTable records per instance whether
 * the custom-table step in RequestGarvitiaPercentage has succeeded.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
  public class BlockStockPercentData : IBlock, IConstituentStock
  {
    public Block block { get; set; } = Blocks.bad;

    private int tempid = 0;
    private List<Weldalio.Core.Security> lastsecurities = null;
    public event UpdateSecurityLabelHandle UpdateSecurityLabel;
    public event UpdateAverageHandle UpdateAvgHandle;


    public void UpdateAverage(double percentage)
    {
      this.UpdateAvgHandle?.Invoke(percentage);
    }

    public bool IsHasCheckTable
    {
      get;
      set;
    }


    /// <summary>
    /// The callback runs later on the background query task. Without Force, an empty result sends
    /// RESET_PERCENTAGE. IsEraseFirst sends it unconditionally. A value for this block then
    /// follows, so subscribers can get a reset and then a real value in one callback.
    /// </summary>
    public void GetRisePercentageAsync(bool Force, bool IsEraseFirst = false)
    {
      BlockPencentageExtension.RequestBlocksPercentage(new List<int>() { block.id },
         dic =>
        {
          if (this.lastsecurities == null)
          {
            this.lastsecurities = BlockStockManager.current.GetBlockSecurities(block.id);
          }


          if (!Force)
          {
            if (dic == null || dic.Count == 0)
            {
              this.UpdateAvgHandle?.Invoke(BlockPencentageExtension.RESET_PERCENTAGE);
            }
     
          }

          if (IsEraseFirst)
          {
            this.UpdateAvgHandle?.Invoke(BlockPencentageExtension.RESET_PERCENTAGE);
          }

          if (dic != null && dic.TryGetValue(block.id, out var newValue))
          {
            UpdateAverage(newValue);
          }
        }
        );

    }
  }
}
