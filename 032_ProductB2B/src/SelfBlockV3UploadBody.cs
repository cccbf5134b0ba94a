/*
 * Request body for uploading groups; the property names are lowercase to match the JSON keys.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Product.B2B
{
    public class SelfBlockV3UploadBody
    {
        public long groupVersion { set; get; }

        public List<Group> group { set; get; } = new List<Group>();
    }

    public class Group
    {
        /// <summary>
        /// Value groupId holds until it is assigned.
        /// </summary>
        public const int GROUPID_IGNORE_VALUE = -1;
        public const string TEMPID_IGNORE_VALUE = "";

        /// <summary>
        /// As in BlockUploadData, the attribute documents the default and the initializer sets it.
        /// </summary>
        [DefaultValue(GROUPID_IGNORE_VALUE)]
        public int groupId { set; get; } = GROUPID_IGNORE_VALUE;

        public string groupName { set; get; }
        public string stocks { set; get; }

        [DefaultValue(TEMPID_IGNORE_VALUE)]
        public string tmpId { set; get; } = TEMPID_IGNORE_VALUE;
    }
}
