/*
 * Represents the app-start event "pc_start", optionally recording how the user logged in.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System.Text.Json.Serialization;

namespace Product.B2B.BehaviorAnalysis
{
    public class AppStartBehavior : BaseBehavior
    {
        [JsonPropertyName("event")]
        public override string @event { get; set; } = "pc_start";
        [JsonPropertyName("properties")]
        public override BehaviorCommonProperty CommonProperty { get; set; } = new BehaviorCommonProperty();
        public AppStartBehavior()
        {
        }
        /// <summary>
        /// Converts the login type through BehaviorConstants.LoginTypesStringMap into the text sent
        /// as pc_login_type.
        /// </summary>
        public AppStartBehavior(LoginTypes loginType)
        {
            CommonProperty.pc_login_type = BehaviorConstants.LoginTypesStringMap[loginType];
        }
    }
}
