namespace GalvoLin.Abstractions
{
    /// <summary>
    /// 数据点样式
    /// </summary>
    public abstract class DataPointStyle
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        protected DataPointStyle()
        {

        }
    }
}
