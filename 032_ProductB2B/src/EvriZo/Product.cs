/*
 * Defines this edition's application entry point and product object: RunInstance hands a new
 * ApplicationSpecial and a new Product to RunProduct. Building a Product gives the base class a
 * fresh InstanceFactory and then installs an AuthCenterSpecial in the static
 * AuthCenterB2BManager.AuthCenterSpecial slot, which is state held outside any one instance. The
 * display name comes from the static ProductName. The product also replaces the base category
 * labels and web-app entries with its own tables, which are rebuilt on every read.
 */
namespace Product.B2B.EvriZo
{
    using System.Collections.Generic;

    using Weldalio.Context.Misc;
    using Weldalio.Sdk;

    /// <summary>
    ///  B2B的双子星产品
    /// </summary>
    public class ApplicationSpecial : B2BApplication
    {
        /// <summary>
        /// Static entry point. Each call builds a new application and a new product, so nothing is
        /// reused between calls.
        /// </summary>
        public static void RunInstance()
        {
            // C# evaluates both arguments, left to right, before RunProduct is entered. The
            // Product constructor has therefore already replaced the auth-center slot when
            // RunProduct starts.
            RunProduct(new ApplicationSpecial(), new Product());
        }

        /// <summary>
        /// Static, so Product.DisplayName can read it without an ApplicationSpecial instance; both
        /// report this one literal, and editing it changes both.
        /// </summary>
        public static string ProductName => "示例双子星策略交易";

        /// <summary>
        /// Spells out the namespace-qualified name of the Product class declared below in this
        /// file. Renaming that class or its namespace leaves this string unchanged, so the two
        /// would no longer match.
        /// </summary>
        public override string ProductTypeName => "Product.B2B.EvriZo.Product";

        /// <summary>
        /// Fixed identifier string for this edition, returned unchanged on every read.
        /// </summary>
        public override string ProductId => "WeldalioB2BEvriZo";
    }

    /// <summary>
    /// Product configuration for this edition. The base class receives the factory whose methods
    /// return the customised pages, widgets and configs. This class supplies the display name and
    /// the replacement category and web-app tables.
    /// </summary>
    public class Product : B2BProduct
    {
        /// <summary>
        /// Each Product gets its own new InstanceFactory, which is passed to B2BProduct before this
        /// constructor's body runs.
        /// </summary>
        public Product()
            : base(new InstanceFactory())
        {
            // Assigned after the base constructor has finished, so code in B2BProduct's
            // constructor still sees whatever the static slot held before. Because the slot is
            // static, building a second Product replaces the instance set by the first.
            // GetSpecialAuthStr on the installed object then decides the extra auth query flags.
            AuthCenterB2BManager.AuthCenterSpecial = new AuthCenterSpecial();
        }

        /// <summary>
        /// Reads the static ApplicationSpecial.ProductName, so the product and the application
        /// report the same name.
        /// </summary>
        public override string DisplayName => ApplicationSpecial.ProductName;

        /// <summary>
        /// Maps the integer keys 1 to 4 to display labels. A new dictionary is built on every read,
        /// so editing the result does not affect later reads. Among the items in
        /// ReplaceWebAppItems, apptype values 1, 2 and 4 have a label here, key 3 is used by no
        /// item, and 99 has no key in this map.
        /// </summary>
        protected override Dictionary<int, string> ReplaceApptype => new Dictionary<int, string>
                                                                    {
                                                                       [1] = "示例特色数据",
                                                                       [2] = "特色数据",
                                                                       [3] = "财经/社区",
                                                                       [4] = "学习/帮助"
                                                                    };

        /// <summary>
        /// Fifteen entries, rebuilt on every read. The first four set only an id and a null name.
        /// The other eleven also set a name, a Url, a thumbnail and an apptype: four use apptype 1,
        /// one uses 2, four use 4 and two use 99. All eleven use WebIcon.Sjzx except one with
        /// WebIcon.Gmxx and one with WebIcon.WebAlert. Entries keep the order of the initializer,
        /// so inserting an item shifts the position of every item after it.
        /// </summary>
        protected override List<WebAppItem> ReplaceWebAppItems => new List<WebAppItem>
                                                                {
                                                                    new WebAppItem
                                                                    {
                                                                        // Each id is parsed from a fixed GUID literal.
                                                                        // Parsing ignores letter case, so the upper-case and
                                                                        // lower-case literals in this list are equally
                                                                        // valid, and two literals differing only in case
                                                                        // give the same Guid value. A malformed literal
                                                                        // compiles but throws FormatException when the
                                                                        // property is read.
                                                                        id = new System.Guid("e5156c58-f76d-48fa-8852-d1f36e5f2e9c"),
                                                                        name = null
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("48839628-6A7D-4CE9-960F-A2BAA6EEBD15"),
                                                                        name = null
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("1a9f8477-3cb7-4088-a0da-4b48af9cdf50"),
                                                                        name = null
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("c70ef885-0c9c-4e9d-b550-88b986fe28cc"),
                                                                        name = null
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("5627CAB4-6E5B-4427-BF81-FBFC1F6A1C9D"),
                                                                        name = "示例投教",
                                                                        Url = @"http://edu.broker.example/",
                                                                        thumbnail = WebIcon.Gmxx,
                                                                        apptype = 4
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("51CE5DA3-7B3A-4628-8F24-031311516D51"),
                                                                        name = "示例公告",
                                                                        Url = @"http://www.broker.example/newsite/online/announcement.html",
                                                                        thumbnail = WebIcon.Sjzx,
                                                                        apptype = 1
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("3D7C104F-470E-423B-BA73-6D65374F5B50"),
                                                                        name = "示例研究",
                                                                        Url = @"http://www.broker.example/yhwz/yhyj/index.shtml",
                                                                        thumbnail = WebIcon.Sjzx,
                                                                        apptype = 1
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("2434AEB0-7B80-4AFD-B55C-542EC9A593EE"),
                                                                        name = "下载中心",
                                                                        Url = @"http://www.broker.example/newsite/online/downloadCenter.html",
                                                                        thumbnail = WebIcon.Sjzx,
                                                                        apptype = 99
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("99E80B1D-ABF3-4577-97F1-271C302AD3DD"),
                                                                        name = "示例观点",
                                                                        Url = @"http://www.broker.example/newsite/insights.html",
                                                                        thumbnail = WebIcon.Sjzx,
                                                                        apptype = 1
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("8BF7F6CC-40C3-4D9E-838C-08492A37AD30"),
                                                                        name = "示例开户",
                                                                        Url = @"http://www.broker.example/newsite/online/openAccount.html",
                                                                        thumbnail = WebIcon.Sjzx,
                                                                        apptype = 4
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("7616862B-E220-46FB-B373-0C3EC16F08DE"),
                                                                        name = "营业网点",
                                                                        Url = @"http://www.broker.example/newsite/online/branchNetwork.html",
                                                                        thumbnail = WebIcon.Sjzx,
                                                                        apptype = 4
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("2DF72A0F-EF82-4511-A472-6E9919EE8C5B"),
                                                                        name = "在线客服",
                                                                        Url = @"https://cdns.broker.example/cdn/online-client/#/chat",
                                                                        thumbnail = WebIcon.Sjzx,
                                                                        apptype = 4
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("51F687E4-EEAE-958C-A3EA-491A892CC891"),
                                                                        name = "应急措施公告",
                                                                        Url = @"https://www.broker.example/newsite/online/announcementDetail.html?docId=6956142 ",
                                                                        thumbnail = WebIcon.Sjzx,
                                                                        apptype = 99
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("812A42FC-71C6-41C7-9177-BF786D07142C"),
                                                                        name = "重点监控证券",
                                                                        Url = @"https://cdns.broker.example/cdn/stock-monitor/#/?from=pc",
                                                                        thumbnail = WebIcon.Sjzx,
                                                                        apptype = 1
                                                                    },
                                                                    new WebAppItem
                                                                    {
                                                                        id = new System.Guid("8CC3FCE0-2B8B-4802-9739-3B5CD9E10956"),
                                                                        name = "防非提示",
                                                                        Url = @"https://www.broker.example/newsite/online/announcement.html?tab=dfzl&channel=szx",
                                                                        thumbnail = WebIcon.WebAlert,
                                                                        apptype = 2
                                                                    },
                                                                };
    }
}
