/*
 * Defines the application and product objects for this B2B edition. RunInstance hands a new
 * ApplicationSpecial and a new Product to RunProduct. The Product constructor passes a new
 * InstanceFactory to its base. DisplayName reads the static ProductName, so both classes share one
 * display name. The two Replace properties supply the app-category labels and the web-app list,
 * and each is rebuilt as a new collection on every read.
 */
using System;
using System.Collections.Generic;
using Weldalio.Context.Misc;

namespace Product.B2B.LantaZo
{
    public class ApplicationSpecial : B2BApplication
    {
        /// <summary>
        /// Builds a fresh application and a fresh product on each call and passes both to
        /// RunProduct together.
        /// </summary>
        public static void RunInstance()
        {
	        RunProduct(new ApplicationSpecial(), new Product());
        }

        /// <summary>
        /// Static, so DisplayName can read it without an ApplicationSpecial instance.
        /// </summary>
        public static string ProductName { get; } = "双子星宽睿VIP";

        /// <summary>
        /// Equals the namespace-qualified name of the Product class declared below,
        /// Product.B2B.LantaZo plus Product.
        /// </summary>
        public override string ProductTypeName { get; } = "Product.B2B.LantaZo.Product";

        public override string ProductId { get; } = "WeldalioB2BLantaZo";
    }

    public class Product : B2BProduct
    {
        /// <summary>
        /// The only argument to the base is a new InstanceFactory, whose Create overrides return
        /// this edition's subclasses.
        /// </summary>
        public Product() : base(new InstanceFactory())
        {
        }

        public override string DisplayName
        {
            get
            {
                return ApplicationSpecial.ProductName;
            }
        }

        /// <summary>
        /// Maps app-type numbers 1 to 4 to category labels, and the expression body builds a new
        /// dictionary on every read. The web apps below set apptype to 1, 2 or 4, which have keys
        /// here, or to 99, which has none.
        /// </summary>
        protected override Dictionary<int, string> ReplaceApptype => new Dictionary<int, string>()
        {
            [1] = "远航特色数据",
            [2] = "特色数据",
            [3] = "财经/社区",
            [4] = "学习/帮助"
        };

        /// <summary>
        /// Holds fifteen items. The first four give only an id and a null name. The other eleven
        /// each set name, Url, thumbnail and apptype: four use apptype 1, four use 4, two use 99
        /// and one uses 2. All of these are built anew on each read.
        /// </summary>
        protected override List<WebAppItem> ReplaceWebAppItems => new List<WebAppItem>
        {
            new WebAppItem
            {
                // new Guid(string) accepts hex digits in either case, so the lower-case and
                // upper-case ids here both parse. A malformed id would throw FormatException each
                // time the list is built, which happens on every read of ReplaceWebAppItems.
                id = new Guid("e5156c58-f76d-48fa-8852-d1f36e5f2e9c"),
                name = null
            },
            new WebAppItem
            {
                id = new Guid("48839628-6A7D-4CE9-960F-A2BAA6EEBD15"),
                name = null
            },
            new WebAppItem
            {
                id = new Guid("1a9f8477-3cb7-4088-a0da-4b48af9cdf50"),
                name = null
            },
            new WebAppItem
            {
                id = new Guid("c70ef885-0c9c-4e9d-b550-88b986fe28cc"),
                name = null
            },
            new WebAppItem
            {
                id = new Guid("5627CAB4-6E5B-4427-BF81-FBFC1F6A1C9D"),
                name = "远航投教",
                Url = "http://edu.jalreren.com.cn/",
                thumbnail = WebIcon.Gmxx,
                apptype = 4
            },
            new WebAppItem
            {
                id = new Guid("51CE5DA3-7B3A-4628-8F24-031311516D51"),
                name = "远航公告",
                Url = "http://www.jalreren.com.cn/newsite/online/announcement.html",
                thumbnail = WebIcon.Sjzx,
                apptype = 1
            },
            new WebAppItem
            {
                id = new Guid("3D7C104F-470E-423B-BA73-6D65374F5B50"),
                name = "远航研究",
                Url = "http://www.jalreren.com.cn/yhwz/yhyj/index.shtml",
                thumbnail = WebIcon.Sjzx,
                apptype = 1
            },
            new WebAppItem
            {
                id = new Guid("2434AEB0-7B80-4AFD-B55C-542EC9A593EE"),
                name = "下载中心",
                Url = "http://www.jalreren.com.cn/newsite/online/downloadCenter.html",
                thumbnail = WebIcon.Sjzx,
                apptype = 99
            },
            new WebAppItem
            {
                id = new Guid("99E80B1D-ABF3-4577-97F1-271C302AD3DD"),
                name = "远航观点",
                Url = "http://www.jalreren.com.cn/newsite/insights.html",
                thumbnail = WebIcon.Sjzx,
                apptype = 1
            },
            new WebAppItem
            {
                id = new Guid("8BF7F6CC-40C3-4D9E-838C-08492A37AD30"),
                name = "远航开户",
                Url = "http://www.jalreren.com.cn/newsite/online/openAccount.html",
                thumbnail = WebIcon.Sjzx,
                apptype = 4
            },
            new WebAppItem
            {
                id = new Guid("7616862B-E220-46FB-B373-0C3EC16F08DE"),
                name = "营业网点",
                Url = "http://www.jalreren.com.cn/newsite/online/branchNetwork.html",
                thumbnail = WebIcon.Sjzx,
                apptype = 4
            },
            new WebAppItem
            {
                id = new Guid("2DF72A0F-EF82-4511-A472-6E9919EE8C5B"),
                name = "在线客服",
                Url = "https://cdns.jalreren.com.cn/cdn/online-client/#/chat",
                thumbnail = WebIcon.Sjzx,
                apptype = 4
            },
            new WebAppItem
            {
                id = new Guid("51F687E4-EEAE-958C-A3EA-491A892CC891"),
                name = "应急措施公告",
                Url = "https://www.jalreren.com.cn/newsite/online/announcementDetail.html?docId=6956142 ",
                thumbnail = WebIcon.Sjzx,
                apptype = 99
            },
            new WebAppItem
            {
                id = new Guid("812A42FC-71C6-41C7-9177-BF786D07142C"),
                name = "重点监控证券",
                Url = "https://cdns.jalreren.com.cn/cdn/stock-monitor/#/?from=pc",
                thumbnail = WebIcon.Sjzx,
                apptype = 1
            },
            new WebAppItem
            {
                id = new Guid("8CC3FCE0-2B8B-4802-9739-3B5CD9E10956"),
                name = "防非提示",
                Url = "https://www.jalreren.com.cn/newsite/online/announcement.html?tab=dfzl&channel=szx",
                thumbnail = WebIcon.WebAlert,
                apptype = 2
            }

        };
    }
}
