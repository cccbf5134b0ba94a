/*
 * Describes a user-defined data field built from UI text, with display metadata such as unit,
 * scheme and index. Identity rests on key, the UI text joined with the index, which drives both
 * Equals and GetHashCode. Assigning IwcId registers the instance in IwencaiIdManager so it can
 * later be looked up by that id.
 */
namespace Weldalio.Sdk {
    /// <summary>
    /// 用于问财的字段类
    /// </summary>
    public class IwencaiField : Field {
        private const uint IwencaiFieldID = 0x80000001u;

        private int _IwencaiId;

        /// <summary>
        /// 如果是问财返回的自定义字段，则是from string的问财语言
        /// 如果是常规字段
        /// </summary>
        public string ui_text {get;}


        public string show_name { get; set; }

        public string index_name { get; set; }

        public string timestamp { get; set; }

        /// <summary>
        /// Setting this rebinds the id to this instance in IwencaiIdManager; a later field set to
        /// the same id replaces it in the lookup.
        /// </summary>
        public int IwcId {
            get {
                return this._IwencaiId;
            }
            set {
                this._IwencaiId = value;

                IwencaiIdManager.BindIwencaiId(this);
            }
        }

        public int index { get; set; }

        public int option { get; set; }

        public string Scheme { get; set; }

        public string unit { get; set; }

        public string type { get; set; }

        /// <summary>
        /// Example: ui_text "pe" with the default index 2 gives key "pe2". Changing index changes
        /// the hash, so change it only while the field is outside any hash-based collection.
        /// </summary>
        public string key {
            get {
                return ui_text + index;
            }
        }

        /// <summary>
        /// from ui text to question text
        /// 问财返回的ui语句形如 b股市盈率(pe ttm,20190621)，则包含 name
        /// </summary>
        /// <returns></returns>
        public static IwencaiField from_ui_text(string ui_text) {
            return new IwencaiField(ui_text);
        }

        public static IwencaiField from_ui_text(string name, string ui_text) {
            return new IwencaiField(name, ui_text);
        }

        public override int GetHashCode() {
            return key.GetHashCode();
        }

        public bool tracesource_flag { get; set; }

        /// <summary>
        /// 初始化已 ui_text 的 自定义字段
        /// </summary>
        private IwencaiField(string ui_text) : base(IwencaiFieldID, ui_text, DataType.UserDefined) {
            init_extra_data();
            this.ui_text = ui_text;
        }


        private IwencaiField(string name, string ui_text) : base(IwencaiFieldID, name, DataType.UserDefined) {
            init_extra_data();
            this.ui_text = ui_text;
        }

        /// <summary>
        /// The copy's IwcId assignment goes through the setter, so afterwards IwencaiIdManager maps
        /// that id to the copy rather than to this instance.
        /// </summary>
        public IwencaiField copy() {
            IwencaiField r = IwencaiField.from_ui_text(this.UniqueName, this.ui_text);
            r.timestamp = this.timestamp;
            r.show_name = this.show_name;
            r.index_name = this.index_name;
            r.timestamp = this.timestamp;
            r.unit = this.unit;
            r.index = this.index;
            r.tracesource_flag = this.tracesource_flag;
            r.IwcId = this.IwcId;
            r.option = this.option;
            r.Scheme = this.Scheme;
            r.type = this.type;
            return r;
        }

        /// <summary>
        /// Runs before ui_text is assigned; string metadata starts empty instead of null, and index
        /// starts at 2, which feeds into key.
        /// </summary>
        private void init_extra_data() {
            timestamp = index_name = show_name = unit = string.Empty;
            index = 2;
            tracesource_flag = false;
        }

        /// <summary>
        /// Only another IwencaiField can be equal; two distinct instances match when their keys
        /// match, ignoring name, id, unit and other metadata, which is consistent with GetHashCode.
        /// </summary>
        public override bool Equals(Field other) {

            if (!(other is IwencaiField))
                return false;

            if (this == other)
                return true;

            return this.key == (other as IwencaiField).key;
        }
    }
}
