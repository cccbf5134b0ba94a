/*
 * Holds an indicator's default parameter names, values, min-max pairs, visibility flags, colours
 * and line names, plus per-Period dictionaries for current values and line settings.
 * IndicatorLineInfo describes one drawn line and builds its pen from its palette index on demand.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Weldalio.Sdk.Controls;
namespace Weldalio.Sdk
{
    public class IndicatorSetParamter
    {
        /// <summary>
        /// Starts empty for each instance; nothing here fills it, so callers add the per-period
        /// parameters and line infos themselves.
        /// </summary>
        public Dictionary<Period, List<Int32>> ParamDic { set; get; } =new Dictionary<Period, List<int>>();

        public Dictionary<Period, List<IndicatorLineInfo>> LineInfoDic { set; get; } = new Dictionary<Period, List<IndicatorLineInfo>>();

        /// <summary>
        /// Stores the passed lists themselves, not copies, so a caller that later changes one of
        /// them changes these defaults; copying happens only in the getters below.
        /// </summary>
        public IndicatorSetParamter(List<String> leftParamName, List<Int32> param, List<KeyValuePair<Int32, Int32>> paramMinMaxList, List<int> show, List<String> color, List<String> lineNameList)
        {
            _defaultLeftParamName = leftParamName;
            _defaultParam = param;
            ParamMinMaxList = paramMinMaxList;
            _defaultDefaultShow = show;
            _defaultDefaultColor = color;
            _lineNameList = lineNameList;
        }

        /// <summary>
        /// Exposed directly, unlike the private default lists, so edits through this property
        /// change the stored pairs.
        /// </summary>
        public List<KeyValuePair<Int32, Int32>> ParamMinMaxList { set; get; }

        private List<String> _defaultLeftParamName = new List<String>();
        private List<Int32> _defaultParam = new List<Int32>();        
        private List<Int32> _defaultDefaultShow = new List<int>();
        private List<String> _defaultDefaultColor =new List<String>();
        private List<String> _lineNameList = new List<String>(); 

        /// <summary>
        /// Each getter returns a new list on every call, so a caller may edit the result without
        /// touching the stored defaults.
        /// </summary>
        public List<String> GetDefaultLeftParamName()
        {
            return new List<String>(_defaultLeftParamName);
        }

        public List<Int32> GetDefaultParam()
        {
            return new List<Int32>(_defaultParam);
        }

        public List<String> GetLineNameList()
        {
            return new List<String>(_lineNameList);
        }         

        public List<Int32> GetDefaultShow()
        {
            return new List<Int32>(_defaultDefaultShow);
        }

        public List<String> GetDefaultColor()
        {
            return new List<String>(_defaultDefaultColor);
        }
    }

    public class IndicatorLineInfo
    {
        /// <summary>
        /// A new line starts one unit wide and shown, with palette index "0" for both its current
        /// and its default colour.
        /// </summary>
        public Double LineWidth { get; set; } = 1;
        public String ColorIndex { get; set; } = "0";
        /// <summary>
        /// The line colour's opacity, which the delegate settings edit with the colour (their lines
        /// start at 1.0, fully opaque).
        /// </summary>
        public double Opacity { get; set; } = 1.0;
        public bool IsShow { get; set; } = true; 
        /// <summary>
        /// The line's shipped visibility and colour, kept beside the user's (041's IndicatorParamters reads them for its
        /// defaults, as IndicatorParamsInfo keeps _defaultParamValue beside ParamValue).
        /// </summary>
        public bool _defaultIsShow { get; set; } = true;
        public String _defaultColorIndex { get; set; } = "0";
        public String name { get; set; } 
        /// <summary>
        /// The line's name under the form the later settings read it ("MID", "UPPER", ...).
        /// </summary>
        public String DisplayName => name;
        /// <summary>
        /// 线条颜色
        /// </summary>
        public Pen pen => GetPen();

        /// <summary>
        /// Builds a fresh pen on every read of pen. The palette index is turned into a brush key
        /// and passed with LineWidth to the theme's pen factory. Any exception is swallowed and
        /// null is returned, so callers must handle a missing pen.
        /// </summary>
        private Pen GetPen()
        {
            String key = IndexedPalette.IndexToBrushKey(this.ColorIndex);
            var converter = new System.Windows.Media.BrushConverter();
            try
            {
                return Weldalio.UI.Theme.Pens.MakePen(key, LineWidth, null);
            }
            catch (Exception)
            { }
            return null;
        }
    }
}
