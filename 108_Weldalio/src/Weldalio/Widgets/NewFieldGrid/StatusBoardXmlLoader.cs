/*
 * Loads status board field lists and an up/down status per section from a system XML file and a
 * per-user XML file, lets callers edit the user lists in memory, and writes them back when
 * disposed. Both files are read from a Handicap root element. Each child element of that root is a
 * section keyed by its element name, and holds StatusBoard, StatusBoard_Nomal_Add and UserStatus
 * children. ReadSystemConfig and ReadUserConfig parse on first use and cache the result. The user
 * config falls back to the system file when the user file is missing or unreadable. A static
 * instance is created on first access to StatusBoardInstance. The public edit methods change the
 * cached user model and set change flags, and Dispose saves only when a flag is set, then drops
 * the static instance so the next access reloads both files.
 */
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using MD = Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.NewFieldGrid
{
    public class StatusBoardXmlLoader : IDisposable
    {
        private readonly string SysConfigFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules", @"tape_config", "SystemStatusBoardConfig.xml");
        /// <summary>
        /// The per-user path is built once, from the user name current when the loader is
        /// constructed.
        /// </summary>
        private readonly string UsrConfigFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Weldalio.Sdk.Helpers.GetCurUserName(), "StatusBoardConfig.xml");
        private Dictionary<Field, MD.RelatedQuotationDefinition> mustAddFieldDefinitions = new Dictionary<Field, MD.RelatedQuotationDefinition>();
        /// <summary>
        /// Both LoadHelper overloads write into this map through the indexer, so a key already
        /// present is replaced instead of making the call throw.
        /// </summary>
        private Dictionary<Field, MD.RelatedQuotationDefinition> _UserConfigFieldDefinitions = new Dictionary<Field, MD.RelatedQuotationDefinition>();
        /// <summary>
        /// Set by AddFileds and DeleteFileds, and cleared by RestoreDefault. SaveUserConfig writes
        /// the file only when this flag or StatusChanged is set.
        /// </summary>
        private bool FieldChanged = false;
        private bool StatusChanged = false;
        private LocalConfigDataModel _ReadSystemConfig;
        private LocalConfigDataModel _ReadUserConfig;
        public LocalConfigDataModel ReadSystemConfig
        {
            get
            {
                if (_ReadSystemConfig == null)
                {
                    var doc = GetSystemXmlDocumentObejct();
                    this._ReadSystemConfig = LoadConfig(doc);
                }
                return _ReadSystemConfig;
            }
        }
        public LocalConfigDataModel ReadUserConfig
        {
            get
            {
                if (_ReadUserConfig == null)
                {
                    // If loading throws, for example on a bad color or format attribute or a
                    // section missing a child node, the user file is deleted. The reload then
                    // reads the system file through GetUsrXmlDocumentObejct. An error in that
                    // second load is not caught.
                    try
                    {
                        this._ReadUserConfig = LoadConfig(GetUsrXmlDocumentObejct());
                    }
                    catch
                    {
                        if (File.Exists(UsrConfigFilePath))
                        {
                            File.Delete(UsrConfigFilePath);
                        }
                        this._ReadUserConfig = LoadConfig(GetUsrXmlDocumentObejct());                        
                    }
                }
                return _ReadUserConfig;
            }
        }
        public static StatusBoardXmlLoader _StatusBoardInstance;
        public static StatusBoardXmlLoader StatusBoardInstance
        {
            get
            {
                if (_StatusBoardInstance == null)
                {
                    _StatusBoardInstance = new StatusBoardXmlLoader();
                    return _StatusBoardInstance;
                }
                else
                {
                    return _StatusBoardInstance;
                }

            }
        }
        /// <summary>
        /// Builds the model from three separate walks over the same Handicap sections: current
        /// fields, addable fields and status.
        /// </summary>
        private LocalConfigDataModel LoadConfig(XmlDocument doc)
        {
            return new LocalConfigDataModel() { CurrentQuotationDefinitions = GetDocFields(doc), CanAddQuotationDefinitions = GetNormalAddDefinitions(doc), Status = GetCurrentStatus(doc) };
        }
        public StatusBoardXmlLoader()
        {
            // Every item element anywhere in the system file is loaded into
            // _UserConfigFieldDefinitions. Any exception is swallowed, so construction does not
            // fail on a missing or malformed system file.
            try
            {
                if (File.Exists(UsrConfigFilePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(SysConfigFilePath);
                    if (_UserConfigFieldDefinitions.Count <= 0)
                    {
                        var comm_scheme_node = doc.SelectNodes("//item");
                        LoadHelper(comm_scheme_node);
                    }
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(SysConfigFilePath);
                    if (_UserConfigFieldDefinitions.Count <= 0)
                    {
                        var comm_scheme_node = doc.SelectNodes("//item");
                        LoadHelper(comm_scheme_node);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the user document when that file exists and parses, and otherwise the system
        /// document. When the user file fails to load it is deleted and the system file is used
        /// instead. A failure to load the system file inside the catch propagates to the caller.
        /// </summary>
        private XmlDocument GetUsrXmlDocumentObejct()
        {
            try
            {
                if (!File.Exists(UsrConfigFilePath))
                {
                    var doc1 = new XmlDocument();
                    doc1.Load(SysConfigFilePath);
                    return doc1;
                }

                var doc = new XmlDocument();
                doc.Load(UsrConfigFilePath);
                return doc;
            }
            catch (Exception)
            {
                if (File.Exists(UsrConfigFilePath))
                {
                    File.Delete(UsrConfigFilePath);
                }
                var doc1 = new XmlDocument();
                doc1.Load(SysConfigFilePath);
                return doc1;
            }

        }

        /// <summary>
        /// Returns null instead of throwing when the system file can't be loaded.
        /// </summary>
        private XmlDocument GetSystemXmlDocumentObejct()
        {
            try
            {
                var doc1 = new XmlDocument();
                doc1.Load(SysConfigFilePath);
                return doc1;
            }
            catch (Exception)
            {
                return null;
            }

        }
        private Dictionary<string, ICollection<MD.RelatedQuotationDefinition>> GetNormalAddDefinitions(XmlDocument doc)
        {
            var result = new Dictionary<string, ICollection<MD.RelatedQuotationDefinition>>();
            // Dictionary.Add throws when two sections share an element name.
            foreach (XmlElement elempri in doc.SelectSingleNode("Handicap").ChildNodes)
            {

                result.Add(elempri.Name, LoadHelper(elempri.SelectSingleNode("StatusBoard_Nomal_Add")));
            }
            return result;
        }
        /// <summary>
        /// Filled lazily. If the StatusBoard_Kcb_Cyb node is absent, the map stays empty and the
        /// load is tried again on every access.
        /// </summary>
        public Dictionary<Field, MD.RelatedQuotationDefinition> MustAddFieldDefinitions
        {
            get
            {
                if (mustAddFieldDefinitions.Count < 1)
                    AddMustField();
                return mustAddFieldDefinitions;
            }
        }
        public Dictionary<Field, MD.RelatedQuotationDefinition> UserConfigFieldDefinitions
        {
            get
            {
                return _UserConfigFieldDefinitions;
            }
        }

        private void AddMustField()
        {
            // Reads the children of the first StatusBoard_Kcb_Cyb element found anywhere in the
            // system file.
            var mustAddConfig = GetSystemXmlDocumentObejct().SelectSingleNode("//StatusBoard_Kcb_Cyb")?.ChildNodes;
            if (mustAddConfig == null)
                return;
            foreach (XmlNode node in mustAddConfig)
            {
                var name = node.Attributes["name"].Value;
                var id = 0;
                // Enum.Parse throws on a name that is not a declared enum member, while
                // int.TryParse below leaves id at 0 for bad text, so id="abc" yields field 0.
                var color = (MD.FieldValueColor)Enum.Parse(typeof(MD.FieldValueColor), node.Attributes["color"].Value);
                var format = (MD.FieldValueFormat)Enum.Parse(typeof(MD.FieldValueFormat), node.Attributes["format"].Value);
                int.TryParse(node.Attributes["id"].Value, out id);
                var def = new MD.RelatedQuotationDefinition(name, id, color, format, 0);
                var field = new QuoteField((uint)id, name, FieldDataType.Radix10);
                mustAddFieldDefinitions[field] = def;
            }
        }
        /// <summary>
        /// Replaces the user list for key with v.Copy() of each system entry, not with the system
        /// entries themselves. FieldChanged is reset, so a restore alone is not saved on Dispose
        /// unless a status change is also pending.
        /// </summary>
        public void RestoreDefault(string key)
        {
            FieldChanged = false;
            ReadUserConfig.CurrentQuotationDefinitions[key].Clear();
            foreach (var v in ReadSystemConfig.CurrentQuotationDefinitions[key])
            {
                ReadUserConfig.CurrentQuotationDefinitions[key].Add(v.Copy());
            }
        }

        private Dictionary<string, ICollection<MD.RelatedQuotationDefinition>> GetDocFields(XmlDocument doc)
        {
            var result = new Dictionary<string, ICollection<MD.RelatedQuotationDefinition>>();
            foreach (XmlElement elempri in doc.SelectSingleNode("Handicap").ChildNodes)
            {

                result.Add(elempri.Name, LoadHelper(elempri.SelectSingleNode("StatusBoard")));
            }
            return result;
        }
        private void LoadHelper(System.Xml.XmlNodeList comm_scheme_node)
        {
            foreach (XmlNode node in comm_scheme_node)
            {
                var name = node.Attributes["name"].Value;
                var id = 0;
                var color = (MD.FieldValueColor)Enum.Parse(typeof(MD.FieldValueColor), node.Attributes["color"].Value);
                var format = (MD.FieldValueFormat)Enum.Parse(typeof(MD.FieldValueFormat), node.Attributes["format"].Value);
                int.TryParse(node.Attributes["id"].Value, out id);
                var def = new MD.RelatedQuotationDefinition(name, id, color, format, 0);
                var field = new QuoteField((uint)id, name, FieldDataType.Radix10);
                _UserConfigFieldDefinitions[field] = def;
            }
        }
        /// <summary>
        /// Reads each child item of a section node into a definition and records it in
        /// _UserConfigFieldDefinitions. A null ParentNode, meaning a section without that child,
        /// throws here and out of LoadConfig.
        /// </summary>
        private List<MD.RelatedQuotationDefinition> LoadHelper(XmlNode ParentNode)
        {
            List<MD.RelatedQuotationDefinition> list = new List<RelatedQuotationDefinition>();
            foreach (XmlNode node in ParentNode.ChildNodes)
            {
                var name = node.Attributes["name"].Value;
                var id = 0;
                var color = (MD.FieldValueColor)Enum.Parse(typeof(MD.FieldValueColor), node.Attributes["color"].Value);
                var format = (MD.FieldValueFormat)Enum.Parse(typeof(MD.FieldValueFormat), node.Attributes["format"].Value);
                int.TryParse(node.Attributes["id"].Value, out id);
                var def = new MD.RelatedQuotationDefinition(name, id, color, format, 0);
                var field = new QuoteField((uint)id, name, FieldDataType.Radix10);
                // An item is kept if the token is level 2, or the Level2Audit switch is off, or
                // its id is not in UnSurportIds. For example, id 123 listed in UnSurportIds, with
                // a non-level-2 token and the switch on, is dropped from both the list and the
                // map.
                if (AuthTokenExtension.IsLevel2(NewProtocol.CurrentToken.AuthPassport) ||
                    !OperationSwitches.Instance.IsOpen(Weldalio.Sdk.Operations.Defines.OperationDefines.Level2Audit, false) ||
                    !list_head_scheme_manager.UnSurportIds.Contains((uint)id))
                {
                    _UserConfigFieldDefinitions[field] = def;
                    list.Add(def);
                }
            }
            return list;
        }
        /// <summary>
        /// The user list is cleared first, so after this call it holds exactly the given fields, in
        /// order. FieldChanged is set even if some additions fail.
        /// </summary>
        public void AddFileds(ICollection<Field> fields, string key)
        {
            ReadUserConfig.CurrentQuotationDefinitions[key].Clear();
            FieldChanged = true;
            fields.ToList().ForEach(it =>
            {
                AddFiled(it, key);
            });
        }
        /// <summary>
        /// Looks up the field id first in the system current list and then in the system addable
        /// list, so a known field keeps its configured color and format. An unknown field gets
        /// Generic color and no format. Convert.ToInt32 throws for ids above int.MaxValue, which
        /// returns false. A duplicate still returns true.
        /// </summary>
        private bool? AddFiled(Field field, string key)
        {
            try
            {
                var def = StatusBoardInstance.ReadSystemConfig.CurrentQuotationDefinitions[key].Where(it => it.id == (long)field.FieldID).FirstOrDefault();
                if (def == null)
                {
                    def = StatusBoardInstance.ReadSystemConfig.CanAddQuotationDefinitions[key].Where(it => it.id == (long)field.FieldID).FirstOrDefault();
                }
                if (def != null)
                {
                    AddFiled(def, key);
                }
                else
                {
                    var d = new MD.RelatedQuotationDefinition(field.DisplayName, Convert.ToInt32(field.FieldID), FieldValueColor.Generic, FieldValueFormat.None, 0);
                    AddFiled(d, key);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns null when the list already contains the definition, true when it is added, and
        /// false when the call throws, for example on an unknown key.
        /// </summary>
        private bool? AddFiled(RelatedQuotationDefinition FieldDefinition, string key)
        {
            try
            {
                if (ReadUserConfig.CurrentQuotationDefinitions[key].Contains(FieldDefinition))
                    return null;
                ReadUserConfig.CurrentQuotationDefinitions[key].Add(FieldDefinition);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Unlike AddFileds, this keeps the existing list and removes only the matching ids.
        /// </summary>
        public void DeleteFileds(ICollection<Field> fields, string key)
        {
            FieldChanged = true;
            fields.ToList().ForEach(it =>
            {
                DeleteField(it, key);
            });
        }
        private Dictionary<string, UserStatus> GetCurrentStatus(XmlDocument doc)
        {
            var result = new Dictionary<string, UserStatus>();
            foreach (XmlElement elempri in doc.SelectSingleNode("Handicap").ChildNodes)
            {
                var value = elempri.SelectSingleNode("UserStatus").Attributes["value"].InnerText;
                // Only "0" maps to Up, and any other text, such as "1" or "", maps to Down.
                result.Add(elempri.Name, value == "0" ? UserStatus.Up : UserStatus.Down);
            }
            return result;
        }
        public void SetCurrentUserSatus(UserStatus status, string key)
        {
            // The flag is overwritten on each call. A later call that repeats the current value
            // clears a change set by an earlier call.
            StatusChanged = status != ReadUserConfig.Status[key];
            ReadUserConfig.Status[key] = status;
        }

        /// <summary>
        /// Removes the first definition whose id matches. Returns null when there is none and false
        /// when the key is unknown.
        /// </summary>
        private bool? DeleteField(Field field, string key)
        {
            try
            {
                var def = ReadUserConfig.CurrentQuotationDefinitions[key].Where(it => it.id == (long)field.FieldID).FirstOrDefault();
                if (def == null)
                    return null;
                ReadUserConfig.CurrentQuotationDefinitions[key].Remove(def);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Clearing the static field makes the next StatusBoardInstance access build a new loader
        /// that rereads both files.
        /// </summary>
        public void Dispose()
        {
            SaveUserConfig();
            _StatusBoardInstance = null;
        }

        /// <summary>
        /// Writes the same four attributes that the LoadHelper overloads read. If FirstDeclaredName
        /// gives null, the enum's ToString is used.
        /// </summary>
        private XmlNode RelationToXmlNode(XmlElement newnode, MD.RelatedQuotationDefinition row)
        {
            newnode.SetAttribute("name", row.name);
            newnode.SetAttribute("id", row.id.ToString());
            newnode.SetAttribute("color", row.m_color.FirstDeclaredName() ?? row.m_color.ToString());
            newnode.SetAttribute("format", row.m_format.FirstDeclaredName() ?? row.m_format.ToString());
            return newnode;
        }
        /// <summary>
        /// Starts from the current user document, or from the system document when no usable user
        /// file exists. For each section it rebuilds StatusBoard from the in-memory list and writes
        /// UserStatus as "0" for Up and "1" otherwise. The result is saved to the user path.
        /// </summary>
        private void SaveUserConfig()
        {
            if (FieldChanged || StatusChanged)
            {
                XmlDocument doc = GetUsrXmlDocumentObejct();
                foreach (XmlElement elempri in doc.SelectSingleNode("Handicap").ChildNodes)
                {
                    var Node = elempri.SelectSingleNode("StatusBoard");
                    Node.RemoveAll();
                    foreach (MD.RelatedQuotationDefinition row in ReadUserConfig.CurrentQuotationDefinitions[elempri.Name])
                    {
                        XmlElement newNode = doc.CreateElement("item");
                        Node.AppendChild(RelationToXmlNode(newNode, row));
                    }
                    elempri.SelectSingleNode("UserStatus").Attributes["value"].Value = ReadUserConfig.Status[elempri.Name] == UserStatus.Up ? "0" : "1";
                }
                //防止新产品加入后，使用新老用户库，没有保存过加入的新品种
                foreach (XmlNode node in GetSystemXmlDocumentObejct().SelectSingleNode("Handicap").ChildNodes)
                {
                    if (doc.SelectSingleNode("Handicap").SelectSingleNode(node.Name) == null)
                    {
                        // A node belonging to the system document has to be imported into this
                        // document before it can be appended, and the deep import copies the whole
                        // section.
                        var importNode = doc.ImportNode(node, true);
                        doc.SelectSingleNode("Handicap").AppendChild(importNode);

                    }
                }
                doc.Save(UsrConfigFilePath);
            }
        }
    }
    public static class XmlNodeExtension
    {
        /// <summary>
        /// Converts definitions back to fields with the same id, name and Radix10 type used when
        /// loading.
        /// </summary>
        public static ICollection<Field> ToFields(this ICollection<MD.RelatedQuotationDefinition> list)
        {
            List<Field> fields = new List<Field>();
            foreach (var v in list)
            {
                fields.Add(new QuoteField((uint)v.id, v.name, FieldDataType.Radix10));
            }
            return fields;
        }
    }
}
