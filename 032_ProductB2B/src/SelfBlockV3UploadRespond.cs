/*
 * Reply to a group upload: a new list-level version plus, for each group, its server id, tmpId and
 * version.
 */
namespace Product.B2B
{
    public class SelfBlockV3UploadRespond
    {
        public int flag { set; get; }

        public string msg { set; get; }

        public Data data { set; get; }
    }

    public class Data
    {
        public long version { set; get; }

        public RespondGroup[] group { set; get; }
    }

    public class RespondGroup
    {
        public long version { set; get; }

        public int groupId { set; get; }

        public string tmpId { set; get; }
    }
}
