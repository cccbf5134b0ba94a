/*
 * Saves quotation-page state for one window in
 * users\<user>\MultiScreen\<folder>\QuotationPageConfig.xml. As with the window settings,
 * ConfigDirectoryName must be assigned first, since it loads or creates the file. Plain string
 * values live under CommonNode. SaveQuotationPageArgs turns a KeyboardElfResultCastArgs into the
 * JSON classes declared here, serializes it and stores the text under a key; GetQuotationPageArgs
 * reverses this through GetValue. Read and write errors are logged and swallowed, with getters
 * returning null; SaveQuotationPageArgs rethrows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Weldalio.Interface;
using Weldalio.Sdk.MultiScreen;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Market and code kept as plain strings, so the JSON does not depend on how Core.Security
    /// serializes.
    /// </summary>
    public class SecurityJson
    {
        public string Market;
        public string Code;
    }

    public class BlockJson
    {
        public int Id;
        public string ShowKey;
        public string Name;
    }

    /// <summary>
    /// JSON-friendly copy of KeyboardElfResultCastArgs. Order defaults to Descending and SortId to
    /// QuoteFields.zero whenever the model is built without a value for them.
    /// </summary>
    public class KeyboardElfResultCastArgsJson
    {
        public SecurityJson NewSecurity;

        public SecurityJson LinkSecurity;

        public BlockJson Block;

        public int TotalCount;

        public int Index;

        public Core.SortOrder Order = Core.SortOrder.Descending;

        public Core.Field SortId = Core.QuoteFields.zero;

        public where_from_type FromType;

        public Dictionary<string, object> ExtraParams;

        public List<SecurityJson> Securities;
    }

    public class QuotationPageConfig : IMSConfig
    {
        #region 成员变量
        private string _configPath;
        #endregion

        #region 属性
        public string ConfigPath { get { return _configPath; } }
        #endregion

        #region 成员变量
        private XmlDocument xmlDoc;
        private string _configDirectoryName;
        #endregion

        #region 构造函数
        public QuotationPageConfig()
        {
        }
        #endregion

        /// <summary>
        /// 保存行情页筛选及对应的选项
        /// </summary>
        public void SetValue(string key, string SetValue)
        {
            // Same storage as the window settings SetValue, but a failure here is only logged, so
            // a failed save is invisible to the caller.
            try
            {
                var commonNode = xmlDoc.DocumentElement.SelectSingleNode("CommonNode");
                if (commonNode == null)
                {
                    commonNode = xmlDoc.CreateElement("CommonNode");
                    xmlDoc.DocumentElement.AppendChild(commonNode);
                }

                var keyNode = commonNode.SelectSingleNode(key);
                if (keyNode == null)
                {
                    XmlElement keyVlaueEle = xmlDoc.CreateElement(key);
                    keyVlaueEle.InnerText = SetValue;
                    commonNode.AppendChild(keyVlaueEle);
                }
                else
                {
                    keyNode.InnerText = SetValue;
                }

                xmlDoc.Save(_configPath);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// 获取 通用配置的对应Value.默认为空
        /// </summary>
        public String GetValue(string key, string defaultValue = "")
        {
            // A missing CommonNode returns "" whatever defaultValue is. A missing key returns
            // defaultValue, and any exception returns null.
            try
            {
                var result = string.Empty;
                var commonNode = xmlDoc.DocumentElement.SelectSingleNode("CommonNode");
                if (commonNode == null)
                {
                    return result;
                }

                var keyNode = commonNode.SelectSingleNode(key);
                if (keyNode == null)
                {
                    return defaultValue;
                }
                return keyNode.InnerText;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 保存行情页传参
        /// </summary>
        public void SaveQuotationPageArgs(string xmlKey, KeyboardElfResultCastArgs args)
        {
            try
            {
                // Arguments with no securities are not saved, so any value already stored under
                // xmlKey stays in place.
                if (args == null || args.securities == null || !args.securities.Any())
                {
                    return;
                }
                // A null new_security or link_security becomes a SecurityJson with null market and
                // code. The explicit cast of extra_params throws InvalidCastException unless its
                // runtime type is Dictionary<string, object>; null passes through.
                KeyboardElfResultCastArgsJson model = new KeyboardElfResultCastArgsJson
                {
                    NewSecurity = new SecurityJson
                    {
                        Market = args.new_security?.Market.ToString(),
                        Code = args.new_security?.Code.ToString()
                    },
                    LinkSecurity = new SecurityJson
                    {
                        Market = args.link_security?.Market.ToString(),
                        Code = args.link_security?.Code.ToString()
                    },
                    TotalCount = args.total_count,
                    Index = args.index,
                    Order = args.order,
                    SortId = args.sort_id,
                    FromType = args.from_type,
                    ExtraParams = (Dictionary<string, object>)args.extra_params
                };

                if (args.block != null)
                {
                    model.Block = new BlockJson
                    {
                        Id = args.block.id,
                        ShowKey = args.block.ShowKey,
                        Name = args.block.name
                    };
                }

                if (args.securities != null && args.securities.Any())
                {
                    model.Securities = new List<SecurityJson>();
                    // A null entry in the list is stored as a pair of nulls, so positions in the
                    // list are kept.
                    foreach (var sec in args.securities)
                    {
                        SecurityJson security = new SecurityJson
                        {
                            Market = sec?.Market.ToString(),
                            Code = sec?.Code.ToString()
                        };
                        model.Securities.Add(security);
                    }
                }
                string str = JsonHelper.SerializeObjectByModel(model);
                // The JSON text becomes the inner text of an element named xmlKey under
                // CommonNode.
                SetValue(xmlKey, str);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// 取行情页传过来的参数
        /// </summary>
        public KeyboardElfResultCastArgs GetQuotationPageArgs(string xmlKey)
        {
            try
            {
                // Missing CommonNode or missing key both come back as "", which makes this method
                // return null.
                var result = GetValue(xmlKey);
                if (string.IsNullOrEmpty(result))
                {
                    return null;
                }
                KeyboardElfResultCastArgsJson model = JsonHelper.DeserializeObjectByString<KeyboardElfResultCastArgsJson>(result);
                if (model == null)
                {
                    return null;
                }
                // new_security and link_security are always constructed, with null market and code
                // when the stored JSON had none.
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs
                {
                    new_security = new Core.Security(model.NewSecurity?.Market, model.NewSecurity?.Code),
                    link_security = new Core.Security(model.LinkSecurity?.Market, model.LinkSecurity?.Code),
                    total_count = model.TotalCount,
                    index = model.Index,
                    order = model.Order,
                    sort_id = model.SortId,
                    from_type = model.FromType,
                    extra_params = model.ExtraParams
                };
                if (model.Block != null)
                {
                    args.block = new Core.Block(model.Block.Id, model.Block.ShowKey, model.Block.Name);
                }

                // args.securities is assigned only when the stored list has at least one entry.
                if (model.Securities != null && model.Securities.Any())
                {
                    args.securities = new List<Core.Security>();
                    foreach (var sec in model.Securities)
                    {
                        Core.Security security = new Core.Security(sec?.Market, sec?.Code);
                        args.securities.Add(security);
                    }
                }

                return args;
            }
            catch (Exception ex)
            {
                // Any failure here, including JSON that does not deserialize, is logged and gives
                // null.
                LogHelper.Quote.LogError(ex.ToString());
                return null;
            }
        }

        #region 私有方法
        /// <summary>
        /// Deletes any existing file and writes a skeleton with a MultiScreenWindow root and only a
        /// CommonNode, with no TitleBar.
        /// </summary>
        private void InitSettingsConfig()
        {
            if (File.Exists(_configPath))
            {
                File.Delete(_configPath);
            }

            xmlDoc = new XmlDocument();
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.AppendChild(xmldecl);
            XmlElement xmlNode = xmlDoc.CreateElement("MultiScreenWindow");
            xmlDoc.AppendChild(xmlNode);

            var commonNode = xmlDoc.CreateElement("CommonNode");
            xmlDoc.DocumentElement.AppendChild(commonNode);

            xmlDoc.Save(_configPath);
            xmlDoc.Load(_configPath);
        }
        public string ConfigDirectoryName
        {
            get
            {
                return _configDirectoryName;
            }
            // Resolves to QuotationPageConfig.xml in the same folder layout as the window
            // settings; given the same folder name, both files sit side by side.
            set
            {
                _configDirectoryName = value;
                var windowFladirectory = Helpers.GetCurUserName();
                var directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    "users\\" + windowFladirectory + "\\MultiScreen\\" + _configDirectoryName);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                _configPath = Path.Combine(directory, "QuotationPageConfig.xml");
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

        /// <summary>
        /// 加载配置文件
        /// </summary>
        private void LoadDocument()
        {
            // A file that cannot be read or parsed is logged and replaced by an empty skeleton, so
            // all stored values are lost.
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.Load(_configPath);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $@"QuotationPageConfig.LoadDocument", ex.ToString());
                InitSettingsConfig();
            }
        }
        #endregion


    }
}
