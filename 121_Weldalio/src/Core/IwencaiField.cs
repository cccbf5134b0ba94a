/*
 * Models a query-defined data field whose identity is its key, the ui_text followed by the index,
 * and keeps a process-wide registry of integer ids for such fields. Instances are built only
 * through the static factories, which call the private constructors; these fill defaults before
 * storing ui_text. Assigning IwcId records the id in IwencaiIdManager and binds the field in its
 * static map, so GetIwencaiFieldById returns whichever field last took that id. IwencaiIdManager
 * guards its id list and map with one lock and hands out new ids counting downward from a high
 * starting value.
 */
#region

using System;
using Weldalio.Core;

#endregion

namespace Weldalio.Core
{
    public class IwencaiField : Field
    {
        /// <summary>
        /// Default FieldID passed to the base constructor by the two ui_text constructors;
        /// FromTrunkInfo and copy pass an explicit id instead.
        /// </summary>
        private const uint IwencaiFieldID = 2147483649u;

        #region Public Properties

        /// <summary>
        /// Built only from FieldID, so every field made through from_ui_text yields the same text
        /// here; equality and hashing use key instead.
        /// </summary>
        public override string FieldUniqueID => $"iwencai_{FieldID}";

        #endregion

        #region Unit Related

        #region unit string

        /// <summary>
        /// Set only in the constructors; forms the first part of key.
        /// </summary>
        public string ui_text { get; }

        /// <summary>
        /// unit
        /// </summary>
        public string unit { get; set; }

        #endregion

        public string timestamp { get; set; }
        public string show_name { get; set; }

        public string index_name { get; set; }

        #region IWencai Id

        private int _IwencaiId;

        /// <summary>
        /// Each set stores the id, records it in the manager's id list if absent, and then binds
        /// this field to it, replacing any field bound to the same id earlier.
        /// </summary>
        public int IwcId
        {
            get { return _IwencaiId; }
            set
            {
                _IwencaiId = value;
                if (!IwencaiIdManager.exist(value))
                    IwencaiIdManager.AddId(value);
                IwencaiIdManager.BindIwencaiId(this);
            }
        }

        #endregion

        /// <summary>
        /// Starts at 2 from init_extra_data and forms the tail of key, so changing it changes the
        /// results of Equals and GetHashCode.
        /// </summary>
        public int index { get; set; }

        public int option { get; set; }

        public string Scheme { get; set; }

        public string type { get; set; }

        /// <summary>
        /// Plain concatenation with no separator: ui_text "pe" and index 2 give "pe2".
        /// </summary>
        public string key
        {
            get { return ui_text + index.ToString(); }
        }

        public bool tracesource_flag { get; set; }

        #region Contructors

        /// <summary>
        ///     通过ui_text创建的IwencaiField
        /// </summary>
        /// <param name="ui_text"></param>
        /// <returns></returns>
        public static IwencaiField from_ui_text(string ui_text)
        {
            return new IwencaiField(ui_text);
        }

        /// <summary>
        ///     通过ui_text创建的IwencaiField
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ui_text"></param>
        /// <returns></returns>
        public static IwencaiField from_ui_text(string name, string ui_text)
        {
            return new IwencaiField(name, ui_text);
        }

        /// <summary>
        ///     通过required_api获取的info创建的field
        /// </summary>
        /// <param name="name"></param>
        /// <param name="trunk"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static IwencaiField FromTrunkInfo(string name, string trunk, uint id)
        {
            return new IwencaiField(name, trunk, id);
        }

        #endregion

        /// <summary>
        /// Uses key so that fields that are Equal hash alike; changing index while the field is a
        /// dictionary key or sits in a hash set leaves it stored under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            return key.GetHashCode();
        }


        /// <summary>
        /// ui_text doubles as the base name here; the next overload takes a separate name.
        /// </summary>
        private IwencaiField(string ui_text) : base(IwencaiFieldID, ui_text, FieldDataType.Iwencai)
        {
            init_extra_data();
            this.ui_text = ui_text;
        }

        private IwencaiField(string name, string ui_text) : base(IwencaiFieldID, name, FieldDataType.Iwencai)
        {
            init_extra_data();
            this.ui_text = ui_text;
        }

        private IwencaiField(string name, string uiText, uint id) : base(id, name, FieldDataType.Iwencai)
        {
            init_extra_data();
            ui_text = uiText;
        }

        /// <summary>
        /// Rebuilds through FromTrunkInfo with the same name, ui_text and FieldID, then copies the
        /// settable properties. Setting IwcId runs the registration logic, so the copy replaces the
        /// original in the manager's map; when the original never had an id, 0 is recorded and
        /// bound.
        /// </summary>
        public IwencaiField copy()
        {
            var field = FromTrunkInfo(DisplayName, ui_text, FieldID);
            field.timestamp = timestamp;
            field.show_name = show_name;
            field.index_name = index_name;
            field.timestamp = timestamp;
            field.unit = unit;
            field.index = index;
            field.tracesource_flag = tracesource_flag;
            field.IwcId = IwcId;
            field.option = option;
            field.Scheme = Scheme;
            field.type = type;
            return field;
        }

        /// <summary>
        /// Runs before ui_text is assigned in each constructor; option, Scheme, type and IwcId keep
        /// their type defaults.
        /// </summary>
        private void init_extra_data()
        {
            unit = string.Empty;
            show_name = index_name = timestamp = string.Empty;
            index = 2;
            tracesource_flag = false;
        }

        #endregion

        #region Equals

        /// <summary>
        ///     Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///     <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object other)
        {
            // The type test also rejects null, so the cast below never yields null.
            if (!(other is IwencaiField))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return key.Equals((other as IwencaiField).key);
        }

        #endregion
    }

    /// <summary>
    /// Static registry shared by all fields; these methods touch the id list and the id-to-field
    /// map only while holding _sync.
    /// </summary>
    public class IwencaiIdManager
    {
        #region Public Fields

        /// <summary>
        /// Next candidate for CreateId; it moves down by stepId after each candidate examined,
        /// whether taken or skipped.
        /// </summary>
        public static int NowId = 0x7FFF0000;

        public static int stepId = 0x10000;

        public static System.Collections.Generic.List<int> ids = new System.Collections.Generic.List<int>();
        static System.Collections.Generic.Dictionary<int, IwencaiField> iwencai_map = new System.Collections.Generic.Dictionary<int, IwencaiField>();
        /// <summary>
        /// A lock is reentrant for the same thread, which lets CreateId(int) call exist, AddId and
        /// CreateId while already holding it.
        /// </summary>
        static object _sync = new object();
        #endregion

        #region Public Functions

        /// <summary>
        ///     响应服务器还原ID。
        /// </summary>
        public static int CreateId()
        {
            // Walks down from NowId, returning and recording the first value not yet in ids. With
            // the defaults the first call returns 0x7FFF0000 and leaves NowId at 0x7FFE0000; a
            // value already taken is skipped. After 32767 steps NowId reaches 0, the loop ends,
            // and this and every later call return 0 without recording it.
            lock (_sync)
            {
                while (NowId > 0)
                {
                    if (ids.IndexOf(NowId) == -1)
                    {
                        var id = NowId;
                        ids.Add(NowId);
                        NowId -= stepId;
                        return id;
                    }
                    NowId -= stepId;
                }
                return NowId;
            }
        }

        /// <summary>
        ///     重载，从服务器拿到的ID
        /// </summary>
        public static int CreateId(int id)
        {
            // Keeps the server-supplied id when it is unused and records it; an id already present
            // falls back to the next descending id from CreateId.
            lock (_sync)
            {
                if (exist(id))
                    return CreateId();
                AddId(id);
                return id;
            }
        }

        /// <summary>
        /// Appends without checking, so repeated calls store duplicates; the IwcId setter calls
        /// exist first.
        /// </summary>
        public static void AddId(int id)
        {
            lock (_sync)
            {
                ids.Add(id);
            }
        }

        /// <summary>
        /// Linear search of the list, so the cost grows with the number of ids issued.
        /// </summary>
        public static bool exist(int id)
        {
            lock (_sync)
            {
                if (ids.IndexOf(id) >= 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        ///     绑定IwencaiId
        /// </summary>
        /// <param name="field"></param>
        public static void BindIwencaiId(IwencaiField field)
        {
            // Keys by the field's current IwcId; the indexer overwrites any earlier binding for
            // that id.
            lock (_sync)
            {
                iwencai_map[field.IwcId] = field;
            }
        }

        /// <summary>
        ///     通过id获取IwencaiField
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static IwencaiField GetIwencaiFieldById(int id)
        {
            // Returns null when no field has been bound to the id.
            IwencaiField field = null;
            lock (_sync)
            {
                if (iwencai_map.TryGetValue(id, out field))
                {
                    return field;
                }
            }

            return field;
        }


        #endregion
    }
}
