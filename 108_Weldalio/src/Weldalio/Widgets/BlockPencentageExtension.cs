/*
 * Fetches rise percentages for stock blocks in two ways. One is a batched JSON query to a quota
 * service, throttled and coalesced through static queues. The other is a per-block text query
 * against a user-defined index service, which can first upload the block's securities. Callers of
 * RequestBlocksPercentage add a callback and block ids under _lock. One RequestData run at a time
 * holds _semaphore, drains both queues, posts one batch and hands the same id-to-percentage
 * dictionary to every drained callback, then waits eight seconds and starts again if more ids
 * arrived. Results reach widgets through IConstituentStock.UpdateAverage, with RESET_PERCENTAGE
 * sent when no value is available.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;


namespace Weldalio.Widgets
{
  public   static class BlockPencentageExtension
  {

    private static readonly string CreateUrl = "http://udindex.example/udi/?reqtype=1&action={3}&userid={0}&indexid={1}&codelist={2}";

    private static readonly string QueryUrl = "http://udindex.example/udi/?reqtype=2&userid={0}&indexid={1}&version=0&datetime=0(0-0)&rettype=4&datatype={2}&temp={3}";

    private static readonly string BlocksPecentageQueryUrl = "https://quota.example/telsatix/user_define_index/quota/v1/batch_query";


    /// <summary>
    /// Sentinel passed to UpdateAverage in place of a percentage when a reply has no usable value;
    /// receivers must compare against it rather than display it.
    /// </summary>
    public static readonly int RESET_PERCENTAGE = -99999;


    // 板块涨跌幅查询
    private static readonly ConcurrentBag<Action<Dictionary<int, double>>> _callbacks = new ConcurrentBag<Action<Dictionary<int, double>>>();

    // 等待查询的板块id
    private static readonly ConcurrentBag<int> _needQueryBlocks = new ConcurrentBag<int>();

    /// <summary>
    /// Lets only one RequestData run proceed at a time; a run keeps it through its eight-second
    /// wait, so overlapping starts queue up behind it.
    /// </summary>
    private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Server time of the last started run; RequestBlocksPercentage compares against it so a new
    /// run starts at most once per eight seconds.
    /// </summary>
    private static DateTime _preRequestBlockPercentageTime = DateTime.MinValue;    

    /// <summary>
    /// Guards adding to and draining the two bags together, so callbacks and the ids queued with
    /// them are taken in the same round.
    /// </summary>
    private static readonly object _lock = new();    


    /// <summary>
    /// Builds the body {"list":[{"key":...,"source_type":...}]} with one entry per id and posts it
    /// with the official-site cookie. Returns the raw reply text, or an empty string when there are
    /// no ids or no content.
    /// </summary>
    private static async Task<string> RequestPecentageDataAsync(string userid,List<int> blockIds )
    {
      if (blockIds == null || blockIds.Count == 0)
        return string.Empty;

      QuoteRiseQueryBatchModel batch = new QuoteRiseQueryBatchModel();
      foreach (var id in blockIds)
      {
        var ret = new QuoteRiseQueryModel();
        // The favourites block is keyed by the user id alone. Every other block is keyed as
        // userid_id, e.g. user u1 and block 12 give u1_12, which RequestBlocksPercentage splits
        // back apart.
        if (id == Blocks.my_favourite.id)
        {
          ret.Key = userid ?? "";   // 自选股不传id
          ret.Sourcetype = "UGC_SELF_STOCK";
        }
        else 
        {
          ret.Key = $"{userid}_{id}";
          ret.Sourcetype = "UGC_SELF_GROUP";
        }
        batch.FieldQueries.Add(ret);
      }

      string json = JsonSerializer.Serialize(batch);
      using var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

      var response = await Globals.HttpPostStringAsync(BlocksPecentageQueryUrl, httpContent, CookieManager.GetOfficialSiteCookie());

      return response?.Content == null ? string.Empty : (await response.Content.ReadAsStringAsync() ?? string.Empty);
    }

    /// <summary>
    /// Queues the ids and callback, then starts a background run only when eight seconds have
    /// passed since the previous start; otherwise the callback waits for the follow-up run that
    /// RequestData schedules after its delay. Returns without waiting, and the callback runs on the
    /// background task.
    /// </summary>
    public static void RequestBlocksPercentage(List<int> blockIds, Action<Dictionary<int, double>> action)
    {
      lock (_lock)
      {
        _callbacks.Add(action);
        foreach (var id in blockIds)
        {
          _needQueryBlocks.Add(id);
        }
      }

      var now = DataCenter.Current.ServerTimeV2;
      if (now - _preRequestBlockPercentageTime >= TimeSpan.FromSeconds(8))
      {
        _preRequestBlockPercentageTime = now;

        // 启动异步请求数据的任务
        Task.Run(async () => await RequestData());
      }
    }


    /// <summary>
    /// Drains both queues under _lock, so requests arriving during the network call go to the next
    /// round. Queries the union of ids once, with the HashSet dropping duplicates. Gives the one
    /// result to every drained callback, so a callback also sees other blocks' entries and may find
    /// none for its own.
    /// </summary>
    private static async Task RequestData()
    {
      await _semaphore.WaitAsync();

      try
      {
        List<Action<Dictionary<int, double>>> callbacks;
        HashSet<int> blockIds;

        lock (_lock)
        {
          blockIds = new HashSet<int>(_needQueryBlocks);
          _needQueryBlocks.Clear();

          callbacks = new List<Action<Dictionary<int, double>>>(_callbacks);
          _callbacks.Clear();
        }

        var result = await RequestBlocksPercentage(blockIds.ToList());

        foreach (var callback in callbacks)
        {
          callback(result);
        }

        // 再等8秒,再请求一遍数据
        await Task.Delay(TimeSpan.FromSeconds(8));


        // 如果版块个数不为零,开启下一次数据查询
        if (_needQueryBlocks.Count > 0)
        {
          // Restamping the start time keeps RequestBlocksPercentage from launching yet another run
          // right away; the new run still waits on the semaphore until this run's finally releases
          // it.
          _preRequestBlockPercentageTime = DataCenter.Current.ServerTimeV2;

          Task.Run(async () => await RequestData());
        }
      }
      finally
      {
        _semaphore.Release();
      }
    }

    /// <summary>
    /// 批量查询动态核心板块涨跌幅
    /// </summary>
    private static async Task<Dictionary<int, double>> RequestBlocksPercentage(List<int> blockIds)
    {
      var result = new Dictionary<int, double>();
      // 当前登录用户ID
      var userid = NewProtocol.CurrentToken.Info.UserID;
      
      var ret_json = await RequestPecentageDataAsync(userid, blockIds);

      QuoteRiseReplyModel reply = null;
      // On a parse failure the empty dictionary is returned, which callers treat the same as a
      // missing value.
      if (!JsonHelper.DeserializeObject<QuoteRiseReplyModel>(ret_json, ref reply, ""))
       return result;


      if (reply?.Data != null)
      {
        foreach (var data in reply.Data)
        {
          // Reply keys mirror the request keys: u1_12 yields block 12, a bare key equal to the
          // user id is stored under -1, and anything else is skipped.
          var keys = data.Key.Split('_');
          if (keys.Length == 0)
            continue;

          int blockId;
          if (keys.Length == 2 && int.TryParse(keys[1], out int id))
          {
            blockId = id;
          }
          else if (keys[0] == userid)
          {
            blockId = -1;
          }
          else
          {
            continue;
          }


          // Only the group result whose cal_item equals the enum name index_zdf is read, and its
          // value arrives as a string; a value that fails to parse leaves the block out of the
          // dictionary.
          var rose = data.ReplyGroupCalResult?.FirstOrDefault(it => it.CalItem == TELSATIX_DATA_TYPE.index_zdf.ToString());
          if (double.TryParse(rose?.CalVal, out double valid)) 
          {
            result[blockId] = valid;
          }

        }
      }
   

      return result;
    }

    /// <summary>
    /// Queues a single-block query and returns without awaiting it. The callback later pushes the
    /// block's value to the handler, or RESET_PERCENTAGE when the batch reply held none for this
    /// block. Null or bad blocks are ignored.
    /// </summary>
    public static async Task RequestTelsatixPercentage(this IConstituentStock handler, Block block)
    {
      if (block == null || block.IsBad)
      {
        return;
      }

      Logger.Info(block.id.ToString(), true);
      RequestBlocksPercentage(new List<int>() { block.id },
        dic =>
      {
        double predValue = RESET_PERCENTAGE;

        if (dic.TryGetValue(block.id, out var newValue))
        {
          predValue = newValue;
        }

        handler?.UpdateAverage(predValue);
      });
    }


    /// <summary>
    /// Builds h plus the block id in lowercase hex, zero-padded so the whole id is six characters:
    /// block 255 gives ff, three zeros, so h000ff. Ids whose hex has five or more digits get no
    /// padding and come out longer. Bad blocks use the fixed h00001.
    /// </summary>
    private static string GetIndexid(Block block)
    {
      string indexid = "h00001";
      if (!block.IsBad)
      {
        indexid = "h";
        var idstr = Convert.ToString(block.id, 16);
        int zero_length = Math.Max(0, 6 - idstr.Length - 1);
        for (int i = 0; i < zero_length; i++)
        {
          indexid += "0";
        }

        indexid += idstr;
      }

      return indexid;
    }

    /// <summary>
    /// Member names are compared as strings against reply cal_item values, so renaming one breaks
    /// that match.
    /// </summary>
    public enum TELSATIX_DATA_TYPE
    {
      money,
      volume,
      index_zdf,
      now,
      now_weight,
      index_zdf_weight,
    }

    /// <summary>
    /// 上传自定成份股
    /// </summary>
    /// <param name="Action">create|change|import</param>
    /// <param name="block"></param>
    /// <returns></returns>
    public static async Task<bool> ActionSecuritiesToCustomTable(string Action, Block block)
    {

      var itemlist = BlockStockManager.current.GetBlockSecurities(block.id);
      if (itemlist == null || itemlist.Count == 0) return true; // 不直接invalid，炒股大赛没有可能是空表

      var userid = NewProtocol.CurrentToken.Info.UserID;
      var indexid = GetIndexid(block);
      // Groups codes by market and joins them as market(code,code) segments separated by
      // semicolons: securities 1/600000, 1/600001 and 0/000001 give 1(600000,600001);0(000001).
      var stockMap = new Dictionary<string, List<string>>();

      foreach (var item in itemlist)
      {
        var key = (item.Market).ToString();

        if (!stockMap.ContainsKey(key))
        {
          stockMap.Add(key, new List<string>());
        }

        stockMap[key].Add((item.Code).ToString());
      }

      var result = new StringBuilder();

      foreach (var kvp in stockMap)
      {
        var str = new StringBuilder();
        foreach (var code in kvp.Value)
        {
          if (!string.IsNullOrEmpty(str.ToString()))
            str.Append(',');
          str.Append(code);
        }


        if (!string.IsNullOrEmpty(result.ToString()))
          result.Append(';');

        result.Append($"{kvp.Key}({str})");
      }


      var content = new FormUrlEncodedContent(new[]
      {
        new KeyValuePair<string, string>("reqtype", $"1"),//固定
        new KeyValuePair<string, string>("action", Action), //create|change|import
        new KeyValuePair<string, string>("userid", userid), //用户id
        new KeyValuePair<string, string>("indexid", indexid), //板块id
        new KeyValuePair<string, string>("codelist", result.ToString()), //成份股
      });
      // Success means only that a response object came back; the reply body is not inspected.
      using var response = await Globals.HttpPostAsync(CreateUrl, content, false);
      return response != null;
    }

    /// <summary>
    /// 查询用户定义板块板块整体涨跌幅
    /// </summary>
    /// <param name="stock"></param>
    /// <param name="block"></param>
    /// <param name="tempid"></param>
    /// <returns></returns>
    public static async Task<bool> RequestGarvitiaPercentage(this IConstituentStock stock, Block block, int tempid = 0)
    {
      var userid = NewProtocol.CurrentToken.Info.UserID;
      var indexid = GetIndexid(block);

      // Asks for fields 1, 6 and 10 of the user's index, with tempid placed in the temp parameter.
      // A null reply returns false without touching the widget.
      var str_reply = await Globals.HttpGetStringAsync(string.Format(QueryUrl, userid, indexid, "1,6,10", tempid), false);

      if (str_reply == null)
      {
        return false;
      }


      // On the first check the table is created if the service reports it missing, and updated
      // otherwise. The flag is set once the upload succeeds, so a failed upload is tried again.
      if (!stock.IsHasCheckTable)
      {
        var success = false;

        if (str_reply.Contains("ud-index not found"))
        {
          success = await ActionSecuritiesToCustomTable("create", block);
          stock.IsHasCheckTable = true;
        }
        else
        {
          success = await ActionSecuritiesToCustomTable("change", block);
        }
        

        stock.IsHasCheckTable = success;

        if (success)
        {
          RequestGarvitiaPercentage(stock, block, tempid++);
          return true;
        }
      }

      // Expected reply text is a line of field numbers followed by a line of values in the same
      // order, e.g. 1,6,10 then x,10,10.5. Field 6 is read as open and field 10 as now. A reply
      // with fewer than two lines updates nothing but still returns true.
      var keys = str_reply.Split('\n');
      if (keys.Length > 1)
      {
        var fields = keys[0].Split(',');
        var values = keys[1].Split(',');

        var open = 0d;
        var now = double.NaN;

        int val_idx = 0;
        foreach (var field in fields)
        {
          if (field == "6")
          {
            double.TryParse(values[val_idx], out open);
          }
          else if (field == "10")
          {
            if (!double.TryParse(values[val_idx], out now))
              now = double.NaN;
          }

          ++val_idx;
        }

        // A missing now, an unparsable open (TryParse leaves it 0) or a non-positive open sends
        // RESET_PERCENTAGE instead of dividing. Otherwise the result is a fraction, not a percent:
        // open 10 and now 10.5 give 0.05.
        if (double.IsNaN(now) || double.IsNaN(open) || open <= 0)
        {
          stock.UpdateAverage(BlockPencentageExtension.RESET_PERCENTAGE);
        }
        else
        {
          var value = (now - open) / open;
          stock.UpdateAverage(value);
        }
      }

      return true;
    }
  }


  /// <summary>
  /// Request entry serialised into the batch list; key and source_type are the wire names.
  /// </summary>
  public class QuoteRiseQueryModel
  {
    [JsonPropertyName("key")]
    public string Key { get; set; }

    [JsonPropertyName("source_type")]
    public string Sourcetype { get; set; }

    public QuoteRiseQueryModel()
    {
    }
  }

  public class QuoteRiseQueryBatchModel
  {
    [JsonPropertyName("list")]
    public List<QuoteRiseQueryModel> FieldQueries { get; set; } = new List<QuoteRiseQueryModel>();
  }

  /// <summary>
  /// Reply envelope; only Data is read here, and the status fields are deserialised but not
  /// checked.
  /// </summary>
  public class QuoteRiseReplyModel
  {
    [JsonPropertyName("status_code")]
    public long StatusCode { get; set; }

    [JsonPropertyName("status_msg")]
    public string StatusMsg { get; set; }

    [JsonPropertyName("data")]
    public List<QuoteRiseReplyDataModel> Data { get; set; }

  }

  /// <summary>
  /// Per-block reply entry; Key echoes the request key and is parsed back into a block id.
  /// </summary>
  public class QuoteRiseReplyDataModel
  {
    [JsonPropertyName("key")]
    public string Key { get; set; }

    [JsonPropertyName("source_type")]
    public string SourceType { get; set; }

    [JsonPropertyName("index_time")]
    public long IndexTime { get; set; }

    [JsonPropertyName("group_cal_result")]
    public List<ReplyGroupCalResultModel> ReplyGroupCalResult { get; set; }
  }

  public class ReplyGroupCalResultModel
  {
    [JsonPropertyName("cal_item")]
    public string CalItem { get; set; }

    [JsonPropertyName("cal_val")]
    public string CalVal { get; set; }
  }

}
