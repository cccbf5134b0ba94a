/*
 * Represents a question-text field: each instance carries ui_text plus descriptive properties, and
 * its identity is key, the ui_text followed by index. The factory methods go through private
 * constructors, which all run init to reset the descriptive properties before storing ui_text.
 * Setting IwcId registers that id with IwencaiIdManager and binds this instance in the manager's
 * map, so the instance assigned last wins lookups for that id. copy relies on this and rebinds the
 * id to the new copy.
 */
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 对应ui_text;
    /// </summary>
    public class IwencaiField : Field
    {
        /// <summary>
        /// FieldID given to every instance built through the one- and two-argument constructors, so
        /// those instances share one FieldID and are told apart only by key.
        /// </summary>
        private const UInt32 iwencaiFieldId = 0x80000001;
        public override string FieldUniqueID
        {
            get { return string.Format(Resources.StringTable.GetString107(), FieldID.ToString()); }
        }
        /// <summary>
        /// ui_text doubles as the display name here.
        /// </summary>
        public static IwencaiField from_ui_text(string ui_text)
        {
            return new IwencaiField(ui_text);
        }

        public static IwencaiField from_ui_text(string name, string ui_text)
        {
            return new IwencaiField(name, ui_text);
        }

        /// <summary>
        /// Unlike the from_ui_text factories, this one keeps the caller's id as FieldID.
        /// </summary>
        public static IwencaiField FromTrunkInfo(string name, string trunk, uint id)
        {
            return new IwencaiField(name, trunk, id);
        }
        public string ui_text
        {
            get { return _ui_text; }
        }
        private readonly string _ui_text;

        #region Fields
        /// <summary>
        /// 用来显示的文字
        /// </summary>
        private string _show_name;
        public string show_name
        {
            get { return _show_name; }
            set { _show_name = value; }
        }

        /// <summary>
        /// 指标名,关键字检索用
        /// </summary>
        private string _index_name;
        public string index_name
        {
            get { return _index_name; }
            set { _index_name = value; }
        }
        /// <summary>
        /// 时间
        /// </summary>
        private string _timestamp;
        public string timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        private int _iwcId;

        /// <summary>
        /// 问财自定义的字段ID
        /// </summary>
        public int IwcId
        {
            get { return _iwcId; }
            // Each assignment adds the id to the manager's list if it is missing and then maps it
            // to this instance, replacing whichever field held that id before.
            set
            {
                _iwcId = value;
                if (!IwencaiIdManager.exist(value))
                {
                    IwencaiIdManager.AddId(value);
                }
                IwencaiIdManager.BindIwencaiId(this);
            }
        }
        /// <summary>
        /// 唯一标示,用来本地唯一标示
        /// </summary>
        private int _index;
        public int index
        {
            get { return _index; }
            set { _index = value; }
        }
        private int _option;
        public int option
        {
            get { return _option; }
            set { _option = value; }
        }
        private string _scheme;
        public string Scheme
        {
            get { return _scheme; }
            set { _scheme = value; }
        }
        private string _unit;
        public string unit
        {
            get { return _unit; }
            set { _unit = value; }
        }
        private string _type;
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// With the default index of 2 set by init, a field whose ui_text is "pe" has key "pe2";
        /// Equals and GetHashCode both use this value.
        /// </summary>
        public string key
        {
            get { return ui_text + index.ToString(); }
        }

        private bool _tracesource_flag = false;
        public bool tracesource_flag
        {
            get { return _tracesource_flag; }
            set { _tracesource_flag = value; }
        }
       #endregion

        /// <summary>
        /// Hashing by key matches Equals, so fields with equal ui_text and index share a hash even
        /// when their FieldIDs differ.
        /// </summary>
        public override int GetHashCode()
        {
            return key.GetHashCode();
        }

        IwencaiField(string name) :
            base(iwencaiFieldId, name, FieldDataType.UserDefined)
        {
            init();
            _ui_text = name;	
        }

        IwencaiField(string name, string ui_text) :
            base(iwencaiFieldId, name, FieldDataType.UserDefined)
        {
            init();
            _ui_text = ui_text;
        }

        IwencaiField(string name, string ui_text, UInt32 id) :
            base(id, name, FieldDataType.UserDefined)
        {
            init();
            _ui_text = ui_text;

        }

        /// <summary>
        /// Builds a copy with the same FieldID, name and ui_text, then copies each descriptive
        /// property; the IwcId assignment rebinds the manager's map entry to the copy.
        /// </summary>
        public IwencaiField copy()
        {
            IwencaiField field = IwencaiField.FromTrunkInfo(this.DisplayName, this.ui_text, this.FieldID);
            field.timestamp = this.timestamp;
            field.show_name = this.show_name;

            field.index_name = this.index_name;
            field.timestamp = this.timestamp;
            field.unit = this.unit;
            field.index = this.index;
            field.tracesource_flag = this.tracesource_flag;
            field.IwcId = this.IwcId;
            field.option = this.option;
            field.Scheme = this.Scheme;
            field.type = this.type;
            return field;
        }

        /// <summary>
        /// Resets timestamp, unit, index_name and show_name to empty, index to 2 and the trace flag
        /// to false. IwcId is left untouched, so construction registers nothing with
        /// IwencaiIdManager.
        /// </summary>
        private void init()
        {
            _timestamp = unit = string.Empty;
            _index_name = show_name = string.Empty;
            index = 2;
            tracesource_flag = false;
        }

        public override bool Equals(object other)
        {
            // Only another IwencaiField can be equal; beyond reference identity, equality rests on
            // key alone.
            if (!(other is IwencaiField))
                return false;
            if (object.ReferenceEquals(this, other))
                return true;
            else
                return this.key == (other as IwencaiField).key;
        }
    }
}
