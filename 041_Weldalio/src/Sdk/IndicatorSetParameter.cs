/*
 * Keeps indicator settings per period string in six dictionaries. Parameter values, names, min/max
 * pairs and parameter models form one group, and line infos and line style models form the other.
 * Each per-period getter tries the exact period, then the "ALL" entry, and otherwise returns a new
 * empty list. A found list is returned by reference, so a caller that changes it changes the
 * stored state. A setter called with "ALL" first clears its whole group, so per-period overrides
 * must be set after it. GetCloudExtrasModel reads the two model maps back out as one cloud object
 * per period.
 */
namespace Weldalio.Sdk;

public sealed class IndicatorSetParameter
{
    /// <summary>
    /// Entries under this key are the fallback for any period that has none of its own. Passing it
    /// to a setter also wipes every period in that setter's group before storing.
    /// </summary>
    private static readonly string ALL_PERIOD_STR = "ALL";
    private readonly Dictionary<string, List<string>> _paramNameMap = new();
    private readonly Dictionary<string, List<double>> _paramValMap = new();
    /// <summary>
    /// Low/High pairs per period. SetUGCParamVal builds this list index-aligned with the parameter
    /// models it stores, one pair per cloud parameter.
    /// </summary>
    private readonly Dictionary<string, List<KeyValuePair<double, double>>> _paramMinMaxMap = new();
    /// <summary>
    /// Line infos per period, read by GetLineInfo and listed by GetAllLinePeriod. Apart from an ALL
    /// write, RemovePeriodConfig is the only way to drop a single period's entry.
    /// </summary>
    private readonly Dictionary<string, List<IndicatorLineInfo>> _indicatorLineInfosMap = new();
    private readonly Dictionary<string, List<IndicatorParamModel>> _indicatorParamModelMap = new();
    /// <summary>
    /// Line style models per period. IsSupportAllPeriod looks only at this map, and
    /// GetCloudExtrasModel exports its keys together with those of the parameter model map.
    /// </summary>
    private readonly Dictionary<string, List<IndicatorLineInfoModel>> _indicatorLineInfoModelMap = new();
         
    /// <summary>
    /// The line list is built only when names, colors, show flags and widths all match in count;
    /// otherwise an empty list is stored for the period, which hides any "ALL" fallback for
    /// it. With a non-null lineNameList, a null colorList, showList or lineWidthList throws here.
    /// </summary>
    public void SetLineStyle(string periodStr, List<int> showList, List<string> colorList, List<string> lineNameList, List<double> lineWidthList,List<IndicatorLineInfoModel> indicatorLineInfoModels)
    {
        var indicatorLineInfos = new List<IndicatorLineInfo>();
        if (lineNameList != null && lineNameList.Count == colorList.Count && lineNameList.Count == showList.Count && showList.Count == lineWidthList.Count)
        {
            for (int i = 0; i < lineNameList.Count; i++)
            {
                // A show flag counts as visible only when it is exactly 1; 0, 2 or -1 all give
                // IsShow false.
                indicatorLineInfos.Add(new IndicatorLineInfo
                {
                    Name = lineNameList[i],
                    ColorIndex = colorList[i],
                    IsShow = showList[i] == 1,
                    LineWidth = lineWidthList[i]
                });
            }
        }

        // An ALL write clears both line maps, dropping every per-period override, and then stores
        // only the ALL entry.
        if (periodStr == ALL_PERIOD_STR)
        {
            _indicatorLineInfosMap.Clear();
            _indicatorLineInfoModelMap.Clear();
        }
        _indicatorLineInfosMap[periodStr] = indicatorLineInfos;
        // A null models list keeps whatever models this period already had, unless the ALL clear
        // above removed them.
        if (indicatorLineInfoModels != null)
        {
            _indicatorLineInfoModelMap[periodStr] = indicatorLineInfoModels;
        }
    }
    /// <summary>
    /// Unlike the first overload, this one ignores a null or empty period. When a list is null, it
    /// leaves any existing entry in place instead of storing an empty one.
    /// </summary>
    public void SetLineStyle(string?periodStr, List<IndicatorLineInfo>? lineInfo, List<IndicatorLineInfoModel>? indicatorLineInfoModels)
    {
        if (string.IsNullOrEmpty(periodStr))
        {
            return;
        }

        // Clears even when both lists are null, so SetLineStyle("ALL", null, null) just empties
        // both line maps.
        if (periodStr == ALL_PERIOD_STR)
        {
            _indicatorLineInfosMap.Clear();
            _indicatorLineInfoModelMap.Clear();
        }
        if (lineInfo != null)
        {
            _indicatorLineInfosMap[periodStr] = lineInfo;
        }
        if (indicatorLineInfoModels != null)
        {
            _indicatorLineInfoModelMap[periodStr] = indicatorLineInfoModels;
        }
    }

    /// <summary>
    /// Example: with only "ALL" and "X" stored, GetLineInfo("X") returns X's list and
    /// GetLineInfo("Y") returns the ALL list. With no ALL entry, "Y" would get a new empty list.
    /// </summary>
    public List<IndicatorLineInfo> GetLineInfo(string? periodStr)
    {
        if (string.IsNullOrEmpty(periodStr))
        {
            return new List<IndicatorLineInfo>();
        }
        if (_indicatorLineInfosMap.TryGetValue(periodStr, out var list) ||
            _indicatorLineInfosMap.TryGetValue(ALL_PERIOD_STR, out list))
        {
            return list;
        }
        return new List<IndicatorLineInfo>();
    }

    /// <summary>
    /// Lists every stored key in the dictionary's enumeration order, including "ALL" and periods
    /// that hold an empty list.
    /// </summary>
    public List<string> GetAllLinePeriod()
    {
        return _indicatorLineInfosMap.Select(p => p.Key).ToList();
    }

    public List<IndicatorLineInfoModel> GetIndicatorLineInfoModels(string? periodStr)
    {
        if (string.IsNullOrEmpty(periodStr))
        {
            return new List<IndicatorLineInfoModel>();
        }
        if (_indicatorLineInfoModelMap.TryGetValue(periodStr, out var list) ||
            _indicatorLineInfoModelMap.TryGetValue(ALL_PERIOD_STR, out list))
        {
            return list;
        }
        return new List<IndicatorLineInfoModel>();
    }

    /// <summary>
    /// Each non-null list replaces its own map entry, and a null list leaves that entry as it was.
    /// With "ALL" the four parameter maps are cleared first, so null lists there leave them empty.
    /// </summary>
    public void SetParamVal(string? periodStr, List<double>?paramValList, List<string>?paramNameList, List<KeyValuePair<double, double>>? paramMinMaxList, List<IndicatorParamModel>? indicatorParamModels)
    {
        if (string.IsNullOrEmpty(periodStr))
        {
            return;
        }
        if (periodStr == ALL_PERIOD_STR)
        {
            _paramMinMaxMap.Clear();
            _paramNameMap.Clear();
            _paramValMap.Clear();
            _indicatorParamModelMap.Clear();
        }

        if (paramValList != null)
        {
            _paramValMap[periodStr] = paramValList;
        }

        if (paramNameList != null)
        {
            _paramNameMap[periodStr] = paramNameList;
        }

        if (paramMinMaxList != null)
        {
            _paramMinMaxMap[periodStr] = paramMinMaxList;
        }

        if (indicatorParamModels != null)
        {
            _indicatorParamModelMap[periodStr] = indicatorParamModels;
        }
    }
    /// <summary>
    /// Values and names are stored as given. The parameter models and min/max pairs are instead
    /// rebuilt from the cloud models, taking Low and High from the local model with the same name.
    /// </summary>
    public void SetUGCParamVal(string? periodStr, List<double>?paramValList, List<string>?paramNameList, List<IndicatorCloudModel.UGCIndicatorParamModel>? ugcIndicatorParamModels, List<IndicatorParamModel>? indicatorParamModels)
    {
        if (string.IsNullOrEmpty(periodStr))
        {
            return;
        }
        if (periodStr == ALL_PERIOD_STR)
        {
            _paramNameMap.Clear();
            _paramValMap.Clear();
            _indicatorParamModelMap.Clear();
            _paramMinMaxMap.Clear();
        }
        //SDK照改
        if (paramValList != null)
        {
            _paramValMap[periodStr] = paramValList;
        }

        if (paramNameList != null)
        {
            _paramNameMap[periodStr] = paramNameList;
        }
        //UGC云数据照改
        if (ugcIndicatorParamModels != null)
        {
            var list = new List<IndicatorParamModel>();
            var paramMinMax = new List<KeyValuePair<double, double>>();
            // Example: cloud params A and B, with a local model A holding Low 1 and High 10, give
            // pairs (1, 10) and then B's Low/High as IndicatorParamModel leaves them by default,
            // in that order.
            foreach (var eachParam in ugcIndicatorParamModels)
            {
                var report = new IndicatorParamModel
                {
                    Default = eachParam.Default,
                    ParamName = eachParam.ParamName
                };
                if (indicatorParamModels != null)
                {
                    var paramInfo =
                        indicatorParamModels.Find(p => p.ParamName.Equals(eachParam.ParamName));
                    if (paramInfo != null)
                    {
                        report.Low = paramInfo.Low;
                        report.High = paramInfo.High;
                    }
                }
                paramMinMax.Add(new KeyValuePair<double, double>(report.Low, report.High));
                list.Add(report);
            }
            //SDK照改
            _paramMinMaxMap[periodStr] = paramMinMax;
            _indicatorParamModelMap[periodStr] = list;
        }
        
    }
    public List<double> GetParamValList(string?periodStr)
    {
        if (string.IsNullOrEmpty(periodStr))
        {
            return new List<double>();
        }
        if (_paramValMap.TryGetValue(periodStr, out var list) ||
            _paramValMap.TryGetValue(ALL_PERIOD_STR, out list))
        {
            return list;
        }
        return new List<double>();
    }

    /// <summary>
    /// The ALL fallback is applied to each map on its own, so a period can resolve its ranges and
    /// its values to different entries.
    /// </summary>
    public List<KeyValuePair<double, double>> GetParamMinMaxVal(string?periodStr)
    {
        if (string.IsNullOrEmpty(periodStr))
        {
            return new List<KeyValuePair<double, double>>();
        }
        if (_paramMinMaxMap.TryGetValue(periodStr, out var list) ||
            _paramMinMaxMap.TryGetValue(ALL_PERIOD_STR, out list))
        {
            return list;
        }
        return new List<KeyValuePair<double, double>>();
    }
    public List<string> GetParamName(string?periodStr)
    {
        if (string.IsNullOrEmpty(periodStr))
        {
            return new List<string>();
        }
        if (_paramNameMap.TryGetValue(periodStr, out var list) ||
            _paramNameMap.TryGetValue(ALL_PERIOD_STR, out list))
        {
            return list;
        }
        return new List<string>();
    }

    public List<IndicatorParamModel> GetIndicatorParamModels(string?periodStr)
    {
        if (string.IsNullOrEmpty(periodStr))
        {
            return new List<IndicatorParamModel>();
        }
        if (_indicatorParamModelMap.TryGetValue(periodStr, out var list) ||
            _indicatorParamModelMap.TryGetValue(ALL_PERIOD_STR, out list))
        {
            return list;
        }
        return new List<IndicatorParamModel>();
    }

    public List<string> GetAllIndicatorParamModelPeriod()
    {
        return _indicatorParamModelMap.Select(p => p.Key).ToList();
    }

    /// <summary>
    /// True only when the line style model map holds exactly one entry and that entry is ALL. An
    /// empty map, a single period entry, or ALL plus any period gives false, and the parameter maps
    /// are not consulted.
    /// </summary>
    public bool IsSupportAllPeriod()
    {
        if (_indicatorLineInfoModelMap.Count == 0)
        {
            return false;
        }

        if (_indicatorLineInfoModelMap.Count == 1 && _indicatorLineInfoModelMap.ContainsKey(ALL_PERIOD_STR))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes the period from all six maps, so afterwards every getter resolves it through the ALL
    /// entry. Passing "ALL" drops the fallback but keeps the per-period entries.
    /// </summary>
    public void RemovePeriodConfig(string? periodStr)
    {
        if (string.IsNullOrEmpty(periodStr))
        {
            return;
        }
        _paramMinMaxMap.Remove(periodStr);
        _paramNameMap.Remove(periodStr);
        _indicatorLineInfosMap.Remove(periodStr);
        _indicatorLineInfoModelMap.Remove(periodStr);
        _indicatorParamModelMap.Remove(periodStr);
        _paramValMap.Remove(periodStr);
    }
    
    /// <summary>
    /// Builds one period entry for every key in either model map. Parameter entries carry only
    /// Default and ParamName, so Low and High are not exported.
    /// </summary>
    public IndicatorCloudModel.UGCIndicatorExtrasModel GetCloudExtrasModel()
    {
        var extrasModel = new IndicatorCloudModel.UGCIndicatorExtrasModel
        {
            IndicatorPeriodDic = new Dictionary<string, IndicatorCloudModel.UGCIndicatorPeriodModel>()
        };

        // Union removes keys found in both maps, so the Add below cannot hit a duplicate key;
        // periods from the parameter map come first.
        var mergePeriods = _indicatorParamModelMap.Keys.Union(_indicatorLineInfoModelMap.Keys);
        foreach (var periodStr in mergePeriods)
        {
            var periodModel = new IndicatorCloudModel.UGCIndicatorPeriodModel();

            if (_indicatorParamModelMap.TryGetValue(periodStr, out var paramsObject))
            {
                var paramsList = new List<IndicatorCloudModel.UGCIndicatorParamModel>();
                foreach (var param in paramsObject)
                {
                    var paramsObj = new IndicatorCloudModel.UGCIndicatorParamModel
                    {
                        Default = param.Default,
                        ParamName = param.ParamName
                    };

                    paramsList.Add(paramsObj);
                }
                periodModel.ParamsList = paramsList;
            }

            if (_indicatorLineInfoModelMap.TryGetValue(periodStr,out var lineStyleObject))
            {
                foreach (var colorObject in lineStyleObject)
                {
                    // Theme color keys without a leading "#" are replaced in place by the brush's
                    // ToString text. This changes the stored line style models themselves, so
                    // later reads see the converted value.
                    if (!colorObject.ColorKey.StartsWith("#") && Weldalio.UI.Theme.SolidColorBrushes.BrushesResources.Contains(colorObject.ColorKey))
                    {
                        colorObject.ColorKey = Weldalio.UI.Theme.Brushes[colorObject.ColorKey].ToString();
                    }
                }
                periodModel.LineStyleList = lineStyleObject;
            }
            extrasModel.IndicatorPeriodDic.Add(periodStr, periodModel);
        }
        return extrasModel;
    }
}
