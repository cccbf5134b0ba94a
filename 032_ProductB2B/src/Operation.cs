/*
 * Describes one queued change to custom blocks and stores a list of them as XML. Security-typed
 * members are excluded from XML, so BeforSerializePrepare copies them into SecurityMedium members
 * and AfterDeserializeInitialize rebuilds them. OperationSerialization runs these steps around the
 * shared Utility serializer for every operation in the list.
 */
namespace Product.B2B
{
    using Weldalio.Core;
    using Weldalio.Core.Protocols;
    using Weldalio.Sdk;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// 自选板块操作
    /// </summary>
    public class Operation
    {
        /// <summary>
        /// BEFORE_POSTION and AFTER_POSITION are the only positions a reference move accepts.
        /// INVALID_POSITION equals the Position default, int.MinValue.
        /// </summary>
        public const int END_POSTION = -1;
        public const int BEGIN_POSTION = 0;
        public const int INVALID_POSITION = int.MinValue;
        public const int BEFORE_POSTION = -2;
        public const int AFTER_POSITION = -3;

        public enum OperationType
        {
            /// <summary>
            /// Each type is its own bit, but MergeOperations matches them by equality only, one
            /// type per operation.
            /// </summary>
            None = 0b0000,
            BlockAdd = 1,
            BlockDel = 1 << 1,
            BlockSort = 1 << 2,
            BlockRename = 1 << 3,
            StockAdd = 1 << 4,
            StockDel = 1 << 5,
            StockMove = 1 << 6,
            StockOverwrite = 1 << 7,
            StockReferMove = 1 << 8,
            StrangeBlockAdd = 1 << 9,
            UpdateStrategy = 1 << 10 // 特色板块更改策略
        };

        public OperationType Type { get; set; }

        /// <summary>
        /// Operations left at this default are skipped by MergeOperations unless they are sorts.
        /// </summary>
        public int BlockId { get; set; } = Block.BadBlock.id;

        public string BlockName { get; set; } = string.Empty;

        public List<int> OrderBlockIds { get; set; } = new List<int>();

        [XmlIgnore]
        public UserSecurity ReferenceSecurity { get; set; }
        [XmlIgnore]
        public UserSecurity TargetSecurity { get; set; }

        public List<SecurityMedium> SecurityMediums { get; set; } = new List<SecurityMedium>();

        [XmlIgnore]
        public List<UserSecurity> Securities { get; set; } = new List<UserSecurity>();

        public int Position { get; set; } = int.MinValue;

        public SecurityMedium ReferenceSecurityMedium { get; set; } = new SecurityMedium();

        public SecurityMedium TargetSecurityMedium { get; set; } = new SecurityMedium();

        public string StrategyContent { get; set; }


        public void BeforSerializePrepare()
        {
            SecurityMediums = SecurityMedium.FromSecurities(this.Securities);
            // A null TargetSecurity or ReferenceSecurity gives a medium with null Code, Market and
            // fields.
            TargetSecurityMedium = new SecurityMedium() { Code = TargetSecurity?.Code?.ToString(), Market = TargetSecurity?.Market?.ToString(), UserSecurityFields = TargetSecurity?.UserSecurityFields };
            ReferenceSecurityMedium = new SecurityMedium() { Code = ReferenceSecurity?.Code?.ToString(), Market = ReferenceSecurity?.Market?.ToString(), UserSecurityFields = ReferenceSecurity?.UserSecurityFields };
        }

        public void AfterDeserializeInitialize()
        {
            Securities = SecurityMedium.ToSecurities(SecurityMediums);
            TargetSecurity = new UserSecurity((Weldalio.Core.Market)TargetSecurityMedium.Market, TargetSecurityMedium.Code) { UserSecurityFields = TargetSecurityMedium?.UserSecurityFields };
            // Rebuilt from the mediums written by BeforSerializePrepare, with the fields list
            // carried over by reference.
            ReferenceSecurity = new UserSecurity((Weldalio.Core.Market)ReferenceSecurityMedium.Market, ReferenceSecurityMedium.Code) { UserSecurityFields = ReferenceSecurityMedium?.UserSecurityFields };
        }
    }


    // 板块操作序列化和反序列化

    public static class OperationSerialization
    {
        public static List<Operation> Deserialize(string filePath)
        {
            try
            {
                var operations = Utility.Instance.DeserializeWithXML(typeof(List<Operation>), filePath) as List<Operation>;
                if (operations != null)
                {
                    // Each operation gets its securities rebuilt before the list is returned.
                    operations.ForEach(operation => operation.AfterDeserializeInitialize());
                }
                return operations;
            }
            catch { Logger.Error("[自选板块]操作, 反序列化失败", true); }
            // An exception gives an empty list, while content that is not a List<Operation> gives
            // null from the cast above.
            return new List<Operation>();
        }

        public static void Serialize(List<Operation> operations, string filePath)
        {
            try
            {
                foreach (var o in operations)
                {
                    // Prepares every operation first, so the mediums reflect the current
                    // securities when written.
                    o.BeforSerializePrepare();
                }
                Utility.Instance.SerializeWithXML(typeof(List<Operation>), operations, filePath);
            }
            catch { Logger.Error("[自选板块]操作, 序列化失败", true); }
        }
    }
}
