using System;

namespace GalvoLin.Abstractions
{
    /// <summary>
    /// 可视对象构件
    /// </summary>
    public abstract class VisualAssembly
    {
        /// <summary>
        /// 连接可视对象
        /// </summary>
        public VisualModule ConnectVisual;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="visual"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public VisualAssembly(VisualModule visual)
        {
            // Every assembly must be tied to a visual, so null is rejected here; ConnectVisual is
            // a public field, though, and can still be reassigned later.
            ConnectVisual = visual ?? throw new ArgumentNullException("please");
        }

        #region All

        /// <summary>
        /// 编码变化时发生
        /// </summary>
        public abstract event VisualChangedHandler SeriesChanged;


        /// <summary>
        /// 数据可视化编码是否完成
        /// </summary>
        public abstract bool IsDataComplete { get; }


        #endregion
    }
}
