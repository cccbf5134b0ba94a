/*
 * Holds the cloud-side custom block list: a list version, the blocks, and each block's securities.
 * The UserSecurity list is excluded from XML, so each block copies it into SecurityMedium string
 * pairs before serializing and rebuilds it after deserializing. The BlockList methods fan those
 * two steps out to every block. VersionBlockComparer orders blocks by their position in a given ID
 * list.
 */
using System.Collections.Generic;

namespace Product.B2B
{
    using Weldalio.Core;
    using Weldalio.Core.Protocols;
    using Weldalio.Sdk;
    using System;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// 目前这个只表示和云端之间的状态
    /// 为了兼容老版本 添加的新类型
    /// </summary>
    public class BlockList
    {

        public const Int64 DEFAULT_VERSION = -1;

        public Int64 BlocksVersion { get; set; } = DEFAULT_VERSION;


        /// <summary>
        /// Rejects null so that Blocks.ForEach in the two conversion methods always has a list to
        /// walk.
        /// </summary>
        public List<VersionBlock> Blocks { get => blocks; set => blocks = value == null ? throw new ArgumentException(nameof(value)) : value; }


        public void BeforSerializePrepare()
        {
            Blocks.ForEach(b => b.BeforSerializePrepare());
        }

        public void AfterDeserializeInitialize()
        {
            Blocks.ForEach(b => b.AfterDeserializeInitialize());
        }
        private List<VersionBlock> blocks = new List<VersionBlock>();
    }


    /// <summary>
    /// 用于记录云端自选板块的数据结构
    /// 目前必须要保持 云端与这个是一样的
    /// </summary>
    public class VersionBlock
    {
        public Int64 StockVersion { get; set; }


        public void BeforSerializePrepare()
        {
            SecurityNodes = SecurityMedium.FromSecurities(this.Securities);
        }

        public void AfterDeserializeInitialize()
        {
            Securities = SecurityMedium.ToSecurities(SecurityNodes);
        }

        public string BlockName { get; set; }
        public int BlockId { get; set; }
       
        /// <summary>
        /// 是否是特色板块
        /// </summary>
        public bool IsStrategyBlock { get; set; } = false; // 特色板块新增字段

        private string strategyNameAndContent;
        /// <summary>
        /// 特色板块的策略名称+策略内容
        /// </summary>
        public string StrategyContent // format: strategyName|strategyContent
        {
            get => strategyNameAndContent;
            // Any assignment, including null or one made by the deserializer, marks the block as a
            // strategy block.
            set
            {
                strategyNameAndContent = value;
                IsStrategyBlock = true;
            }
        }

        public override bool Equals(object obj)
        {
            var block = obj as VersionBlock;
            // Compares name, ID and securities in order. StrategyContent and IsStrategyBlock are
            // not part of equality.
            return block != null &&
                   BlockName == block.BlockName &&
                   BlockId == block.BlockId &&
                   Securities.SequenceEqual(block.Securities);
        }

        public override int GetHashCode()
        {
            // Hashes only name and ID, a subset of the fields Equals checks, so equal blocks
            // always hash alike.
            var hashCode = -1280717440;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(BlockName);
            hashCode = hashCode * -1521134295 + BlockId.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// 序列化兼容
        /// </summary>
        public List<SecurityMedium> SecurityNodes { get; set; } = new List<SecurityMedium>();

        [XmlIgnore]
        public List<UserSecurity> Securities { get; set; } = new List<UserSecurity>();
    }


    public class SecurityMedium
    {
        public SecurityMedium()
        {
        }
        public SecurityMedium(string code, string market)
        {
            Code = code;
            Market = market;
        }
        public SecurityMedium(Security security)
        {
            Code = security.Code.ToString();
            Market = security.Market.ToString();
        }

        public string Code { get; set; }

        public string Market { get; set; }

        public UserSecurity ToSecurity()
        {
            // Market is turned back into Weldalio.Core.Market through an explicit conversion from
            // string. UserSecurityFields is handed over as the same list reference.
            return new UserSecurity((Weldalio.Core.Market)Market, Code) { UserSecurityFields = this.UserSecurityFields };
        }

        public static List<SecurityMedium> FromSecurities(ICollection<UserSecurity> Securities)
        {
            // Null or empty input gives a new empty list rather than null.
            if (Securities == null || Securities.Any() == false)
            {
                return new List<SecurityMedium>();
            }
            return Securities.Select(s => new SecurityMedium(s) { UserSecurityFields = s.UserSecurityFields }).ToList();
        }

        public static SecurityMedium FromSecurities(UserSecurity Securities)
        {
            if (Securities == null)
            {
                // A null security yields an empty medium with null Code and Market.
                return new SecurityMedium();
            }
            return new SecurityMedium(Securities) { UserSecurityFields = Securities.UserSecurityFields };
        }

        public static List<UserSecurity> ToSecurities(ICollection<SecurityMedium> mediums)
        {
            if (mediums == null || mediums.Any() == false)
            {
                return new List<UserSecurity>();
            }
            return mediums.Select(s => s.ToSecurity()).ToList();
        }

        public List<UserSecurityField> UserSecurityFields { get; set; }
    }

    /// <summary>
    /// 板块排序比较器
    /// </summary>
    public class VersionBlockComparer : IComparer<VersionBlock>
    {
        readonly List<int> sortedIds = null;
        public VersionBlockComparer(List<int> orderedBlockIds)
        {
            sortedIds = orderedBlockIds;
        }

        public int Compare(VersionBlock x, VersionBlock y)
        {
            var result = 0;
            // IDs absent from sortedIds get -1 and so sort ahead of every listed block. With
            // sortedIds [7, 3], block 7 (index 0) comes before block 3 (index 1), and block 9
            // (index -1) comes before both. List.Sort is unstable, so unlisted blocks may change
            // their relative order.
            var xIndex = sortedIds.IndexOf(x.BlockId);
            var yIndex = sortedIds.IndexOf(y.BlockId);
            if (xIndex > yIndex) result = 1;
            if (xIndex < yIndex) result = -1;
            return result;
        }
    }
}
