/*
 * Two per-user XML settings stores plus the serializable types they hold. Each manager's Instance
 * is created on first access and loads its file from users/<current user>/ under the application
 * base directory. When the file is missing, fails to deserialize or yields null, a fresh default
 * object is used instead. Callers read and change the public config object, and nothing is written
 * until Dispose serializes it back. PageHost.GetPageCoding finds one chart's saved indicators by
 * navigation bar name and position, or builds defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Weldalio.Util;

namespace Weldalio.Sdk
{
    public class XmlManagerObject : IDisposable
    {
        public static XmlManagerObject Instance
        {
            get
            {
                // The instance is kept after Dispose, so later access returns the same object and
                // its in-memory state.
                if (_Instance == null)
                {
                    _Instance = new XmlManagerObject();
                }

                return _Instance;
            }
        }

        static XmlManagerObject _Instance;

        private object _lock = new object();
        /// <summary>
        /// The path is computed once, when the instance is built, from the user name at that
        /// moment.
        /// </summary>
        private readonly string FilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Sdk.Helpers.GetCurUserName(), "UserConfigs.xml");
        public XmlUserConfig userconfig;
        /// <summary>
        /// Load errors are swallowed, so a corrupt file quietly yields defaults, and the next
        /// Dispose overwrites it.
        /// </summary>
        public XmlManagerObject()
        {
            // 检查文件是否存在
            if (System.IO.File.Exists(FilePath))
            {
                try
                {
                    // 将反序列化后的对象赋值给userconfig成员变量
                    userconfig = XmlSerializeMethods.Desrialize<XmlUserConfig>(FilePath) ?? new();
                }
                catch (Exception)
                {
                    // 反序列化出错时，初始化一个新的XmlUserConfig对象
                    userconfig = new XmlUserConfig();
                }
            }
            else
            {
                // 文件不存在时，初始化一个新的XmlUserConfig对象
                userconfig = new XmlUserConfig();
            }
        }

        public void Dispose()
        {
            // The lock only serializes Dispose calls; reads and writes to userconfig elsewhere are
            // not covered by it.
            lock (_lock)
            {
                // 将配置序列化保存到文件
                XmlSerializeMethods.Serializer<XmlUserConfig>(userconfig, FilePath);
            }
        }
    }

    /// <summary>
    /// 用户配置
    /// </summary>
    [System.Xml.Serialization.XmlType(TypeName = "UserConfig")]
    public class XmlUserConfig
    {
        /// <summary>
        /// These XML element names are what the stored file contains, so renaming the property is
        /// safe only while the attribute keeps the old name.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "ElfBoardRecord")]
        public DataModelCollection dataModelCollection { get; set; }

        /// <summary>
        /// This property is not set by the constructor, so it stays null in a fresh config until a
        /// caller assigns it, for example from MultiStockModel.Init.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "MultiRecord")]
        public MultiStockModel multiStockModel { get; set; }
        /// <summary>
        /// XmlSerializer also calls this constructor before filling properties from the file, so
        /// the empty history is replaced whenever the file has records.
        /// </summary>
        public XmlUserConfig()
        {
            dataModelCollection = new DataModelCollection();
            dataModelCollection.UserHistory = new List<DataModel>();
        }
    }

    /// <summary>
    /// 用户历史记录集合
    /// </summary>
    [System.Xml.Serialization.XmlType(TypeName = "UserHistory")]
    public class DataModelCollection
    {
        /// <summary>
        /// 用户历史记录列表
        /// </summary>
        [System.Xml.Serialization.XmlArray("UserRecords")]
        public List<DataModel> UserHistory { get; set; }

        /// <summary>
        /// Keeps its default of true when the element is absent from the file.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "IsCorrect")]
        public bool IsCorrect { get; set; } = true;

        public DataModelCollection()
        {

        }
    }

    /// <summary>
    /// 用户历史记录
    /// </summary>
    [System.Xml.Serialization.XmlType(TypeName = "UserRecord")]
    public class DataModel
    {
        /// <summary>
        /// Each field is stored as an attribute on a UserRecord element rather than as a child
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string Code { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string Market { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public DateTime SearchTime { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public string PYSimple { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public string PYWhole { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public string DisplayCode { get; set; }
        public DataModel()
        {
        }
    }

    [System.Xml.Serialization.XmlType(TypeName = "MultiStockRecord")]
    public class MultiStockModel
    {
        /// <summary>
        /// Unlike the plain constructor, which leaves both checked sets null, this method fills
        /// them with default indicator keys.
        /// </summary>
        public static MultiStockModel Init()
        {
            var model = new MultiStockModel();
            model.TrendChecked = new HashSet<string>() { Sdk.indictorskeys.VolumePack };
            model.CandleChecked = new HashSet<string>() { Sdk.indictorskeys.CandleMaPack, Sdk.indictorskeys.candle_volume_pack };
            return model;
        }
        /// <summary>
        /// These defaults apply when the attribute is missing from the file.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string PeriodName { get; set; } = "分时";
        [System.Xml.Serialization.XmlAttribute]
        public int PeriodId { get; set; } = -1;

        /// <summary>
        /// A 2x2 grid is the default layout.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public int RowCount { get; set; } = 2;
        [System.Xml.Serialization.XmlAttribute]
        public int ColumnCount { get; set; } = 2;

        /// <summary>
        /// Being a set, the same key stored twice in the file is kept once.
        /// </summary>
        [System.Xml.Serialization.XmlArray]
        public HashSet<string> TrendChecked { get; set; }
        [System.Xml.Serialization.XmlArray]
        public HashSet<string> CandleChecked { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public bool IsShowWatchTools { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public bool IsLinkedCross { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public bool IsShowFloatWindow
        {
            get;
            set;
        }
    }

    //图形页面的指标保存
    public class XmlManagerPage : IDisposable
    {
        public static XmlManagerPage Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new XmlManagerPage();
                }

                return _Instance;
            }
        }

        static XmlManagerPage _Instance;

        private object _lock = new object();
        /// <summary>
        /// This is a separate file from UserConfigs.xml, with its own instance and lock.
        /// </summary>
        private readonly string FilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Sdk.Helpers.GetCurUserName(), "UserPageCoding.xml");
        public PageHost UserConfig;
        public XmlManagerPage()
        {
            // 检查文件是否存在
            if (System.IO.File.Exists(FilePath))
            {
                try
                {
                    // 将反序列化后的对象赋值给UserConfig成员变量
                    UserConfig = XmlSerializeMethods.Desrialize<PageHost>(FilePath) ?? new();
                }
                catch (Exception)
                {
                    // 反序列化出错时，初始化一个新的PageHost对象
                    UserConfig = new PageHost();
                }
            }
            else
            {
                // 文件不存在时，初始化一个新的PageHost对象
                UserConfig = new PageHost();
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                // 将配置序列化保存到文件
                XmlSerializeMethods.Serializer<PageHost>(UserConfig, FilePath);
            }
        }
    }

    /// <summary>
    /// 页面的图表列表
    /// </summary>
    [System.Xml.Serialization.XmlType(TypeName = "PageHost")]
    public class PageHost
    {
        /// <summary>
        /// The outer list's element name is the same as the inner PageCoding array's name.
        /// </summary>
        [System.Xml.Serialization.XmlArray(ElementName = "ChartPointsTagCollections")]
        public List<PageCoding> PageCodingCollections { get; set; } = new();

        /// <summary>
        /// Any miss gives a default tag that is not added to PageCodingCollections: a null
        /// collection at either level, an unknown bar, or an unknown position. Changes to that
        /// default are lost on Dispose unless the caller stores it. For example, bar "A" with
        /// position "0" yields ChartGuid "A_0". chartPostions must not be null.
        /// </summary>
        public ChartPointsTag GetPageCoding(string barName, string chartPostions, bool isTrend)
        {
            // When names repeat, the first matching bar and the first matching position win.
            var item = PageCodingCollections?.FirstOrDefault(it => it.NavigationBarName == barName)
                           ?.ChartPointsTagCollections?.FirstOrDefault(it => it.ChartPostions == chartPostions.ToString());
            if (item == null)
            {
                item = new ChartPointsTag();
                item.ChartPostions = chartPostions;
                // The isTrend flag picks both the period id and the period name from the same
                // period, trend or day.
                item.PeriodId = isTrend ? Weldalio.Core.Periods.trend.Id() : Weldalio.Core.Periods.day.Id();
                item.PeriodName = isTrend ? Weldalio.Core.Periods.trend.name : Weldalio.Core.Periods.day.name;
                // Both indicator lists are filled whichever period is chosen, so switching period
                // keeps sensible defaults.
                item.TrendChecked = new List<string>() { indictorskeys.TrendAndMaPack, Sdk.indictorskeys.VolumePack };
                item.CandleChecked = new List<String>() { indictorskeys.CandlePack, Sdk.indictorskeys.candle_volume_pack, Sdk.indictorskeys.CandleMaPack };
                item.ChartGuid = barName + "_" + chartPostions;
            }
            return item;
        }
    }

    /// <summary>
    /// 页面的图表列表， 每个表格的编码
    /// </summary>
    [System.Xml.Serialization.XmlType(TypeName = "PageCoding")]
    public class PageCoding
    {
        /// <summary>
        /// This name is the lookup key GetPageCoding matches on.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string NavigationBarName { get; set; }
        [System.Xml.Serialization.XmlArray(ElementName = "ChartPointsTagCollections")]
        public List<ChartPointsTag> ChartPointsTagCollections { get; set; } = new();

    }

    /// <summary>
    /// 单个图表的编码
    /// </summary>
    [System.Xml.Serialization.XmlType(TypeName = "ChartPointsTag")]
    public class ChartPointsTag
    {
        [System.Xml.Serialization.XmlAttribute]
        public string ChartPostions { get; set; }
        [System.Xml.Serialization.XmlAttribute]
        public string ChartGuid { get; set; }
        /// <summary>
        /// These defaults apply when the attribute is missing from the file.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public int PeriodId { get; set; } = -1;
        [System.Xml.Serialization.XmlAttribute]
        public string PeriodName { get; set; } = "分时";
        /// <summary>
        /// These element names are part of the stored files; changing them makes existing files
        /// load these lists empty.
        /// </summary>
        [System.Xml.Serialization.XmlArray(ElementName = "TrendChencked")]
        public List<string> TrendChecked { get; set; } = new();
        [System.Xml.Serialization.XmlArray(ElementName = "CandleChencked")]
        public List<string> CandleChecked { get; set; } = new();

    }
}
