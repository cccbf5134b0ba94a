namespace Product.B2B
{
    /// <summary>
    /// 是否是快速通道
    /// </summary>
    public enum IsLinkFast
    {
        /// <summary>
        /// Values are the character codes of '0' and '1', i.e. 48 and 49, not 0 and 1.
        /// </summary>
        False = '0',
        True = '1'
    }
}
