/*
 * Stores small-chart settings for one multi-screen page in an XML file under users\<current
 * user>\MultiScreen\<directory name>. Values sit as text children of named groups under a
 * CommonNode element. Setting ConfigDirectoryName chooses the path and loads or creates the
 * document; until then getters return their defaults and setters do nothing. Period keys map by
 * suffix to one of four group names. Each real change is saved to disk at once. Reading a period
 * also migrates an older value stored directly under CommonNode into its group, and setting the
 * multi-trend count raises SmallChartMultiTrendCountChanged.
 */
using Weldalio.Sdk.MultiScreen;
using Weldalio.Util;
using System;
using System.IO;
using System.Xml;

namespace Weldalio.Sdk;

public class SimplePageConfig : IMSConfig
{
    /// <summary>
    /// Null until ConfigDirectoryName is first set. The null checks in the getters and setters
    /// depend on this.
    /// </summary>
    private XmlDocument xmlDoc;

    public string ConfigPath
    {
        get { return _configPath; }
    }
    /// <summary>
    /// Empty until ConfigDirectoryName is set, because the path is built there.
    /// </summary>
    private string _configPath = string.Empty;

    /// <summary>
    /// The path is built from this name when ConfigDirectoryName is assigned, so a different name
    /// must be set before that.
    /// </summary>
    public string ConfigName { get; set; } = "SimplePageConfig.xml";


    private string _configDirectoryName = string.Empty;

    public SimplePageConfig()
    {
    }

    /// <summary>
    /// Raised on every call to SetSmallChartMultiTrendCount, even when the stored text did not
    /// change.
    /// </summary>
    public event EventHandler<MultiTrendCountChangedEventArgs> SmallChartMultiTrendCountChanged;

    public void SetPeriodValue(string key, string value)
    {
        // A key without one of the four known suffixes maps to an empty group key, and the value
        // is not stored.
        var smallChartGroupKey = GetSmallChartGroupKeyFromPeriodKey(key);
        if (!string.IsNullOrEmpty(smallChartGroupKey))
        {
            SetSmallChartGroupValue(smallChartGroupKey, "Period", value);
        }
    }

    public string GetPeriodValue(string key, string defaultValue = "")
    {
        var smallChartGroupKey = GetSmallChartGroupKeyFromPeriodKey(key);
        if (!string.IsNullOrEmpty(smallChartGroupKey))
        {
            // The key itself is also passed as the older node name, so a value stored directly
            // under CommonNode under that key is moved into the group on first read.
            return GetSmallChartGroupValue(smallChartGroupKey, "Period", key, defaultValue);
        }
        return defaultValue;
    }

    /// <summary>
    /// Creates any missing CommonNode, group and child elements in that order, then writes the
    /// value. The file is saved only when the text actually changes. Errors are logged, not thrown.
    /// </summary>
    public void SetSmallChartGroupValue(string groupKey, string childKey, string value)
    {
        try
        {
            if (xmlDoc == null)
            {
                return;
            }
            var commonNode = xmlDoc.DocumentElement?.SelectSingleNode("CommonNode");
            if (commonNode == null)
            {
                commonNode = xmlDoc.CreateElement("CommonNode");
                xmlDoc.DocumentElement?.AppendChild(commonNode);
            }
            var roleNode = commonNode.SelectSingleNode(groupKey);
            if (roleNode == null)
            {
                roleNode = xmlDoc.CreateElement(groupKey);
                commonNode.AppendChild(roleNode);
            }
            var childNode = roleNode.SelectSingleNode(childKey);
            if (childNode == null)
            {
                childNode = xmlDoc.CreateElement(childKey);
                roleNode.AppendChild(childNode);
            }
            // Skipping equal values avoids rewriting the file on repeated sets.
            if (childNode.InnerText == value)
            {
                return;
            }
            childNode.InnerText = value;
            xmlDoc.Save(_configPath);
        }
        catch (Exception ex)
        {
            APMLogger.AddQuoteExceptionAndLocal(ex, "SimplePageConfig.SetSmallChartGroupValue");
        }
    }

    /// <summary>
    /// Lookup order: first, the group's child if it has non-empty text. Second, only when childKey
    /// is "Period", an older node named oldPeriodKey directly under CommonNode. Otherwise,
    /// defaultValue. Empty text counts as missing.
    /// </summary>
    public string GetSmallChartGroupValue(string groupKey, string childKey, string oldPeriodKey, string defaultValue = "")
    {
        try
        {
            if (xmlDoc == null)
                return defaultValue;

            var quoteNode = xmlDoc.DocumentElement?.SelectSingleNode("CommonNode");
            if (quoteNode == null)
                return defaultValue;

            // 1. 先尝试直接获取新配置值
            var roleNode = quoteNode.SelectSingleNode(groupKey);
            if (roleNode != null)
            {
                var childNode = roleNode.SelectSingleNode(childKey);
                if (childNode != null && !string.IsNullOrEmpty(childNode.InnerText))
                {
                    return childNode.InnerText;
                }
            }

            // 2. 检查旧配置是否存在需要迁移（针对 Period）
            if (childKey == "Period" && !string.IsNullOrEmpty(oldPeriodKey))
            {
                // The older layout kept the value as a direct child of CommonNode, named after the
                // period key.
                var oldNode = quoteNode.SelectSingleNode(oldPeriodKey);
                if (oldNode != null && !string.IsNullOrEmpty(oldNode.InnerText))
                {
                    // 3. 执行配置迁移
                    // 3.1 创建新结构并写入旧值
                    SetSmallChartGroupValue(groupKey, childKey, oldNode.InnerText);
                    // 3.2 删除旧配置
                    quoteNode.RemoveChild(oldNode);
                    xmlDoc.Save(_configPath);
                    // The removed node still holds its text, so the value can be returned after
                    // removal.
                    return oldNode.InnerText;
                }
            }

            return defaultValue;
        }
        catch (Exception ex)
        {
            APMLogger.AddQuoteExceptionAndLocal(ex, "SimplePageConfig.GetSmallChartGroupValue");
            return defaultValue;
        }
    }

    /// <summary>
    /// Stores the count as text using double.ToString with the current culture. The event is then
    /// raised with the window id and the period key.
    /// </summary>
    public void SetSmallChartMultiTrendCount(string periodKey, double value, string windowId = "")
    {
        var smallChartGroupKey = GetSmallChartGroupKeyFromPeriodKey(periodKey);
        SetSmallChartGroupValue(smallChartGroupKey,
            "SmallChartMultiTrendCount",
            value.ToString());

        SmallChartMultiTrendCountChanged?.Invoke(
            this,
            new MultiTrendCountChangedEventArgs(windowId, value, periodKey));
    }

    /// <summary>
    /// The default is passed in as text, so when nothing is stored, parsing gives the default back.
    /// No migration happens here, because childKey is not "Period". Text that does not parse also
    /// falls back to the default.
    /// </summary>
    public double GetSmallChartMultiTrendCount(string periodKey, double defaultValue = 1)
    {
        var smallChartGroupKey = GetSmallChartGroupKeyFromPeriodKey(periodKey);
        if (double.TryParse(GetSmallChartGroupValue(smallChartGroupKey,
                "SmallChartMultiTrendCount",
                periodKey,
                defaultValue.ToString()), out double result))
        {
            return result;
        }

        return defaultValue;
    }

    /// <summary>
    /// Suffixes are case-sensitive, and the upper-case forms are checked first. For example, "xUP"
    /// maps to "CSISI_GroupUp" and "xUp" maps to "RightSmallChartGroupUp".
    /// </summary>
    private static string GetSmallChartGroupKeyFromPeriodKey(string periodKey)
    {
        if (string.IsNullOrEmpty(periodKey))
        {
            return string.Empty;
        }
        if (periodKey.EndsWith("UP"))
        {
            return "CSISI_GroupUp";
        }
        if (periodKey.EndsWith("DOWN"))
        {
            return "CSISI_GroupDown";
        }
        if (periodKey.EndsWith("Up"))
        {
            return "RightSmallChartGroupUp";
        }
        if (periodKey.EndsWith("Down"))
        {
            return "RightSmallChartGroupDown";
        }
        return string.Empty;
    }

    /// <summary>
    /// Discards any existing file and writes a fresh document: an XML declaration, a
    /// MultiScreenWindow root and an empty CommonNode. It then loads that file back into xmlDoc.
    /// </summary>
    private void InitSettingsConfig()
    {
        //删除文件
        if (File.Exists(_configPath))
        {
            File.Delete(_configPath);
        }

        //创建文
        xmlDoc = new XmlDocument();
        var docNode = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
        xmlDoc.AppendChild(docNode);

        var root = xmlDoc.CreateElement("MultiScreenWindow");
        xmlDoc.AppendChild(root);

        var commonNode = xmlDoc.CreateElement("CommonNode");
        xmlDoc.DocumentElement?.AppendChild(commonNode);

        xmlDoc.Save(_configPath);
        xmlDoc.Load(_configPath);
    }

    public string ConfigDirectoryName
    {
        get { return _configDirectoryName; }
        // Each assignment rebuilds the path from the current user name, creates the directory if
        // needed, and then either loads the existing file or creates a new one.
        set
        {
            _configDirectoryName = value;

            string userName = Helpers.GetCurUserName();
            string usersPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + userName + "\\MultiScreen\\" + _configDirectoryName);
            if (!Directory.Exists(usersPath))
            {
                Directory.CreateDirectory(usersPath);
            }
            _configPath = Path.Combine(usersPath, ConfigName);

            if (!File.Exists(_configPath))
            {
                InitSettingsConfig();
            }
            else
            {
                LoadDocument();
            }
        }
    }

    private void LoadDocument()
    {
        try
        {
            xmlDoc = new XmlDocument();
            xmlDoc.Load(_configPath);
        }
        catch (Exception ex)
        {
            APMLogger.AddQuoteExceptionAndLocal(ex, "SimplePageConfig.LoadDocument");
            // A file that cannot be read is replaced by a fresh, empty one, so its old contents
            // are lost.
            InitSettingsConfig();
        }
    }

}
