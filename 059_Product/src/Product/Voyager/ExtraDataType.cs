namespace Product.Voyager
{
    /// <summary>
    /// 在双击时候传递额外数据的方式
    /// </summary>
    public enum ExtraDataType
    {
        /// <summary>
        /// The only value is 0, so a default-initialised ExtraDataType already means
        /// CurrentSecurity.
        /// </summary>
        CurrentSecurity,
    }
}
