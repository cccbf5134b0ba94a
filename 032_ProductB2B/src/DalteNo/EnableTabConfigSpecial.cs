namespace Product.B2B.DalteNo
{
    /// <summary>
    /// 启用Tab配置
    /// </summary>
    internal class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
