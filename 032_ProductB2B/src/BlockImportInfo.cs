namespace Product.B2B
{
    /// <summary>
    /// 板块数据导入的状态信息类
    /// </summary>
    [System.Serializable]
    public class BlockImportInfo
    {
        /// <summary>
        /// 是否已经导入
        /// </summary>
        public bool HasImported { get; set; }

        /// <summary>
        /// 该导入时的用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 自选板块的类型
        /// </summary>
        public ImportBlockType BlockType { get; set; }
    }

    /// <summary>
    /// 导入判断的结果类：
    /// </summary>
    public class ImportResult
    {
        /// <summary>
        /// 是否需要导入
        /// </summary>
        public bool IsNeedImport { get; set; }

        /// <summary>
        /// 具体的板块数据：
        /// </summary>
        public BlockList BlocksData { get; set; }

        /// <summary>
        /// Shared instance; callers must not modify it, or every later reference sees the change.
        /// </summary>
        public static readonly ImportResult NoNeedImport = new ImportResult { IsNeedImport = false };
    }
}
