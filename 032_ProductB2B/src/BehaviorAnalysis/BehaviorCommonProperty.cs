/*
 * Carries the "properties" payload of a behavior. Device, app and login details are filled from
 * the environment when an instance is created, and page or element fields come from a
 * BratenorModel. Properties without JsonPropertyName go out under their own C# names.
 * GetPageIdOrElementName is shared with the recorder, which compares its result with
 * pc_page_unicode to detect a repeated page.
 */
using Weldalio.Sdk;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Serialization;
using System.Windows.Forms;

namespace Product.B2B.BehaviorAnalysis
{
    public class BehaviorCommonProperty
    {
        /// <summary>
        /// A null source leaves only the environment defaults. A path source fills pc_page_unicode
        /// and pc_page_name with the same derived name, and any other source fills element_name
        /// instead.
        /// </summary>
        public BehaviorCommonProperty(BratenorModel originalData) : this()
        {
            if (originalData == null)
                return;
            BratenorInputDevice = originalData.BratenorInputDevice;
            BratenorUserInput = originalData.BratenorUserInput;
            BratenorBurying = originalData.BratenorBurying;
            if (originalData.IsPath)
            {
                var page_name_id = GetPageIdOrElementName(originalData);
                pc_page_unicode = page_name_id;
                pc_page_name = page_name_id;
            }
            else
            {
                element_name = GetPageIdOrElementName(originalData);
            }
        }
        public BehaviorCommonProperty()
        {
        }
        /// <summary>
        /// Gets id or element name.
        /// </summary>
        public static string GetPageIdOrElementName(BratenorModel originalData)
        {
            // The first path node is replaced by its navigation DisplayName when
            // BratenorData.FirstNavigationPathNodes knows it, and the remaining nodes are appended
            // with underscores. Example: path [home, list, detail] with home shown as Home gives
            // Home_list_detail, and a single-node path gives just that name. An empty Path makes
            // First() throw.
            var name = originalData.Path.First();
            if (BratenorData.FirstNavigationPathNodes.ContainsKey(originalData.Path.First()))
            {
                name = BratenorData.FirstNavigationPathNodes[originalData.Path.First()].DisplayName;
            }
            if (originalData.Path.Count == 1)
            {
                return name;
            }
            else
            {
                return name + "_" + string.Join("_", originalData.Path.GetRange(1, originalData.Path.Count - 1));
            }
        }

        #region 其他通用属性
        [JsonPropertyName("pc_login_type")]
        public string pc_login_type { get; set; }
        /// <summary>
        /// Written as the enum member name rather than its number because of
        /// JsonStringEnumConverter; it stays null when no source data was given.
        /// </summary>
        [JsonPropertyName("input_device")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public BratenorInputDevice? BratenorInputDevice { get; set; }

        [JsonPropertyName("input_action")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public BratenorUserInput? BratenorUserInput { get; set; }

        [JsonPropertyName("behavior_type")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public BratenorBurying? BratenorBurying { get; set; }

        [JsonPropertyName("pc_page_unicode")]
        public string pc_page_unicode { get; set; }

        [JsonPropertyName("pc_page_name")]
        public string pc_page_name { get; set; }

        [JsonPropertyName("pc_source_page_unicode")]
        public string pc_source_page_unicode { get; set; }

        [JsonPropertyName("pc_source_page_name")]
        public string pc_source_page_name { get; set; }
        #endregion

        /// <summary>
        /// These defaults are evaluated on each construction, so version, screen size and login
        /// state reflect the moment the behavior was created.
        /// </summary>
        public string app_type { get; set; } = "pc";
        public string app_version { get; set; } = Helpers.GetExeVersion();
        public string os_version { get; set; } = Helpers.GetWindowsVersionName();
        public string os { get; set; } = "Windows";

        /// <summary>
        /// Width and height of the primary screen, converted to strings such as "1920".
        /// </summary>
        public string screen_width { get; set; } = Screen.PrimaryScreen.Bounds.Width.ToString();

        public string screen_height { get; set; } = Screen.PrimaryScreen.Bounds.Height.ToString();

        [DefaultValue(null)]
        public bool? is_first_day { get; set; } = B2BProduct.IsTodayInstall();

        public string lib { get; set; } = "csharp";
        public string lib_version { get; set; } = BehaviorConstants.LibVersion;

        /// <summary>
        /// True when the current token is not a guest; is_phone_login always starts false.
        /// </summary>
        public bool? is_account_login { get; set; } = !Weldalio.Sdk.NewProtocol.CurrentToken.IsGuest;
        public bool? is_phone_login { get; set; } = false;

        #region 字段来自旧项目未定义{

        public string margin_account { get; set; }
        [DefaultValue(null)]
        public bool? is_margin_login { get; set; }

        public string devicename { get; set; }
        public string manufacturer { get; set; }
        public string mccmnc { get; set; }
        public string network { get; set; }
        public string launch_scene { get; set; }
        public string page_unicode { get; set; }
        public string source_page_unicode { get; set; }
        public string element_name { get; set; }
        public string element_module_name { get; set; }
        public string element_index { get; set; }
        public string imei { get; set; }
        public string imsi { get; set; }
        public string wifi_mac { get; set; }
        /// <summary>
        /// Set by the recorder in milliseconds for page views and app close; it stays null for
        /// other behaviors.
        /// </summary>
        public long? event_duration { get; set; }
        #endregion
    }
}
