/*
 * IwencaiIdManager is a static, lock-guarded registry of integer ids plus a map from id to
 * IwencaiField. IwencaiField is a Field with a fixed base ID whose identity is its key, ui_text +
 * index. Setting IwcId registers the id when it is new and binds the field to it, replacing any
 * field bound to that id earlier. Equality and hashing both go by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
    public class IwencaiIdManager
    {
        /// <summary>
        /// The next candidate id; ids are handed out downward from here in steps of stepId.
        /// </summary>
        public static int NowId = 2147418112;

        public static int stepId = 65536;

        /// <summary>
        /// IndexOf scans this list linearly, so each existence check costs time in proportion to
        /// the number of ids.
        /// </summary>
        public static List<int> ids = new List<int>();

        /// <summary>
        /// The first call returns 2147418112 and leaves NowId at 2147352576; if that id was already
        /// added, the next call skips to 2147287040. Once NowId reaches 0 or below, the current
        /// NowId is returned without being registered.
        /// </summary>
        public static int CreateId(){
            lock (_sync) {
                while (NowId > 0) {
                    if (ids.IndexOf(NowId) == -1) {
                        var t = NowId;
                        ids.Add (NowId);
                        NowId -= stepId;
                        return t;
                    }
                    NowId -= stepId;
                }
                return NowId;
            }
        }
        /// <summary>
        /// Keeps the requested id when it is free and otherwise allocates a fresh one. The nested
        /// calls take _sync again, which Monitor allows on the same thread.
        /// </summary>
        public static int CreateId(int id)
        {
            lock (_sync) {
                if(exist(id)){
                    return CreateId();
                }
                AddId(id);
                return id;
            }
        }
        /// <summary>
        /// No duplicate check, so the same id can appear in ids more than once.
        /// </summary>
        public static void AddId(int id){
            lock (_sync) {
                ids.Add (id);
            }
        }
        public static bool exist(int id){
            lock (_sync) {
                if(ids.IndexOf(id)>=0){
                    return true;
                }
                return false;
            }
        }
        private static Dictionary<int, IwencaiField> iwencai_map = new Dictionary<int, IwencaiField>();
        private static object _sync = new object();
        public static void BindIwencaiId(IwencaiField field)
        {
            lock (_sync)
            {
                iwencai_map[field.IwcId] = field;
            }
        }
        /// <summary>
        /// Returns null when no field is bound to the id.
        /// </summary>
        public static IwencaiField GetIwencaiFieldById(int id)
        {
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
    }

    /// <summary>
    /// 问财自选字段  支持自有字段及批量时序数据查询字段
    /// </summary>
    public class IwencaiField : Field
    {
        //2147483649
        //转成16进制是0x8000 0001，即用最高位1表示为问财字段，最低位1用做自有字段的初始ID
        private const uint IwencaiFieldID = 0x80000001;
        //这个ID是用来和原先的自有字段对应的，如果有，就使用原先的注册字段为自选的ID
        private int _IwencaiId ;
        public string ui_text { get; }
        public string show_name { set; get; }
        public string index_name { set;get;}
        public string timestamp { set;get;}
        /// <summary>
        /// Each set has side effects: the id is registered if new, and this field is bound to it,
        /// taking the binding over from any earlier field.
        /// </summary>
        public int IwcId {
            set{
                _IwencaiId = value;
                if(!IwencaiIdManager.exist(value))
                {
                    IwencaiIdManager.AddId( value);
                }
                IwencaiIdManager.BindIwencaiId(this);
            }
            get{ 
                return _IwencaiId;
            }
        }
        public int index { set;get;} 
        public int option { set;get;} 
        public string Scheme { set;get;} 
        public string unit { set;get;} 
        public string type { set;get;} 
        /// <summary>
        /// With ui_text "abc" and the default index 2, the key is "abc2". Changing index changes
        /// the key, and so the hash code.
        /// </summary>
        public string key
        {
            get { return ui_text + index; }
        }
        public bool tracesource_flag { get; set; }

        /// <summary>
        /// 作为静态函数，避免set对Id的修改
        /// </summary>
        public static IwencaiField from_ui_text(string ui_text)
        {
            return new IwencaiField(ui_text);
        }

        public static IwencaiField from_ui_text(string name, string ui_text)
        {
            return new IwencaiField(name, ui_text);
        }

        public override int GetHashCode()
        {
            return key.GetHashCode();
        }

        /// <summary>
        /// Uses ui_text as the base display name, while the other constructor takes a separate
        /// name; both set defaults before ui_text.
        /// </summary>
        private IwencaiField(string ui_text)
            : base(IwencaiFieldID, ui_text, FieldDataType.UserDefined)
        {
            init_extra_data();
            this.ui_text = ui_text;
        }

        private IwencaiField(string name, string ui_text)
            : base(IwencaiFieldID, name, FieldDataType.UserDefined)
        {
            init_extra_data();
            this.ui_text = ui_text;
        }

        /// <summary>
        /// Setting IwcId on the copy rebinds that id to the copy, so GetIwencaiFieldById returns
        /// the copy afterwards. An unset id of 0 gets registered and bound as well.
        /// </summary>
        public IwencaiField copy()
        {
            var new_field = IwencaiField.from_ui_text(this.DisplayName, ui_text);
            new_field.timestamp = timestamp;
            new_field.show_name = show_name;
            new_field.index_name = index_name;
            new_field.type = type;
            new_field.unit = unit;
            new_field.index = index;
            new_field.tracesource_flag = tracesource_flag;
            new_field.IwcId = IwcId;
            new_field.option = option;
            new_field.Scheme = Scheme;
            return new_field;
        }

        private void init_extra_data()
        {
            // 新发布的字段没有这些内容暂时解析时候按字符串会出问题
            timestamp = index_name = show_name = unit = string.Empty;
            // Default index 2, so a fresh field's key is ui_text followed by "2".
            index = 2;
            tracesource_flag = false;
        }

        public override bool Equals(object other)
        {
            if (!(other is IwencaiField))
                return false;
            // Here == compares references, because other is typed as object.
            if (this == other)
                return true;
            return this.key == (other as IwencaiField).key;
        }
    }
}
