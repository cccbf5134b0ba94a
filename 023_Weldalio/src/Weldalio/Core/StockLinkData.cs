using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Core;
using System.IO;

namespace Weldalio.Core
{
  public static class StockLinkData
  {
    public static Dictionary<StockLinkType, Dictionary<Security, List<Security>>> AllLinksDictionary { get; } = new Dictionary<StockLinkType, Dictionary<Security, List<Security>>>();

    private static string DefaultStockLinkIniFilePath { get; } = Path.Combine(Path.GetTempPath(), "WeldalioStockLink.ini");

    /// <summary>
    /// Downloads and parses the link ini, dropping the LinkType and ConfigInfo sections. The parsed
    /// type of each remaining section is not stored, so AllLinksDictionary stays as it was. A
    /// failed download returns false.
    /// </summary>
    public static async Task<bool> InitializeDefault()
    {
      string download_result = await DownloadStockLinkIniFile(DefaultStockLinkIniFilePath);
      if (string.IsNullOrEmpty(download_result))
      {
        return false;
      }
      IniDictionary stock_link_ini_dictionary = WeldalioHelper.ParseIniString(download_result);
      stock_link_ini_dictionary.Remove("LinkType");
      stock_link_ini_dictionary.Remove("ConfigInfo");

      foreach (var section in stock_link_ini_dictionary)
      {
        StockLinkType stock_link_type = ParseSectionNameToStockLinkType(section.Key);
      }

      return true;
    }

    /// <summary>
    /// Returns null, not an empty list, when either the link type or the security is absent. The
    /// returned list is the stored instance.
    /// </summary>
    public static List<Security> GetLinkedSecurities(Security keySecurity, StockLinkType linkType)
    {
      if (!AllLinksDictionary.TryGetValue(linkType, out var dict))
      {
        return null;
      }

      if (!dict.TryGetValue(keySecurity, out var list))
      {
        return null;
      }

      return list;
    }

    private static IniSection LinkTypeIniSection { get; set; }
    /// <summary>
    /// The section name is split on '_': part 1 is the market ID, part 2 the source tag, part 3 the
    /// target tag. Names with fewer than four parts return null.
    /// </summary>
    private static StockLinkType ParseSectionNameToStockLinkType(string sectionName)
    {
      var array = sectionName.Split('_');
      if (array.Length >= 4)
      {
        Market sourceMarket = Market.ParseFromOldID(array[1]);

        string sourceType = array[2];

        string targetType = array[3];

        StockLinkType stockLinkType = new StockLinkType(sourceMarket, sourceType, targetType);

        return stockLinkType;
      }
      return null;
    }

    private static async Task<string> DownloadStockLinkIniFile(string savePath)
    {
      try
      {
        DataResponseV2 rsp_v2 = await DataCenter.Current.RequestStockLinkV2("");
        string ini_string = rsp_v2.AsString();
        // Writes a copy to the temp path as well as returning the text. A failed write keeps the
        // downloaded text; a failed download makes the method return an empty string.
        try
        {
          System.IO.File.WriteAllText(savePath, ini_string);
        }
        catch (Exception)
        {
        }
        return ini_string;

      }
      catch (Exception)
      {
        return string.Empty;
      }
    }
  }
}
