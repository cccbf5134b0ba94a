/*
 * Keeps per-board grid column header schemes and pinned column counts in memory and persists them
 * as XML. InitConfigAsync fetches any newer cloud copy, loads the shipped system XML and the
 * per-user file, lays the cloud XML over the user data and saves it. Header lookups return copies
 * of the system or user lists. Edits go into the static user dictionaries, and SaveScheme
 * debounces a rebuild of the cached user XmlDocument. That rebuild is written to disk with
 * retries, console listeners are notified, and the text can be uploaded to the UGC store. After
 * startup, cloud push events and header update events reload the user data.
 */
using System;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Core;
using Weldalio.Util;
using Weldalio.Sdk.Misc;
using Jalsavan.Sdk;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.IO;
using Weldalio.Api.Quotes;
using Weldalio.Sdk.ModuleModel;
using Flight.Base;
using System.Threading;
using Jalsavan.Sdk.Ugc;
using Weldalio.Sdk.HeadScheme;
using ColumnAlignment = Weldalio.Table.BaseModel.ColumnAlignment;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;

namespace Weldalio.Sdk
{
    public sealed partial class GridHeaderSchemeManager
    {
        /// <summary>
        /// Lazily creates the single instance with double-checked locking. The outer null test
        /// avoids taking _instanceLock once the instance exists. The inner test stops two threads
        /// that both saw null from each building one.
        /// </summary>
        public static GridHeaderSchemeManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new GridHeaderSchemeManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Maps a board to the board whose header scheme is edited in its place. For example,
        /// selfstock_type yields default_type, and a board that is not in _editHeaderBoardTypeMap
        /// is returned unchanged.
        /// </summary>
        public board_type GetEditHeaderBoardType(board_type boardType)
        {
            return _editHeaderBoardTypeMap.ContainsKey(boardType)
                ? _editHeaderBoardTypeMap[boardType] : boardType;
        }

        /// <summary>
        /// Backing field for Instance; it is assigned only inside the lock.
        /// </summary>
        private static GridHeaderSchemeManager _instance = null;

        /// <summary>
        /// Hands the work to _debouncer under SAVE_SCHEME_KEY with a 500 ms delay and returns
        /// string.Empty at once. Callers never receive the saved XML from here;
        /// ExecuteSaveSchemeAsync produces that text later.
        /// </summary>
        public string SaveScheme(bool isUploadToUgc = true)
        {
            _debouncer.Debounce(
                SAVE_SCHEME_KEY,
                () => ExecuteSaveSchemeAsync(isUploadToUgc),
                TimeSpan.FromMilliseconds(500));

            return string.Empty;
        }

        /// <summary>
        /// Performs the save. It returns string.Empty if either user dictionary, or the cached
        /// document or its root, is missing. Otherwise it rebuilds the XML from the dictionaries,
        /// writes it, optionally uploads it and returns the serialized text. Any exception is
        /// logged and also yields string.Empty.
        /// </summary>
        private async Task<string> ExecuteSaveSchemeAsync(bool isUploadToUgc)
        {
            try
            {
                if (_userSchemeDictionary == null || _userBoardPinnedCountDic == null)
                {
                    return string.Empty;
                }

                // GetUserConfigDocument returns the cached document, loading it from disk or
                // creating an empty skeleton on first use, so the save edits the same document the
                // loaders read.
                var xml = GetUserConfigDocument();
                if (xml?.DocumentElement == null)
                {
                    return string.Empty;
                }

                // The document is built on the calling thread, the same thread that edits the
                // dictionaries.
                BuildConfigurationXml(xml);

                // The text is taken before writing so that the upload sends exactly what was built
                // here.
                var xmlString = xml.OuterXml;

                await SaveConfigurationAsync(xml, xmlString, isUploadToUgc);

                return xmlString;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "SaveScheme execution failed");
                return string.Empty;
            }
        }

        /// <summary>
        /// Replaces the content of comm_scheme with one scheme element per board in
        /// _userSchemeDictionary, then rebuilds the pinned counts. If comm_scheme is absent no
        /// schemes are written, but the pinned counts still are.
        /// </summary>
        private void BuildConfigurationXml(XmlDocument xml)
        {
            XmlNode schemeNode = xml.SelectSingleNode(_commSchemeNodeStr);
            // RemoveAll clears the children and attributes of comm_scheme. Boards removed from the
            // dictionary therefore disappear from the file instead of lingering beside the new
            // entries.
            schemeNode?.RemoveAll();

            if (schemeNode != null)
            {
                foreach (var scheme in _userSchemeDictionary)
                {
                    BuildSchemeNode(xml, schemeNode, scheme);
                }
            }

            BuildPinnedCountNodes(xml);
        }

        /// <summary>
        /// Writes one scheme element named after the board enum and appends an item element for
        /// each non-null definition. A null list produces an empty scheme element, which
        /// LoadUserConfig later reads back as an empty list for that board.
        /// </summary>
        private void BuildSchemeNode(XmlDocument xml, XmlNode commSchemeNode, KeyValuePair<board_type, List<RelatedQuotationDefinition>> scheme)
        {
            XmlElement schemeNode = xml.CreateElement(ListHeadConstStrings.scheme);
            CreateAttributeNodeValue(xml, schemeNode, ListHeadConstStrings.name, scheme.Key.FirstDeclaredName());
            commSchemeNode.AppendChild(schemeNode);

            if (scheme.Value != null)
            {
                foreach (var item in scheme.Value)
                {
                    if (item != null)
                    {
                        BuildItemNode(xml, schemeNode, item);
                    }
                }
            }
        }

        /// <summary>
        /// Serializes one column as an item element with name, ID, color, format and width
        /// attributes. Alignment and the extra field attributes are added only when they carry
        /// information.
        /// </summary>
        private void BuildItemNode(XmlDocument xml, XmlNode configNode, RelatedQuotationDefinition item)
        {
            XmlElement node = xml.CreateElement(ListHeadConstStrings.Item);

            // This writes the field's display name back into the live definition held in the
            // dictionary, not only into the XML.
            if (item.related_obj is IwencaiField iwencaiField1)
            {
                ///同步修改表头的名称
                item.name = iwencaiField1.DisplayName;
            }

            CreateAttributeNodeValue(xml, node, ListHeadConstStrings.name, item.name ?? string.Empty);
            CreateAttributeNodeValue(xml, node, ListHeadConstStrings.ID, item.id.ToString());
            CreateAttributeNodeValue(xml, node, ListHeadConstStrings.color, item.m_color.FirstDeclaredName() ?? string.Empty);
            CreateAttributeNodeValue(xml, node, ListHeadConstStrings.format, item.m_format.FirstDeclaredName() ?? string.Empty);
            CreateAttributeNodeValue(xml, node, ListHeadConstStrings.width, item.width.ToString());

            // Default alignment is left out, so on load the attribute is missing and the
            // definition keeps the alignment its constructor gave it.
            if (item.alignment != ColumnAlignment.Default)
            {
                CreateAttributeNodeValue(xml, node, ListHeadConstStrings.Alignment, Enum.GetName(typeof(ColumnAlignment), Convert.ToInt32(item.alignment)) ?? string.Empty);
            }

            // itext marks columns backed by an IwencaiField. LoadUserConfig rebuilds the field
            // from these attributes only when itext is present, so they are written only in that
            // case.
            if (!string.IsNullOrEmpty(item.itext))
            {
                CreateAttributeNodeValue(xml, node, "itext", item.itext);

                var field = item.related_obj as IwencaiField;
                if (field != null)
                {
                    SaveFieldToNode(xml, node, field);
                }
            }

            configNode.AppendChild(node);
        }

        /// <summary>
        /// Rewrites scheme_pinned_count from _userBoardPinnedCountDic as one item with name and
        /// count per board. The container is created only when the document lacks it and there is
        /// at least one entry, so an empty dictionary adds nothing to a document without the node.
        /// </summary>
        private void BuildPinnedCountNodes(XmlDocument xml)
        {
            XmlNode pinnedCountsNode = xml.SelectSingleNode(_pinnedCountNodeStr);

            // 清理旧节点
            pinnedCountsNode?.RemoveAll();

            foreach (var boardPinned in _userBoardPinnedCountDic)
            {
                XmlElement node = xml.CreateElement(ListHeadConstStrings.Item);
                CreateAttributeNodeValue(xml, node, ListHeadConstStrings.name, boardPinned.Key.FirstDeclaredName() ?? string.Empty);
                CreateAttributeNodeValue(xml, node, ListHeadConstStrings.count, boardPinned.Value.ToString());

                // 如果节点不存在，需要创建并添加到文档中
                if (pinnedCountsNode == null)
                {
                    pinnedCountsNode = xml.CreateElement("scheme_pinned_count");
                    xml.DocumentElement.AppendChild(pinnedCountsNode);
                }

                pinnedCountsNode.AppendChild(node);
            }
        }

        /// <summary>
        /// Writes the file on the thread pool so the retry sleeps don't block the caller. It then
        /// notifies console listeners with an empty name and -1 and finally starts the upload. A
        /// write failure is logged here and skips both the notification and the upload.
        /// </summary>
        private async Task SaveConfigurationAsync(XmlDocument xml, string xmlString, bool isUploadToUgc)
        {
            try
            {
                await Task.Run(() => SaveXmlWithSimpleRetry(xml, UserConfigPath));

                var consoleEventService = AppService.GetService<IConsoleEventService>();
                consoleEventService.InvokeUpdateGridHeaderEvent(string.Empty, -1);

                // isUploadToUgc is false when the XML has just come from the cloud
                // (InitConfigAsync, HandleGridHeaderPushAsync), so cloud data isn't sent straight
                // back. The upload is started without being awaited; UploadToUGCServerAsync logs
                // its own error results.
                if (isUploadToUgc)
                {
                    // 异步上传到UGC
                    UploadToUGCServerAsync(xmlString).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex,
                    $"SaveConfiguration failed to save file");
            }
        }

        /// <summary>
        /// Tries the save up to three times. An IOException or UnauthorizedAccessException on the
        /// first or second try waits 50 ms, then 100 ms, before retrying. On the third try the
        /// exception filter is false, so the error goes to SaveConfigurationAsync, which logs it.
        /// Any other exception type fails at once.
        /// </summary>
        private static void SaveXmlWithSimpleRetry(XmlDocument xml, string filePath)
        {
            const int maxRetries = 3;
            for (int i = 0; i < maxRetries; i++)
            {
                try
                {
                    // 确保目录存在
                    var directory = Path.GetDirectoryName(filePath);
                    // Creating the directory first lets the first save for a new user succeed. An
                    // empty directory name means a bare file name relative to the current
                    // directory.
                    if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    xml.Save(filePath);
                    return;
                }
                catch (IOException) when (i < maxRetries - 1)
                {
                    Thread.Sleep(50 * (i + 1));
                }
                catch (UnauthorizedAccessException) when (i < maxRetries - 1)
                {
                    Thread.Sleep(50 * (i + 1));
                }
            }

            // 最后尝试，如果失败就抛出异常
            xml.Save(filePath);
        }

        /// <summary>
        /// Returns copies of the user's columns for a board, so callers can edit them without
        /// touching the stored scheme. A user list with zero or one entry is treated like no list,
        /// and the system defaults are returned instead.
        /// </summary>
        public List<RelatedQuotationDefinition> GetHeaderDefinitionListByType(board_type type)
        {
            List<RelatedQuotationDefinition> userList;
            if (_userSchemeDictionary.TryGetValue(type, out userList))
            {
                var returnList = new List<RelatedQuotationDefinition>();
                if (userList != null && userList.Count > 1)
                {
                    foreach (var item in userList)
                    {
                        if (returnList.IndexOf(item) < 0)
                        {
                            returnList.Add(item.Copy());
                        }
                    }
                    return returnList;
                }
            }

            return GetSystemItemsDefs(type);
        }

        /// <summary>
        /// True only when the user has a stored scheme for this exact board; the edit-board mapping
        /// is not applied here.
        /// </summary>
        public bool IsContainsUserDefinedBoardScheme(board_type type)
        {
            return _userSchemeDictionary.ContainsKey(type);
        }

        public bool IsNeedReplaceHeader(board_type boardType)
        {
            return _needReplaceHeaderSet.Contains(boardType);
        }

        /// <summary>
        /// Rewrites rise and rise-percentage columns in place to match the current rise/fall mode,
        /// only for boards in _needReplaceHeaderSet. Each mode first checks one pair of fields
        /// belonging to another mode and then the remaining pair. The first pair with any field
        /// present is the one remapped, and the same list instance is returned, modified.
        /// </summary>
        public List<RelatedQuotationDefinition> ReplacePercentageHeaders(List<RelatedQuotationDefinition> list, board_type boardType)
        {
            if (!IsNeedReplaceHeader(boardType))
            {
                return list;
            }

            Dictionary<uint, QuoteField> fieldMappings = null;

            switch (RiseType.ShowRiseType)
            {
                // Example: in prev-close mode, a list holding rise_percentage_byPreClose has that
                // column switched to futures_rise_percentage with its display name. Only when
                // neither byPreClose field is present are the byOpen fields mapped instead.
                case RiseType.RiseFallModeType.RiseFallByPrevClose:
                    if (HasFields(list, QuoteFields.rise_percentage_byPreClose.FieldID, QuoteFields.rise_amount_byPreClose.FieldID))
                    {
                        fieldMappings = new Dictionary<uint, QuoteField>
                    {
                        { QuoteFields.rise_percentage_byPreClose.FieldID, QuoteFields.futures_rise_percentage},
                        { QuoteFields.rise_amount_byPreClose.FieldID,     QuoteFields.futures_rise_amount }
                    };
                    }
                    else if (HasFields(list, QuoteFields.rise_percentage_byOpen.FieldID, QuoteFields.rise_amount_byOpen.FieldID))
                    {
                        fieldMappings = new Dictionary<uint, QuoteField>
                    {
                        { QuoteFields.rise_percentage_byOpen.FieldID, QuoteFields.futures_rise_percentage},
                        { QuoteFields.rise_amount_byOpen.FieldID,     QuoteFields.futures_rise_amount }
                    };
                    }
                    break;

                case RiseType.RiseFallModeType.RiseFallByPrevSettle:
                    if (HasFields(list, QuoteFields.futures_rise_percentage.FieldID, QuoteFields.futures_rise_amount.FieldID))
                    {
                        fieldMappings = new Dictionary<uint, QuoteField>
                    {
                        { QuoteFields.futures_rise_percentage.FieldID, QuoteFields.rise_percentage_byPreClose },
                        { QuoteFields.futures_rise_amount.FieldID,     QuoteFields.rise_amount_byPreClose }
                    };
                    }
                    else if (HasFields(list, QuoteFields.rise_percentage_byOpen.FieldID, QuoteFields.rise_amount_byOpen.FieldID))
                    {
                        fieldMappings = new Dictionary<uint, QuoteField>
                    {
                        { QuoteFields.rise_percentage_byOpen.FieldID, QuoteFields.rise_percentage_byPreClose },
                        { QuoteFields.rise_amount_byOpen.FieldID,     QuoteFields.rise_amount_byPreClose }
                    };
                    }
                    break;

                case RiseType.RiseFallModeType.RiseFallByOpen:
                    if (HasFields(list, QuoteFields.futures_rise_percentage.FieldID, QuoteFields.futures_rise_amount.FieldID))
                    {
                        fieldMappings = new Dictionary<uint, QuoteField>
                    {
                        { QuoteFields.futures_rise_percentage.FieldID, QuoteFields.rise_percentage_byOpen },
                        { QuoteFields.futures_rise_amount.FieldID,     QuoteFields.rise_amount_byOpen }
                    };
                    }
                    else if (HasFields(list, QuoteFields.rise_percentage_byPreClose.FieldID, QuoteFields.rise_amount_byPreClose.FieldID))
                    {
                        fieldMappings = new Dictionary<uint, QuoteField>
                    {
                        { QuoteFields.rise_percentage_byPreClose.FieldID,  QuoteFields.rise_percentage_byOpen },
                        { QuoteFields.rise_amount_byPreClose.FieldID,      QuoteFields.rise_amount_byOpen }
                    };
                    }
                    break;
            }

            // When neither pair matched, or the mode is not handled by the switch, the list is
            // returned untouched.
            if (fieldMappings != null)
            {
                ApplyFieldMappings(list, fieldMappings);
            }

            return list;
        }

        /// <summary>
        /// Stores copies of the non-null columns as the user's scheme for a board and saves with
        /// upload. A null array stores nothing, and all_type is ignored after copying, so it never
        /// gets a user scheme. The assignment replaces any earlier list for that board.
        /// </summary>
        public void InsertData(board_type type, List<RelatedQuotationDefinition> columnArray)
        {
            var headerList = new List<RelatedQuotationDefinition>();
            if (columnArray == null)
            {
                return;
            }

            foreach (var model in columnArray)
            {
                if (model != null)
                {
                    headerList.Add(model.Copy());
                }
            }
            if (type == board_type.all_type)
            {
                return;
            }
            _userSchemeDictionary[type] = headerList;
            SaveScheme(true);
        }

        /// <summary>
        /// Returns fresh copies of the shipped columns for a board, or an empty list when the board
        /// has no system scheme. Callers therefore always get a non-null list they may change.
        /// </summary>
        public List<RelatedQuotationDefinition> GetSystemItemsDefs(board_type type)
        {
            List<RelatedQuotationDefinition> systemList = null;
            _systemSchemeDictionary.TryGetValue(type, out systemList);
            var returnList = new List<RelatedQuotationDefinition>();
            if (systemList != null)
            {
                foreach (var item in systemList)
                {
                    var c = item.Copy();
                    c.width = Convert.ToInt32(c.width);
                    returnList.Add(c);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Callers receive the shared UnSupportFieldIds list itself, not a copy; the lock covers
        /// only the read of the reference.
        /// </summary>
        public static List<uint> GetUnSupportIds()
        {
            lock (_unSupportFieldObjLock)
            {
                return UnSupportFieldIds;
            }
        }

        /// <summary>
        /// Looks up the number of pinned columns. With isUser, the user value wins and the system
        /// value is the fallback; without it, only the system value counts. When nothing is found,
        /// count is set to 3 and false is returned, so callers can still use count as a default.
        /// </summary>
        public bool TryGetBoardFrozonCount(board_type boardType, bool isUser, out int count)
        {
            if (isUser)
            {
                if (_userBoardPinnedCountDic.TryGetValue(boardType, out count))
                {
                    return true;
                }
                else if (_systemBoardPinnedCountDic.TryGetValue(boardType, out count))
                {
                    return true;
                }
            }
            else
            {
                if (_systemBoardPinnedCountDic.TryGetValue(boardType, out count))
                {
                    return true;
                }
            }
            count = 3;
            return false;
        }

        /// <summary>
        /// Changes only the in-memory count. It reaches the file on the next SaveScheme, whose
        /// BuildPinnedCountNodes writes this dictionary.
        /// </summary>
        public void UpdateUserFrozonCount(board_type boardType, int count)
        {
            _userBoardPinnedCountDic[boardType] = count;
        }

        /// <summary>
        /// Drops the user's columns and pinned count for a board, after which header lookups fall
        /// back to the system values. Nothing is saved here.
        /// </summary>
        public void ResetUserBoardTypeDefinition(board_type boardType)
        {
            _userSchemeDictionary.Remove(boardType);
            _userBoardPinnedCountDic.Remove(boardType);
        }

        /// <summary>
        /// Runs the startup sequence. The cloud copy is fetched first so _cloudHeaderXmlStr is
        /// ready, then the system XML and the user file are loaded. The cloud XML is then laid over
        /// the user data board by board and saved without re-uploading. Without a system XML, no
        /// user data is loaded either. The event handlers are attached on every call.
        /// </summary>
        public async Task InitConfigAsync()
        {
            await RequestCloudHeaderDataAsync();
            XmlDocument systemSchemeNotesXml = GetSystemConfigDocument();
            if (systemSchemeNotesXml != null)
            {
                LoadSystemConfig(systemSchemeNotesXml);
                LoadUserConfig();
                if (!string.IsNullOrEmpty(_cloudHeaderXmlStr))
                {
                    LoadUserConfig(_cloudHeaderXmlStr);
                    SaveScheme(false);
                }
            }
            // From here on, a push triggers a version check and cloud reload, and a header update
            // reloads the user file from disk.
            var consoleEventService = AppService.GetService<IConsoleEventService>();
            consoleEventService.GridHeaderPushEvent += HandleGridHeaderPushAsync;
            consoleEventService.GridHeaderUpdateEvent += ReloadUserConfigFromDisk;
        }

        // 热更新：仅刷新用户配置，避免销毁/重绘问题
        private void ReloadUserConfigFromDisk(string name, int index)
        {
            // Clearing the cached document forces GetUserConfigDocument to read the file again.
            // The dictionaries are emptied because LoadUserConfig only assigns the boards it
            // finds, so boards removed from the file would otherwise keep their old values. Errors
            // are logged and leave whatever was loaded so far.
            try
            {
                _userSchemeNotesXml = null;
                _userSchemeDictionary.Clear();
                _userBoardPinnedCountDic.Clear();
                LoadUserConfig();
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "GridHeaderSchemeManager.ReloadUserConfigFromDisk");
            }
        }


        /// <summary>
        /// Adds one attribute with the given name and value to the element.
        /// </summary>
        private void CreateAttributeNodeValue(XmlDocument xml, XmlElement node, string keyStr, string valueStr)
        {
            var attributeNode = xml.CreateAttribute(keyStr);
            attributeNode.Value = valueStr;
            node.Attributes.Append(attributeNode);
        }

        /// <summary>
        /// Writes only the IwencaiField properties that hold something: strings when non-empty,
        /// index when it is not 2, option and IwcId when positive, and the flag when true. On
        /// reload, absent properties keep what IwencaiField.from_ui_text gives them, except that
        /// Scheme becomes empty and IwcId gets a new id.
        /// </summary>
        private void SaveFieldToNode(XmlDocument xml, XmlElement node, IwencaiField field)
        {
            // 保存IwencaiField的基本属性
            if (!String.IsNullOrEmpty(field.index_name))
                CreateAttributeNodeValue(xml, node, Iwencai_property_names.index_name, field.index_name);
            if (!String.IsNullOrEmpty(field.show_name))
                CreateAttributeNodeValue(xml, node, Iwencai_property_names.show_name, field.show_name);
            if (!String.IsNullOrEmpty(field.timestamp))
                CreateAttributeNodeValue(xml, node, Iwencai_property_names.timestamp, field.timestamp);
            if (field.index != 2)
                CreateAttributeNodeValue(xml, node, Iwencai_property_names.index, field.index.ToString());
            if (!String.IsNullOrEmpty(field.unit))
                CreateAttributeNodeValue(xml, node, Iwencai_property_names.unit, field.unit);
            if (field.tracesource_flag)
                CreateAttributeNodeValue(xml, node, Iwencai_property_names.tracesource_flag, "true");
            if (!String.IsNullOrEmpty(field.type))
                CreateAttributeNodeValue(xml, node, Iwencai_property_names.type, field.type);
            //保存是否是沪深通
            if (!String.IsNullOrEmpty(field.Scheme))
                CreateAttributeNodeValue(xml, node, Iwencai_property_names.Scheme, field.Scheme);
            if (field.option > 0)
                CreateAttributeNodeValue(xml, node, Iwencai_property_names.Option, field.option.ToString());
            if(field.IwcId>0)
                CreateAttributeNodeValue(xml, node, Iwencai_property_names.iwc_field, field.IwcId.ToString());
        }

        /// <summary>
        /// Fills _systemSchemeDictionary and _systemBoardPinnedCountDic from the shipped XML.
        /// Schemes whose name is not a board_type are skipped. A missing comm_scheme node, a
        /// missing name, color, format, ID or width attribute, or an unknown color or format name
        /// throws out of the method, since there is no catch here.
        /// </summary>
        private void LoadSystemConfig(XmlDocument systemSchemeNotesXml)
        {
            foreach (XmlNode itemGroup in systemSchemeNotesXml.SelectSingleNode(_commSchemeNodeStr).ChildNodes)
            {
                if (Enum.TryParse(itemGroup.Attributes[ListHeadConstStrings.name].Value, out board_type boardType)) {
                    var groupItems = new List<RelatedQuotationDefinition>();
                    foreach (XmlNode itemNode in itemGroup.ChildNodes)
                    {
                        string name = itemNode.Attributes[ListHeadConstStrings.name].Value;
                        int itemID = 0;
                        FieldValueColor colorType = (FieldValueColor)Enum.Parse(typeof(FieldValueColor), itemNode.Attributes[ListHeadConstStrings.color].Value);
                        FieldValueFormat formatType = (FieldValueFormat)Enum.Parse(typeof(FieldValueFormat), itemNode.Attributes[ListHeadConstStrings.format].Value);
                        int width = 0;

                        // TryParse leaves 0 when the text is not a number, so a bad ID or width
                        // becomes 0 rather than an error.
                        int.TryParse(itemNode.Attributes[ListHeadConstStrings.ID].Value, out itemID);
                        int.TryParse(itemNode.Attributes[ListHeadConstStrings.width].Value, out width);
                        RelatedQuotationDefinition newItem = new RelatedQuotationDefinition(name, itemID, colorType, formatType, width);
                        // fontsize is read only for system columns; BuildItemNode doesn't write
                        // it, so user files don't carry it.
                        if (itemNode.Attributes["fontsize"] != null)
                            newItem.fontsize = itemNode.Attributes["fontsize"].Value;
                        var alignment = itemNode.Attributes[ListHeadConstStrings.Alignment];
                        if (alignment != null)
                        {
                            ColumnAlignment columnAlignment = (ColumnAlignment)Enum.Parse(typeof(ColumnAlignment), alignment.Value);
                            newItem.alignment = columnAlignment;
                        }

                        // itext columns take their id from the IwencaiField's IwcId, replacing the
                        // parsed ID attribute.
                        var itext = itemNode.Attributes["itext"];
                        if (itext != null)
                        {
                            var iwencaiField = LoadIwencaiField(itemNode, name, itext.Value);

                            // The first system column whose itext equals this literal is kept in
                            // _rzrqFieldID; later matches don't replace it.
                            if (_rzrqFieldID == null && itext.Value == "融资融券")
                            {
                                _rzrqFieldID = iwencaiField;
                            }

                            newItem.id = iwencaiField.IwcId;
                            newItem.related_obj = iwencaiField;
                            newItem.itext = itext.Value;
                        }

                        groupItems.Add(newItem);
                    }
                    // A board listed twice keeps only the later group.
                    _systemSchemeDictionary[boardType] = groupItems;
                }               
            }

            var countNode = systemSchemeNotesXml.SelectSingleNode(_pinnedCountNodeStr);
            if (countNode != null)
            {
                foreach (XmlNode node in countNode.ChildNodes)
                {
                    if (node.Attributes[ListHeadConstStrings.name] != null &&
                        node.Attributes[ListHeadConstStrings.count] != null)
                    {
                        // Unlike the scheme names above, an unknown board name here throws from
                        // Enum.Parse. An unparsable count is stored as 0.
                        board_type boardType = (board_type)Enum.Parse(
                            typeof(board_type),
                            node.Attributes[ListHeadConstStrings.name].Value);
                        
                        int count;
                        int.TryParse(node.Attributes[ListHeadConstStrings.count].Value, out count);
                        _systemBoardPinnedCountDic[boardType] = count;
                    }
                }
            }
        }

        /// <summary>
        /// For transaction_volume or transaction_amount, replaces name with the field's current
        /// display name and returns true. For any other id, name is left as it was and false is
        /// returned.
        /// </summary>
        private bool TryGetReplaceName(int fieldId, ref string name)
        {

            if (fieldId == (int)QuoteFields.transaction_volume.FieldID)
            {
                name = QuoteFields.transaction_volume.GetFieldDisplayName();
                return true;
            }
            if (fieldId == (int)QuoteFields.transaction_amount.FieldID)
            {
                name = QuoteFields.transaction_amount.GetFieldDisplayName();
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Reads user schemes from the given XML text, or from the cached user document when the
        /// text is null or empty. Each board found is assigned into _userSchemeDictionary and
        /// _userBoardPinnedCountDic. Boards not in the XML keep their existing entries, which is
        /// how InitConfigAsync lays the cloud XML over the disk data. Text that fails to parse is
        /// logged and nothing is changed.
        /// </summary>
        private void LoadUserConfig(string xmlString = null)
        {
            XmlDocument userSchemeNotesXml = null;
            if (!string.IsNullOrEmpty(xmlString))
            {
                try
                {
                    userSchemeNotesXml = new XmlDocument();
                    userSchemeNotesXml.LoadXml(xmlString);
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError($"Failed to load XML from string: {ex}");
                    return;
                }
            }
            else
            {
                userSchemeNotesXml = GetUserConfigDocument();
            }

            if (userSchemeNotesXml != null)
            {
                var commSchemeNode = userSchemeNotesXml.SelectSingleNode(_commSchemeNodeStr);
                if (commSchemeNode != null)
                {
                    foreach (XmlNode schemeNode in commSchemeNode.ChildNodes)
                    {
                        // Each scheme has its own try, so a bad board name or item is logged and
                        // only that board is skipped; boards before and after it still load.
                        try
                        {
                            var boardType = (board_type)Enum.Parse(typeof(board_type), schemeNode.Attributes[ListHeadConstStrings.name].Value);
                            // For boards in _renameVolumeHashSet, stored volume and amount column
                            // names are replaced by their current display names.
                            var needReplaceVolumeHead = _renameVolumeHashSet.Contains(boardType);

                            var groupItems = new List<RelatedQuotationDefinition>();
                            foreach (XmlNode itemNode in schemeNode.ChildNodes)
                            {
                                string name = itemNode.Attributes[ListHeadConstStrings.name].Value;
                                int itemID = 0;
                                FieldValueColor colorType = (FieldValueColor)Enum.Parse(typeof(FieldValueColor), itemNode.Attributes[ListHeadConstStrings.color].Value);
                                FieldValueFormat formatType = (FieldValueFormat)Enum.Parse(typeof(FieldValueFormat), itemNode.Attributes[ListHeadConstStrings.format].Value);
                                int width = 0;

                                int.TryParse(itemNode.Attributes[ListHeadConstStrings.ID].Value, out itemID);
                                int.TryParse(itemNode.Attributes[ListHeadConstStrings.width].Value, out width);

                                if (needReplaceVolumeHead)
                                    TryGetReplaceName(itemID, ref name);

                                //20251023 移除cmm_jlr字段
                                if (itemID != (int)QuoteFields.JLR_NEW.FieldID)
                                {
                                    // Reached only for ids other than JLR_NEW. Items with that id
                                    // are dropped on load and so vanish from the file at the next
                                    // save.
                                    RelatedQuotationDefinition newItem = new RelatedQuotationDefinition(name, itemID, colorType, formatType, width);
                                    var alignment = itemNode.Attributes[ListHeadConstStrings.Alignment];
                                    if (alignment != null)
                                    {
                                        ColumnAlignment columnAlignment = (ColumnAlignment)Enum.Parse(typeof(ColumnAlignment), alignment.Value);
                                        newItem.alignment = columnAlignment;
                                    }

                                    var itext = itemNode.Attributes["itext"];
                                    if (itext != null)
                                    {
                                        var iwencaiField = LoadIwencaiField(itemNode, name, itext.Value);
                                        // An itext column of type SLT whose ui_text contains this
                                        // literal becomes the MiniTrend column. It takes
                                        // MiniTrend's id and name and gets no related field or
                                        // itext, so it is saved back as a plain column.
                                        if (iwencaiField.type != null && iwencaiField.type.ToUpper() == "SLT" && iwencaiField.ui_text.Contains("缩略图"))
                                        {
                                            newItem.id = (int)(QuoteFields.MiniTrend.FieldID);
                                            newItem.name = QuoteFields.MiniTrend.DisplayName;
                                        }
                                        else 
                                        {
                                            newItem.id = iwencaiField.IwcId;
                                            newItem.related_obj = iwencaiField;
                                            newItem.itext = itext.Value;
                                        }

                                    }
                                    groupItems.Add(newItem);
                                }
                            }
                            // The assignment replaces any earlier list for the board, including
                            // one loaded from disk before the cloud XML.
                            _userSchemeDictionary[boardType] = groupItems;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Quote.LogError(ex.ToString());
                        }
                    }
                }

                // Pinned counts are parsed outside the per-scheme try, so an unknown board name
                // here propagates to the caller. An unparsable count becomes 0.
                var countNode = userSchemeNotesXml.SelectSingleNode(_pinnedCountNodeStr);
                if (countNode != null)
                {
                    foreach (XmlNode node in countNode.ChildNodes)
                    {
                        if (node.Attributes[ListHeadConstStrings.name] != null &&
                            node.Attributes[ListHeadConstStrings.count] != null)
                        {
                            board_type boardType = (board_type)Enum.Parse(
                                typeof(board_type),
                                node.Attributes[ListHeadConstStrings.name].Value);

                            int count;
                            int.TryParse(node.Attributes[ListHeadConstStrings.count].Value, out count);
                            _userBoardPinnedCountDic[boardType] = count;
                        }
                    }
                }
                else
                {
                    // TL之前有一份自选的列头配置，切换之后复制一份到自选和默认版
                    if (_userSchemeDictionary.ContainsKey(board_type.futures_stock_type))
                    {
                        // Without a pinned-count section, the futures_stock_type scheme, when
                        // present, is copied to watchlist_type and the method returns. The new
                        // List holds the same definition objects, so the two boards share items.
                        _userSchemeDictionary[board_type.watchlist_type] = new List<RelatedQuotationDefinition>(_userSchemeDictionary[board_type.futures_stock_type]);
                        return;
                    }
                    else if (!_userSchemeDictionary.ContainsKey(board_type.default_type)
                        && _userSchemeDictionary.ContainsKey(board_type.selfstock_type))
                    {
                        // Otherwise, the selfstock_type scheme is copied to default_type, but only
                        // when default_type has no scheme of its own.
                        _userSchemeDictionary[board_type.default_type] = new List<RelatedQuotationDefinition>(_userSchemeDictionary[board_type.selfstock_type]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an IwencaiField from the column name and itext, then overrides each property
        /// whose attribute is present. An unparsable index or option gives 0 and an unparsable flag
        /// gives false. Scheme becomes empty when absent. IwcId comes from
        /// IwencaiIdManager.CreateId, with the stored id when the attribute exists and without one
        /// otherwise.
        /// </summary>
        private IwencaiField LoadIwencaiField(XmlNode node, string name, string itext)
        {
            var field = IwencaiField.from_ui_text(name, itext);
            XmlAttribute attr;
            
            // 加载IwencaiField的属性
            attr = node.Attributes[Iwencai_property_names.index_name];
            if (attr != null)
                field.index_name = attr.Value;
                
            attr = node.Attributes[Iwencai_property_names.show_name];
            if (attr != null)
                field.show_name = attr.Value;
                
            attr = node.Attributes[Iwencai_property_names.timestamp];
            if (attr != null)
                field.timestamp = attr.Value;
                
            attr = node.Attributes[Iwencai_property_names.index];
            if (attr != null)
            {
                int indexValue = 0;
                int.TryParse(attr.Value, out indexValue);
                field.index = indexValue;
            }
                
            attr = node.Attributes[Iwencai_property_names.unit];
            if (attr != null)
                field.unit = attr.Value;
                
            attr = node.Attributes[Iwencai_property_names.tracesource_flag];
            if (attr != null)
            {
                bool flag = false;
                bool.TryParse(attr.Value, out flag);
                field.tracesource_flag = flag;
            }
                
            attr = node.Attributes[Iwencai_property_names.type];
            if (attr != null)
                field.type = attr.Value;
            //读取选项值
            attr= node.Attributes[Iwencai_property_names.Option];
            if (attr != null)
            {
                int option = 0;
                int.TryParse(attr.Value, out option);
                field.option = option;
            }
                
            attr = node.Attributes[Iwencai_property_names.Scheme];
            if (attr != null)
                field.Scheme = attr.Value;
            else
                field.Scheme = string.Empty;

            attr = node.Attributes[Iwencai_property_names.iwc_field];
            if (attr != null)
            {
                int id = 0;
                int.TryParse(attr.Value, out id);
                field.IwcId = IwencaiIdManager.CreateId(id);
            }
            else
            {
                field.IwcId = IwencaiIdManager.CreateId();
            }
            return field;
        }

        /// <summary>
        /// Builds an empty weldalio document with comm_scheme and scheme_pinned_count and writes it
        /// to disk. A failed write is logged, and the document is still returned.
        /// </summary>
        private XmlDocument CreateConfigDocument()
        {
            // A cached document is returned as is, and nothing is written.
            if (_userSchemeNotesXml == null)
            {
                _userSchemeNotesXml = new XmlDocument();

                var declaration = _userSchemeNotesXml.CreateXmlDeclaration("1.0", "utf-8", null);
                _userSchemeNotesXml.AppendChild(declaration);

                var configNode = _userSchemeNotesXml.CreateElement("weldalio");
                _userSchemeNotesXml.AppendChild(configNode);

                var schemeNode = _userSchemeNotesXml.CreateElement("comm_scheme");
                configNode.AppendChild(schemeNode);

                var countNode = _userSchemeNotesXml.CreateElement("scheme_pinned_count");
                configNode.AppendChild(countNode);

                try
                {
                    // _directory is set by the UserConfigPath getter. GetUserConfigDocument reads
                    // UserConfigPath before calling this method, so the directory is known by now.
                    Directory.CreateDirectory(_directory);
                    // File.Create creates or truncates the file, so an unreadable existing file is
                    // replaced by the empty skeleton.
                    File.Create(UserConfigPath).Close();
                    _userSchemeNotesXml.Save(UserConfigPath);
                }
                catch (Exception ex)
                {
                    LogHelper.Quote.LogError(ex.ToString());
                }

                return _userSchemeNotesXml;
            }
            else
            {
                return _userSchemeNotesXml;
            }
        }

        /// <summary>
        /// Loads the user document once and caches it. A missing file, or one that fails to parse,
        /// leads to a new empty skeleton, which is also written over the file on disk.
        /// </summary>
        private XmlDocument GetUserConfigDocument()
        {
            if (_userSchemeNotesXml == null)
            {
                if (File.Exists(UserConfigPath))
                {
                    try
                    {
                        _userSchemeNotesXml = new XmlDocument();
                        _userSchemeNotesXml.Load(UserConfigPath);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Quote.LogError(ex.ToString());
                        _userSchemeNotesXml = null;
                        return CreateConfigDocument();
                    }
                }
                else
                {
                    return CreateConfigDocument();
                }
            }
            return _userSchemeNotesXml;
        }

        /// <summary>
        /// Loads the shipped header XML from modules\grid_config under the application directory,
        /// once. When the file is missing, null is returned and the next call tries again. When
        /// loading fails, the error is logged and the empty XmlDocument, still cached, is returned.
        /// </summary>
        private XmlDocument GetSystemConfigDocument()
        {
            if (_systemSchemeNotesXml == null)
            {
                string systemSchemeNewPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules\\grid_config\\grid_headers.xml");

                if (File.Exists(systemSchemeNewPath))
                {
                    _systemSchemeNotesXml = new XmlDocument();

                    try
                    {
                        _systemSchemeNotesXml.Load(systemSchemeNewPath);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Quote.LogError(ex.ToString());
                    }
                }
            }
            return _systemSchemeNotesXml;
        }

        /// <summary>
        /// True when at least one definition has either id; the int id is compared numerically with
        /// the uint values.
        /// </summary>
        private bool HasFields(List<RelatedQuotationDefinition> list, uint field1, uint field2)
        {
            return list.Any(dr => dr.id == field1 || dr.id == field2);
        }

        /// <summary>
        /// Changes matching definitions in place, giving them the mapped field's id and display
        /// name. Definitions whose id isn't a key stay as they are.
        /// </summary>
        private void ApplyFieldMappings(List<RelatedQuotationDefinition> list, Dictionary<uint, QuoteField> fieldMappings)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (fieldMappings.TryGetValue((uint)list[i].id, out var mappedField))
                {
                    list[i].id = (int)mappedField.FieldID;
                    list[i].name = mappedField.GetFieldDisplayName();
                }
            }
        }

        /// <summary>
        /// Sends the XML text with the version last recorded for this module. When the service
        /// answers without error, the returned version is recorded so the next upload starts from
        /// it. Errors are logged and leave the stored version unchanged.
        /// </summary>
        private async Task UploadToUGCServerAsync(string xmlString)
        {
            var curVer = UgcVersionConfigManager.Instance.GetVersion(UgcBizTypes.SecurityGridHeaderSettingBizType, UgcBizTypes.SecurityGridHeaderDataModule);
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict[UgcBizTypes.SecurityGridHeaderDataModule] = xmlString;
            var dataVer = await UgcWebHelper.ModifyAsync(UgcBizTypes.SecurityGridHeaderSettingBizType, UgcBizTypes.SecurityGridHeaderDataModule, curVer, dict);
            if (dataVer.IsError)
            {
                APMLogger.AddTradeExceptionAndLocal(null, "GridHeaderSchemeManager.UploadToUGCServerAsync " + dataVer.ErrorMsg);
                return;
            }
            UgcVersionConfigManager.Instance.SetVersion(UgcBizTypes.SecurityGridHeaderSettingBizType, UgcBizTypes.SecurityGridHeaderDataModule, dataVer.Data);
        }

        /// <summary>
        /// Handles a push whose text is a JSON array of module/ver entries, acting only on the
        /// first entry for the header module. If its ver isn't a number or isn't newer than the
        /// stored version, handling stops. Otherwise the cloud XML is fetched again, applied and
        /// saved without upload. Example: with stored version 5, push ver 7 leads to a fetch, while
        /// push ver 5 does nothing. Being async void, it catches and logs all errors here.
        /// </summary>
        private async void HandleGridHeaderPushAsync(string pushDataStr)
        {
            try
            {
                var pushes = JsonHelper.GetJArrayByString(pushDataStr);
                if (pushes == null) return;
                foreach (var p in pushes)
                {
                    if (p == null) continue;
                    var module = p["module"]?.ToString();
                    var verStr = p["ver"]?.ToString();
                    if (module != UgcBizTypes.SecurityGridHeaderDataModule) continue;
                    if (!int.TryParse(verStr, out var pushVer)) break;
                    var curVer = UgcVersionConfigManager.Instance.GetVersion(UgcBizTypes.SecurityGridHeaderSettingBizType, UgcBizTypes.SecurityGridHeaderDataModule);
                    if (curVer >= pushVer) break;
                    // Clearing the cached text first means a fetch that finds nothing newer leaves
                    // it empty, so earlier cloud XML isn't applied again.
                    _cloudHeaderXmlStr = null;
                    await RequestCloudHeaderDataAsync();
                    if (!string.IsNullOrEmpty(_cloudHeaderXmlStr))
                    {
                        LoadUserConfig(_cloudHeaderXmlStr);
                        SaveScheme(false);
                    }
                    break;
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddTradeExceptionAndLocal(ex, "GridHeaderSchemeManager.HandleGridHeaderPushAsync");
            }
        }


        /// <summary>
        /// Queries the cloud for the header module. The XML text is kept only when the server
        /// version is greater than the stored one and the JSON payload is an array whose first
        /// element has a value. The stored version is advanced to the server version before the
        /// text is kept. In every other case _cloudHeaderXmlStr is left as it was.
        /// </summary>
        private async Task RequestCloudHeaderDataAsync()
        {
            var result = await UgcWebHelper.QueryAsync(UgcBizTypes.SecurityGridHeaderSettingBizType, new List<string> { UgcBizTypes.SecurityGridHeaderDataModule });
            if (result.IsError || !result.Data.Any())
            {
                return;
            }
            var after = result.Data.Find(r => r.Module == UgcBizTypes.SecurityGridHeaderDataModule);
            if (after == null)
            {
                return;
            }
            var curVer = UgcVersionConfigManager.Instance.GetVersion(UgcBizTypes.SecurityGridHeaderSettingBizType, UgcBizTypes.SecurityGridHeaderDataModule);
            if (after.Version <= curVer)
            {
                return;
            }
            var jstr = JsonHelper.GetJArrayByString(after.JsonString);
            if (jstr == null)
            {
                return;
            }
            if (jstr.Count == 0 || jstr[0]["value"] == null)
            {
                return;
            }
            UgcVersionConfigManager.Instance.SetVersion(UgcBizTypes.SecurityGridHeaderSettingBizType, UgcBizTypes.SecurityGridHeaderDataModule, after.Version);
            _cloudHeaderXmlStr = jstr[0]["value"].ToString();
        }

        /// <summary>
        /// Any of the four rise-amount fields yields the rise/fall field for the current mode from
        /// RiseFallModeHelper, and any of the four percentage fields yields the percentage field;
        /// both cases return true. For other ids, quoteField is untouched and false is returned.
        /// </summary>
        public bool GetRiseQuoteField(uint fieldId, ref QuoteField quoteField)
        {
            if (RiseAmountFields.Any(f => f.FieldID == fieldId))
            {
                quoteField = RiseFallModeHelper.GetRiseFallField();
                return true;
            }
            if (RisePercentageFields.Any(f => f.FieldID == fieldId))
            {
                quoteField = RiseFallModeHelper.GetRiseFallPercentField();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps any rise-amount field to futures_rise_amount and any rise-percentage field to
        /// rise_percentage; other ids come back unchanged.
        /// </summary>
        public uint GetDefaultRiseQuoteField(uint fieldId)
        {
            if (RiseAmountFields.Any(f => f.FieldID == fieldId))
            {
                return QuoteFields.futures_rise_amount.FieldID;
            }
            if (RisePercentageFields.Any(f => f.FieldID == fieldId))
            {
                return QuoteFields.rise_percentage.FieldID;
            }
            return fieldId;
        }
    }
}
