/*
 * Holds the endpoints of the header scheme service. One list address is read by GET and has
 * placeholders. The POST addresses add, reorder, switch, update content, rename and delete
 * schemes.
 */
namespace Weldalio.UGC.Service
{
    public static class WEbHeaderConstDefines
    {
        /// <summary>
        /// The placeholders {0}, {1} and {2} take the version, language and protocol version in
        /// that order; the fetch method fills them with string.Format.
        /// </summary>
        public const string GetHeadSchemeUrl = "http://headerdata.example/optdata/selfheader/open/api/v1/list?version={0}&lang={1}&protocol_version={2}";

        public const string AddHeadSchemeUrl = "http://headerdata.example/optdata/selfheader/open/api/v1/add";

        public const string ChangeOrderUrl = "http://headerdata.example/optdata/selfheader/open/api/v1/change_order";

        // 切换方案中指定的表头分组为当前生效表头
        public const string SwitchHeadInUseUrl = "http://headerdata.example/optdata/selfheader/open/api/v1/use";

        public const string ModifyHeadInUseUrl = "http://headerdata.example/optdata/selfheader/open/api/v1/update_content";

        public const string ModifyHeadNameUrl = "http://headerdata.example/optdata/selfheader/open/api/v1/update_name";

        public const string DeleteHeadNameUrl = "http://headerdata.example/optdata/selfheader/open/api/v1/delete";
    }
}
