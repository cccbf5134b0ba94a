/*
 * MultiGroups is an empty class; KycLabelType compares and hashes by LabelId plus LabelType;
 * KycLabel stores its key argument as Text and its name as LabelName.
 */
using System;

namespace Weldalio.Widgets
{
    public class MultiGroups
    {
        public MultiGroups()
        {

        }
    }
    public class KycLabelType
    {
        public string LabelId { get; set; }
        public LabelType LabelType { get; set; }

        public override int GetHashCode()
        {
            // Shift binds tighter than xor: a LabelId hash of 5 with LabelType 1 gives (5 << 1) ^
            // 1 = 11. A null LabelId throws.
            return LabelId.GetHashCode() << 1 ^ (int)LabelType;
        }
        public override bool Equals(object obj)
        {
            var other = obj as KycLabelType;
            return other!=null && (LabelId.Equals(other.LabelId) && LabelType== other.LabelType);
        }

    }
    public class KycLabel
    {
        public KycLabel(string key,string name)
        {
            this.Text = key;
            this.LabelName = name;
        }
        public string Text { get; set; }
        public string LabelName { get; set; }
    }
}
