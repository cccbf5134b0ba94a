/*
 * Defines a Field for one Telsatix data item. Its identity for equality and hashing is DataId, not
 * FieldID. Instances are made through FromDataId, which gets the FieldID from IwencaiIdManager.
 * String metadata starts empty, and the Option bit flags start at 1.
 */
using Weldalio.Core;
using Weldalio.UGC.Service;

namespace Weldalio.Sdk.Datas.Telsatix
{
    public class TelsatixField : Field
    {
        /// <summary>
        /// Built from FieldID alone, so FieldID 12 gives "TelsatixField_12" whatever the DataId is.
        /// </summary>
        public override string FieldUniqueID
        {
            get
            {
                return $"TelsatixField_{FieldID}";
            }
        }

        public string ShowName
        {
            get;
            set;
        }
        public string IndexName
        {
            get;
            set;
        }

        public string Timestamp
        {
            get;
            set;
        }

        public string DataId
        {
            get;
            set;
        }

        /// <summary>
        /// 协议
        /// </summary>
        public string Scheme
        {
            get;
            set;
        }


        public string unit
        {
            get;
            set;
        }
        /// <summary>
        /// 数据格式
        /// </summary>
        public string type
        {
            get;
            set;
        }

        /// <summary>
        /// True when bit value 4 is set, the origin bit (HeadDefines.IWC_DATA_OPT_ORIGIN) that the
        /// column editors set for source tracing.
        /// </summary>
        public bool tracesource_flag
        {
            get
            {
                return (Option & 4) == 4;
            }
        }


        /// <summary>
        /// 这个字段所适应的选项
        /// 
        /// option_flag[0]— 股票 是否支持
        /// option_flag[1]— ETF 是否支持
        /// option_flag[2]— 指数 是否支持
        /// option_flag[3]— fund 基金是否支持
        ///option_flag[4]— 溯源接口是否支持
        /// 
        /// </summary>
        public int Option
        {
            get;
            set;
        } = 1;

        /// <summary>
        /// Every instance is given FieldDataType.Floating whatever its type code says. The type and
        /// Scheme properties stay null until they are set.
        /// </summary>
        private TelsatixField(string name, string dataId, uint fieldId) :
            base(fieldId, name, FieldDataType.Floating)
        {
            init_extra_data();
            DataId = dataId;
        }

        /// <summary>
        /// A nonzero fieldId is passed to IwencaiIdManager.CreateId with that value, and zero asks
        /// CreateId() for a fresh id. The id is cast to int on the way in and back to uint on the
        /// way out.
        /// </summary>
        public static TelsatixField FromDataId(string name, string dataId, uint fieldId = 0)
        {
            if (fieldId > 0)
            {
                fieldId = (uint)IwencaiIdManager.CreateId((int)fieldId);
            }
            else
            {
                fieldId = (uint)IwencaiIdManager.CreateId();
            }

            return new TelsatixField(name, dataId, fieldId);
        }

        /// <summary>
        /// Passes the current FieldID into FromDataId, so the id goes through IwencaiIdManager
        /// again. It then copies every string property and Option onto the new field, which
        /// compares equal to this one by DataId.
        /// </summary>
        public TelsatixField copy()
        {
            TelsatixField field = FromDataId(DisplayName, DataId, FieldID);
            field.Timestamp = Timestamp;
            field.ShowName = ShowName;
            field.IndexName = IndexName;
            field.Timestamp = Timestamp;
            field.unit = unit;
            field.DataId = DataId;
            field.Option = Option;
            field.Scheme = Scheme;
            field.type = type;
            return field;
        }

        /// <summary>
        /// The chained assignment sets all four properties to the empty string. Scheme and type are
        /// left null.
        /// </summary>
        private void init_extra_data()
        {
            Timestamp = IndexName = ShowName = unit = string.Empty;
        }

        /// <summary>
        /// Hashes DataId so it agrees with Equals. Two fields with the same DataId therefore
        /// collide as one key in a dictionary or set.
        /// </summary>
        public override int GetHashCode()
        {
            return DataId.GetHashCode();
        }

        /// <summary>
        /// Checks the type first, then reference identity, then compares DataId with the string ==
        /// operator, which is ordinal and case-sensitive.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is TelsatixField))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return this.DataId == ((TelsatixField)obj).DataId;
        }
    }
}
