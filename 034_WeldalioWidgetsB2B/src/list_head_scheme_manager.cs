/*
 * Reads an embedded XML resource of grid column schemes and keeps them in a lazily created,
 * process-wide singleton. Each scheme node yields a list of column definitions keyed by board
 * type, plus optional links from that board type to "hq", "cw" and "special" board types. The
 * private constructor caches the parsed document through get_system_config_doc and then runs
 * load_system_config over it. Columns with an itext attribute get an attached field object, built
 * by load_Intrade_field or load_Iwencai_field. Callers read the cached definitions through
 * get_items_defs or get_system_items_defs, which return fresh lists of Copy() results.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.HeadScheme;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.B2B
{
    public sealed class list_head_scheme_manager
    {
        public delegate void NotifyGridChangedHandler(intrade_board_type type);

        /// <summary>
        /// Public event fields that are declared here for other code to raise and subscribe to.
        /// </summary>
        public EventHandler SchemeChanged;
        public EventHandler SchemeContentChanged;
        public System.Timers.Timer TimedUpdatesTimer;
        /// <summary>
        /// Set while loading to the first Iwencai column whose itext matches the literal checked in
        /// load_system_config.
        /// </summary>
        public IwencaiField R_field;
        /// <summary>
        /// Raised by NofityGridChanged.
        /// </summary>
        public NotifyGridChangedHandler GridChanged;

        /// <summary>
        /// Only the default enum value has an entry here.
        /// </summary>
        public static Dictionary<intrade_board_type, string> board_names = new Dictionary<intrade_board_type, string>()
        {
            { default(intrade_board_type), "未知" }
        };

        static list_head_scheme_manager _instance = null;
        static readonly object lockhelper = new object();

        /// <summary>
        /// Returned by get_favorite_type, used as the fallback in get_block_type, and counted as in
        /// use by IsUsed.
        /// </summary>
        intrade_board_type m_favorite_choose_type;
        XmlDocument system_xml;
        /// <summary>
        /// Board type to its visible column definitions. It is filled once per scheme node with
        /// Add, so a second scheme with the same type name throws.
        /// </summary>
        Dictionary<intrade_board_type, List<RelatedQuotationDefinition>> system_comm = new Dictionary<intrade_board_type, List<RelatedQuotationDefinition>>();
        /// <summary>
        /// The dictionaries on this line and the next two are keyed by a scheme's own board type
        /// and filled from the optional hq, cw and special attributes of that scheme node.
        /// </summary>
        Dictionary<intrade_board_type, intrade_board_type> hq_b2b_board_types = new Dictionary<intrade_board_type, intrade_board_type>();
        Dictionary<intrade_board_type, intrade_board_type> cw_b2b_board_types = new Dictionary<intrade_board_type, intrade_board_type>();
        Dictionary<intrade_board_type, intrade_board_type> special_b2b_board_types = new Dictionary<intrade_board_type, intrade_board_type>();
        /// <summary>
        /// Int id to board type. get_block_type and IsUsed read it.
        /// </summary>
        Dictionary<int, intrade_board_type> block_b2b_board_types = new Dictionary<int, intrade_board_type>();

        public static list_head_scheme_manager instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two racing threads from each building one.
                if (_instance == null)
                {
                    lock (lockhelper)
                    {
                        if (_instance == null)
                        {
                            _instance = new list_head_scheme_manager();
                        }
                    }
                }
                return _instance;
            }
        }

        private list_head_scheme_manager()
        {
            if (get_system_config_doc() != null)
            {
                load();
            }
        }

        /// <summary>
        /// Calling this again on the existing instance re-adds types already in system_comm, so
        /// Dictionary.Add throws for the first repeated scheme.
        /// </summary>
        public void load()
        {
            load_system_config();
        }

        void load_system_config()
        {
            var _doc = get_system_config_doc();
            if (_doc == null)
            {
                return;
            }
            // Each child of comm_scheme is one scheme. A missing comm_scheme node makes ChildNodes
            // throw a NullReferenceException, and an unknown name attribute makes Enum.Parse
            // throw, because both lines sit outside the try.
            foreach (XmlNode _scheme_node in _doc.SelectSingleNode("/weldalio/comm_scheme").ChildNodes)
            {
                var _type = Enum.Parse<intrade_board_type>(_scheme_node.Attributes[ListHeadConstStrings.name].Value);
                // A bad hq, cw or special value is swallowed, but the mappings set before it
                // remain. For example, a valid hq and an invalid cw leave hq mapped and skip both
                // cw and special.
                try
                {
                    if (_scheme_node.Attributes["hq"] != null)
                    {
                        hq_b2b_board_types[_type] = Enum.Parse<intrade_board_type>(_scheme_node.Attributes["hq"].Value);
                    }
                    if (_scheme_node.Attributes["cw"] != null)
                    {
                        cw_b2b_board_types[_type] = Enum.Parse<intrade_board_type>(_scheme_node.Attributes["cw"].Value);
                    }
                    if (_scheme_node.Attributes["special"] != null)
                    {
                        special_b2b_board_types[_type] = Enum.Parse<intrade_board_type>(_scheme_node.Attributes["special"].Value);
                    }
                }
                catch (Exception)
                {
                }

                var _defs = new List<RelatedQuotationDefinition>();
                foreach (XmlNode _field_node in _scheme_node.ChildNodes)
                {
                    // name, color, format, ID and width must all be present, or the .Value access
                    // throws. A non-numeric ID or width silently becomes 0 through TryParse.
                    string _name = _field_node.Attributes[ListHeadConstStrings.name].Value;
                    int _id = 0;
                    var _color = Enum.Parse<FieldValueColor>(_field_node.Attributes[ListHeadConstStrings.color].Value);
                    var _format = Enum.Parse<FieldValueFormat>(_field_node.Attributes[ListHeadConstStrings.format].Value);
                    int _width = 0;
                    int.TryParse(_field_node.Attributes[ListHeadConstStrings.ID].Value, out _id);
                    int.TryParse(_field_node.Attributes[ListHeadConstStrings.width].Value, out _width);
                    var _def = new RelatedQuotationDefinition(_name, _id, _color, _format, _width);
                    if (_field_node.Attributes["fontsize"] != null)
                    {
                        _def.fontsize = _field_node.Attributes["fontsize"].Value;
                    }
                    var _alignment_attr = _field_node.Attributes[ListHeadConstStrings.Alignment];
                    if (_alignment_attr != null)
                    {
                        _def.alignment = Enum.Parse<ColumnAlignment>(_alignment_attr.Value);
                    }
                    var _itext_attr = _field_node.Attributes["itext"];
                    if (_itext_attr != null)
                    {
                        // "intrade" columns keep the ID attribute as their id. Any other itext
                        // value builds an Iwencai field, and that field's IwcId replaces the id.
                        if (_itext_attr.Value == "intrade")
                        {
                            var _intrade_field = load_Intrade_field(_field_node, _name);
                            _def.intradeid = _intrade_field.IntradeID;
                            _def.itext = _itext_attr.Value;
                            _def.related_obj = _intrade_field;
                        }
                        else
                        {
                            var _iwc_field = load_Iwencai_field(_field_node, _name, _itext_attr.Value);
                            // The R_field null check keeps the first matching field, so later
                            // columns with the same itext do not replace it.
                            if (R_field is null && _itext_attr.Value == "融资融券")
                            {
                                R_field = _iwc_field;
                            }
                            _def.id = _iwc_field.IwcId;
                            _def.related_obj = _iwc_field;
                            _def.itext = _itext_attr.Value;
                        }
                    }
                    // The hide check runs after the id may have been replaced by IwcId, so it sees
                    // the final id.
                    if (!Helpers.IsNeedHideGridHeader(_def.id))
                    {
                        _defs.Add(_def);
                    }
                }
                system_comm.Add(_type, _defs);
            }
        }

        /// <summary>
        /// Starts from IwencaiField.from_ui_text and overlays each optional attribute. Absent
        /// attributes leave the factory's value, except Scheme, which becomes an empty string, and
        /// IwcId, which gets CreateId() with no argument. Unparsable index or option values become
        /// 0, and an unparsable tracesource flag becomes false.
        /// </summary>
        IwencaiField load_Iwencai_field(XmlNode node, string name, string itext)
        {
            var _field = IwencaiField.from_ui_text(name, itext);
            var _attr = node.Attributes[Iwencai_property_names.index_name];
            if (_attr != null)
            {
                _field.index_name = _attr.Value;
            }
            _attr = node.Attributes[Iwencai_property_names.show_name];
            if (_attr != null)
            {
                _field.show_name = _attr.Value;
            }
            _attr = node.Attributes[Iwencai_property_names.timestamp];
            if (_attr != null)
            {
                _field.timestamp = _attr.Value;
            }
            _attr = node.Attributes[Iwencai_property_names.index];
            if (_attr != null)
            {
                int _index = 0;
                int.TryParse(_attr.Value, out _index);
                _field.index = _index;
            }
            _attr = node.Attributes[Iwencai_property_names.unit];
            if (_attr != null)
            {
                _field.unit = _attr.Value;
            }
            _attr = node.Attributes[Iwencai_property_names.tracesource_flag];
            if (_attr != null)
            {
                bool _flag = false;
                bool.TryParse(_attr.Value, out _flag);
                _field.tracesource_flag = _flag;
            }
            _attr = node.Attributes[Iwencai_property_names.type];
            if (_attr != null)
            {
                _field.type = _attr.Value;
            }
            _attr = node.Attributes[Iwencai_property_names.Option];
            if (_attr != null)
            {
                int _option = 0;
                int.TryParse(_attr.Value, out _option);
                _field.option = _option;
            }
            _attr = node.Attributes[Iwencai_property_names.Scheme];
            if (_attr != null)
            {
                _field.Scheme = _attr.Value;
            }
            else
            {
                _field.Scheme = string.Empty;
            }
            _attr = node.Attributes[Iwencai_property_names.iwc_field];
            if (_attr != null)
            {
                int _iwc_id = 0;
                int.TryParse(_attr.Value, out _iwc_id);
                _field.IwcId = IwencaiIdManager.CreateId(_iwc_id);
            }
            else
            {
                _field.IwcId = IwencaiIdManager.CreateId();
            }
            return _field;
        }

        IntradeField load_Intrade_field(XmlNode node, string name)
        {
            // Stays null when the intrade_id attribute is absent, and is passed on as null.
            string _intrade_id = null;
            var _attr = node.Attributes["intrade_id"];
            if (_attr != null)
            {
                _intrade_id = _attr.Value;
            }
            return IntradeField.from_ui_text(name, _intrade_id);
        }

        public void NofityGridChanged(intrade_board_type type)
        {
            // Does nothing when GridChanged has no subscribers.
            GridChanged?.Invoke(type);
        }

        /// <summary>
        /// Returns null rather than an empty list for an unknown type. Otherwise it returns a new
        /// list of Copy() results, so adding or removing entries does not change the cached list.
        /// </summary>
        public List<RelatedQuotationDefinition> get_items_defs(intrade_board_type type)
        {
            List<RelatedQuotationDefinition> _defs;
            system_comm.TryGetValue(type, out _defs);
            var _result = new List<RelatedQuotationDefinition>();
            if (_defs == null)
            {
                return null;
            }
            foreach (var _def in _defs)
            {
                var _copy = _def.Copy();
                _copy.width = Convert.ToInt32(_copy.width);
                _result.Add(_copy);
            }
            return _result;
        }

        /// <summary>
        /// Same lookup, null result and copying as get_items_defs.
        /// </summary>
        public List<RelatedQuotationDefinition> get_system_items_defs(intrade_board_type type)
        {
            List<RelatedQuotationDefinition> _defs = null;
            system_comm.TryGetValue(type, out _defs);
            var _result = new List<RelatedQuotationDefinition>();
            if (_defs == null)
            {
                return null;
            }
            foreach (var _def in _defs)
            {
                var _copy = _def.Copy();
                _copy.width = Convert.ToInt32(_copy.width);
                _result.Add(_copy);
            }
            return _result;
        }

        XmlDocument get_system_config_doc()
        {
            // The resource is read only while system_xml is null. A parse failure is swallowed and
            // the empty XmlDocument stays cached, so later calls neither retry nor return null.
            if (system_xml == null)
            {
                string _content = LoadResourceToString("grid_headers.xml");
                system_xml = new XmlDocument();
                try
                {
                    system_xml.LoadXml(_content);
                }
                catch (Exception)
                {
                }
            }
            return system_xml;
        }

        public static string LoadResourceToString(string sub_path)
        {
            var _assembly = Assembly.GetExecutingAssembly();
            // Prefixes sub_path with the assembly's simple name, the text before the first comma
            // of FullName. For example, an assembly named "A.B" gives "A.B.grid_headers.xml".
            string _resource_name = _assembly.FullName.Split(',', StringSplitOptions.None)[0] + "." + sub_path;
            // A missing resource makes GetManifestResourceStream return null, and the StreamReader
            // constructor then throws ArgumentNullException.
            return new StreamReader(_assembly.GetManifestResourceStream(_resource_name)).ReadToEnd();
        }

        /// <summary>
        /// True when type is the favorite type or appears as any value in block_b2b_board_types,
        /// found by a linear scan.
        /// </summary>
        public bool IsUsed(intrade_board_type type)
        {
            if (type == m_favorite_choose_type)
            {
                return true;
            }
            foreach (var _pair in block_b2b_board_types)
            {
                if (_pair.Value == type)
                {
                    return true;
                }
            }
            return false;
        }

        public intrade_board_type get_favorite_type()
        {
            return m_favorite_choose_type;
        }

        /// <summary>
        /// Returns the mapped type for id, or the favorite type when id has no entry.
        /// </summary>
        public intrade_board_type get_block_type(int id)
        {
            var _type = m_favorite_choose_type;
            if (block_b2b_board_types.ContainsKey(id))
            {
                return block_b2b_board_types[id];
            }
            return _type;
        }
    }
}
