/*
 * Loads per-column header settings for the line-up grid from modules\grid_config\grid_lineup.xml
 * under the application base directory, and shares them through one lazily created instance. The
 * XML is deserialized into LineUpAllHeaderConfig and LineUpHeaderConfig records. Each record
 * becomes a GridHeaderFunction keyed by its uint ID, and its ID is also sorted into lists by color
 * type and by the summary, filter and visual flags. Loading runs from the private constructor, so
 * the first read of Instance reads the file and later reads share the filled collections.
 */
using Weldalio.Context.Tools;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Weldalio.Sdk.LineUp
{
    public sealed class LineUpConfig
    {
        /// <summary>
        /// Keyed by header ID, so a later record with the same ID replaces the earlier entry, while
        /// the ID lists below append on every occurrence.
        /// </summary>
        public readonly Dictionary<uint, GridHeaderFunction> DicGridHeaderFunction = new Dictionary<uint, GridHeaderFunction>();
        /// <summary>
        /// Holds each header's unit text as read from the XML; it is null when the unit element is
        /// absent.
        /// </summary>
        public readonly Dictionary<uint, string> DicGridHeaderUnitFunction = new Dictionary<uint, string>();

        public readonly List<uint> SupportVisualFields = new List<uint>();
        /// <summary>
        /// Filled from the IsFilter flag; there is no separate peak setting.
        /// </summary>
        public readonly List<uint> SupportPeakFields = new List<uint>();
        public readonly List<uint> SupportSummaryFields = new List<uint>();
        public readonly List<uint> SupportRedGreenColorHeaderList = new List<uint>();
        public readonly List<uint> SupportBlueColorHeaderList = new List<uint>();
        private static readonly object objLock = new object();
        private static LineUpConfig _instance;

        public static LineUpConfig Instance
        {
            get
            {
                // The lock makes the null check and the creation one step, so concurrent first
                // callers still get a single instance and the XML is read once; the lock is taken
                // on every access.
                lock (objLock)
                {
                    if (_instance == null)
                    {
                        _instance = new LineUpConfig();
                    }

                    return _instance;
                }
            }
        }

        private LineUpConfig()
        {
            GetLineUpConfig();
        }

        public void GetLineUpConfig()
        {
            // A null result leaves every dictionary and list empty rather than throwing.
            var lineupHeaderConfig = Weldalio.Core.Helpers.XmlHelper.XmlDeserialize<LineUpAllHeaderConfig>(AppDomain.CurrentDomain.BaseDirectory, @"modules\grid_config\grid_lineup.xml");
            if (lineupHeaderConfig != null)
            {
                foreach (var headerConfig in lineupHeaderConfig.Config)
                {
                    var gridHeader = new GridHeaderFunction();
                    gridHeader.IsFilter = headerConfig.IsFilter;
                    gridHeader.IsSummaryRow = headerConfig.IsSummaryRow;
                    gridHeader.IsVisual = headerConfig.IsVisual;
                    // A missing or unrecognized Sort string becomes NotSupport, so the NumberSort
                    // default on GridHeaderFunction is overwritten here for every record.
                    gridHeader.Sort = GetSortType(headerConfig.Sort);
                    gridHeader.Histogram = GetHistogramType(headerConfig.Histogram);
                    DicGridHeaderFunction[headerConfig.ID] = gridHeader;
                    DicGridHeaderUnitFunction[headerConfig.ID] = headerConfig.Unit;
                    // ColorType holds one value per record, so an ID joins at most one of the two
                    // color lists, and any other color value joins neither.
                    if (headerConfig.ColorType == ColorType.RedGreen)
                    {
                        SupportRedGreenColorHeaderList.Add(headerConfig.ID);
                    }

                    if (headerConfig.ColorType == ColorType.Blue)
                    {
                        SupportBlueColorHeaderList.Add(headerConfig.ID);
                    }

                    // Runs after the dictionaries and color lists are filled, so ID 5 is still
                    // present there even though InitOtherContainer skips it.
                    InitOtherContainer(headerConfig.ID, gridHeader);
                }
            }
        }

        private void InitOtherContainer(uint id, GridHeaderFunction gridHeader)
        {
            // ID 5 is left out of the summary, filter and visual lists only.
            if (id == 5)
            {
                return;
            }
            // The three flags are checked independently, so one ID can land in several lists; with
            // IsSummaryRow and IsVisual both true it goes into SupportSummaryFields and
            // SupportVisualFields.
            if (gridHeader.IsSummaryRow)
            {
                SupportSummaryFields.Add(id);
            }
            if (gridHeader.IsFilter)
            {
                SupportPeakFields.Add(id);
            }
            if (gridHeader.IsVisual)
            {
                SupportVisualFields.Add(id);
            }
        }

        private HistogramType GetHistogramType(string type)
        {
            // A null string or any text other than "TwoWay" falls back to the one-way histogram.
            var result = type switch
            {
                "OneWay" => HistogramType.OneWayHistogram,
                "TwoWay" => HistogramType.TwoWayHistogram,
                _ => HistogramType.OneWayHistogram,
            };
            return result;
        }

        private SortType GetSortType(string type)
        {
            var result = type switch
            {
                "NumberSort" => SortType.NumberSort,
                "AlphabeticalSort" => SortType.AlphabeticalSort,
                _ => SortType.NotSupport,
            };
            return result;
        }
    }

    [XmlRoot("weldalio")]
    public class LineUpAllHeaderConfig
    {
        [XmlElement("config")]
        public List<LineUpHeaderConfig> Config { get; set; } = new List<LineUpHeaderConfig>();
    }

    [XmlType("config")]
    public class LineUpHeaderConfig
    {
        [XmlElement("id")]
        public uint ID { get; set; }
        [XmlElement("name")]
        public string Name { get; set; }
        [XmlElement("Sort")]
        public string Sort { get; set; }
        [XmlElement("Histogram")]
        public string Histogram { get; set; }
        [XmlElement("IsVisual")]
        public bool IsVisual { get; set; }
        [XmlElement("IsSummaryRow")]
        public bool IsSummaryRow { get; set; }
        [XmlElement("IsFilter")]
        public bool IsFilter { get; set; }
        [XmlElement("unit")]
        public string Unit { get; set; }
        [XmlElement("ColorType")]
        public ColorType ColorType { get; set; }
    }

    public class GridHeaderFunction
    {
        public bool IsFilter { get; set; }
        public bool IsVisual { get; set; }
        public HistogramType Histogram { get; set; }
        public bool IsSummaryRow { get; set; }
        public SortType Sort { get; set; } = SortType.NumberSort;
    }
}
