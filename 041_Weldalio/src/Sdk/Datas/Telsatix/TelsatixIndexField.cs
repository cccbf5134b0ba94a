/*
 * Defines a Field for one Telsatix index, keyed by its TelsatixId. ToFieldDictionary in
 * ResponseSpecificDataExtension uses that id to find the index's column in a data API reply. Like
 * TelsatixField, it gets its FieldID from IwencaiIdManager through FromDataId and is always
 * Floating.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.UGC.Service;

namespace Weldalio.Sdk.Datas.Telsatix
{
    /// <summary>
    /// 富耀接口指标，每一个指标对应一种数据类型，
    /// 和富耀接口对接更接近，功能更少；
    /// </summary>
    public class TelsatixIndexField : Field
    {

        /// <summary>
        /// For example, FieldID 7 gives "TelsatixIndexField_7". The TelsatixId plays no part in
        /// this value.
        /// </summary>
        public override string FieldUniqueID
        {
            get
            {
                return $"TelsatixIndexField_{FieldID}";
            }
        }

        /// <summary>
        /// 富耀的unique ID
        /// </summary>
        public string TelsatixId
        {
            get;
            set;
        }

        /// <summary>
        /// 显示的名字
        /// </summary>
        public string Name
        {
            get;
            set;
        }


        /// <summary>
        /// The display name goes both to the base Field and to Name. The data id becomes
        /// TelsatixId.
        /// </summary>
        private TelsatixIndexField(string name, string telsatixId,uint fieldId) :
            base(fieldId, name, FieldDataType.Floating)
        {
            TelsatixId = telsatixId;
            Name = name;
        }

        /// <summary>
        /// The dataId argument becomes TelsatixId. A nonzero fieldId goes to CreateId with that
        /// value, and zero asks for a new id.
        /// </summary>
        public static TelsatixIndexField FromDataId(string name, string dataId, uint fieldId = 0)
        {
            if(fieldId > 0)
            {
                fieldId = (uint)IwencaiIdManager.CreateId((int)fieldId);
            }
            else
            {
                fieldId = (uint)IwencaiIdManager.CreateId();
            }

            return new TelsatixIndexField(name, dataId, fieldId);
        }

        /// <summary>
        /// Only Name, TelsatixId and the FieldID passed to CreateId carry over. The copy equals the
        /// original because both share a TelsatixId.
        /// </summary>
        public TelsatixIndexField copy()
        {
            return FromDataId(Name, TelsatixId, FieldID);
        }

        /// <summary>
        /// Hashes TelsatixId to match Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return TelsatixId.GetHashCode();
        }

        /// <summary>
        /// Equality and the hash both go only by TelsatixId, so two fields with different FieldID or
        /// Name but the same TelsatixId act as one dictionary key.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is TelsatixIndexField))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return this.TelsatixId == ((TelsatixIndexField)obj).TelsatixId;
        }


    }
}
