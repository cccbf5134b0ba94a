/*
 * A record with an extra type field. Unlike the base, its CommonProperty has no initializer and
 * starts null.
 */
using System.Text.Json.Serialization;

namespace Product.B2B.BehaviorAnalysis
{
    public class UserProfile
        : BaseBehavior
    {
        public override BehaviorCommonProperty CommonProperty { get; set; }

        public override string @event { get; set; }
        public string type { get; set; }

        public UserProfile()
        {

        }
    }

}
