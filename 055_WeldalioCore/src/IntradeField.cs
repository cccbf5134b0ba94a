using System;
using System.Collections.Generic;

namespace Weldalio.Core
{
    /// <summary>
    /// A column of the order client's tables, named by its id there (such as "xd_2102"); two are
    /// the same field when their ids are.
    /// </summary>
    public class IntradeField : Field
    {
        /// <summary>
        /// Every intrade field shares this id, so that none equals a quote field; IntradeID tells
        /// them apart (the id after IwencaiField's).
        /// </summary>
        private const UInt32 intradeFieldId = 0x80000002;

        public string IntradeID { get; }

        public override string FieldUniqueID
        {
            get { return IntradeID; }
        }

        IntradeField(string name, string intrade_id) : base(intradeFieldId, name, FieldDataType.UserDefined)
        {
            IntradeID = intrade_id;
        }

        public static IntradeField from_ui_text(string name, string intrade_id)
        {
            return new IntradeField(name, intrade_id);
        }

        /// <summary>
        /// The intrade fields among fields, then each of more that is not among them yet.
        /// </summary>
        public static List<IntradeField> GetIntradeFields(IEnumerable<Field> fields, params IntradeField[] more)
        {
            var result = new List<IntradeField>();
            foreach (var field in fields ?? new Field[0])
            {
                if (field is IntradeField intrade_field && !result.Contains(intrade_field))
                {
                    result.Add(intrade_field);
                }
            }
            foreach (var field in more)
            {
                if (!result.Contains(field))
                {
                    result.Add(field);
                }
            }
            return result;
        }

        public override bool Equals(object obj)
        {
            return obj is IntradeField other && other.IntradeID == IntradeID;
        }

        public override int GetHashCode()
        {
            return (IntradeID ?? string.Empty).GetHashCode();
        }
    }
}
