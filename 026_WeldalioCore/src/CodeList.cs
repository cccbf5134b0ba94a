/*
 * Parses code-list text replies into CodeListItem entries, each identified by its market string
 * and code. The reply constructor splits the text into lines, and each line into pipe-separated
 * fields. Each CodeListItem works out a market display name through Market.Parse, unless the
 * market is SPECIAL. Equals and GetHashCode compare only market and code, while TotallyEquals
 * compares every field.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core.Helper;
using Weldalio.Core.Protocols;

using Weldalio.Configuration.Markets;

namespace Weldalio.Core {
  public class CodeListItem {
    public CodeListItem(string market_string, string code, string name, string code_display) {
      market_str = market_string;
      this.code = code;
      this.name = name;
      this.code_display = code_display;
      // SPECIAL is checked before Market.Parse, so it gets a fixed label and is never parsed.
      if (market_string == "SPECIAL") {
        market_display = "功能";
      } else {
        Market market = Market.Parse(market_string);
        // If the market has no Info, market_display stays null.
        if (null != market.Info) {
          market_display = market.Info.ShortPrompt.Zh_Cn;
        }
      }
    }

    public CodeListItem(string market, string code, string name, string code_display, string market_display) {
      market_str = market;
      this.code = code;
      this.name = name;
      this.code_display = code_display;
      this.market_display = market_display;
    }

    /// <summary>
    /// Two items with the same market and code are equal even if their names differ, so a HashSet
    /// or a dictionary key treats them as one entry.
    /// </summary>
    public override bool Equals(object obj) {
      CodeListItem other_item = obj as CodeListItem;
      if(null == other_item)
        return false;
      return market_str.Equals( other_item.market_str)
        && code.Equals(other_item.code);
    }

    /// <summary>
    /// Hashes market plus code, matching Equals.
    /// </summary>
    public override int GetHashCode() {
      return market_str.GetHashCode() ^ code.GetHashCode();
    }

    public bool TotallyEquals(object obj) {
      CodeListItem other_item = obj as CodeListItem;
      if(null == other_item)
        return false;
      // string.Equals is used for market_display because it can be null when the market has no
      // Info.
      return market_str.Equals(other_item.market_str)
        && code.Equals(other_item.code)
        && name.Equals(other_item.name)
        && string.Equals(market_display, other_item.market_display)
        && code_display.Equals(other_item.code_display);
    }

    public string market_str {
      get; private set;
    }
    public string code {
      get; private set;
    }
    public string name {
      get; private set;
    }
    public string market_display {
      get; private set;
    }
    public string code_display {
      get; private set;
    }
  }

  /// <summary>
  /// 包含了L1.代码表命令及 L2.卫星表L2命令 的回包类型.
  /// </summary>
  public class CodeListReplyData {
    public List<CodeListItem> data {
      get;
      private set;
    } = new List<CodeListItem>();

    /// <summary>
    /// Each line of the reply is "code|name|market|display". Empty fields keep their position;
    /// fields past the fourth are ignored.
    /// </summary>
    public CodeListReplyData(DataResponseV2 data_response) {
      // AsString runs before the IsBad check. A bad response then returns with data left empty.
      string reply_text = data_response.AsString();
      if(data_response.IsBad) {
        return;
      }
      // RemoveEmptyEntries drops the blank pieces left by consecutive or trailing newlines.
      string[] lines = reply_text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
      for(int line_i = 0; line_i < lines.Length; ++line_i) {
        string line = lines[line_i];
        if(line.Length == 0) {
          continue;
        }
        string[] fields = line.Split(new char[] { '|' }, StringSplitOptions.None);
        string code = string.Empty;
        string code_name = string.Empty;
        string market = string.Empty;
        string display = string.Empty;
        // Example: for "600000|Name|SH" only three fields exist, so display stays empty and is
        // then set to "600000".
        for(int field_i = 0; field_i < fields.Length; field_i++) {
          switch(field_i) {
            case 0: {
                code = fields[0];
                break;
              }
            case 1: {
                code_name = fields[1];
                break;
              }
            case 2: {
                market = fields[2];
                break;
              }
            case 3: {
                display = fields[3];
                break;
              }
          }
        }
        if(display.Length == 0) {
          display = code;
        }
        // A line with fewer than three fields gives an empty market string, and that string is
        // still handed to Market.Parse inside CodeListItem.
        CodeListItem item = new CodeListItem(market, code, code_name, display);
        data.Add(item);
      }
    }
    /// <summary>
    /// Keeps the given list itself rather than a copy, so later changes to the caller's list show
    /// up here.
    /// </summary>
    public CodeListReplyData(List<CodeListItem> data) {
      this.data = data;
    }
  }
}
