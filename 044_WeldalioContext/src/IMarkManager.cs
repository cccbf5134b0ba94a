using System;
using System.Collections.Generic;
using Color = System.Windows.Media.Color;

namespace Weldalio.Context
{
    /// <summary>
    /// Number and colour marks on securities.
    /// </summary>
    public interface IMarkManager:IWeldalioInterface
    {
        /// <summary>
        /// 数字标记改变事件
        /// </summary>
        event Action AllMarkChanged;

        /// <summary>
        /// 数字标记改变事件
        /// </summary>
        event Action<IReadOnlyList<Core.Security>> MarkChanged;


        /// <summary>
        /// 设置数字标记
        /// </summary>
        /// <param name="security">证券</param>
        /// <param name="mark">数字标记</param>
        void SetNumberMark(Core.Security security, NumberMark mark);

        /// <summary>
        /// 设置数字标记（通知给插件，数据才能下发给客户端）
        /// </summary>
        /// <param name="stockMarks">证券及对应的数字标记键值对</param>
        void SetNumberMark(IReadOnlyDictionary<Core.Security, NumberMark> stockMarks);

        /// <summary>
        /// 清空所有的数字标记
        /// </summary>
        void ClearAllNumberMark();

        /// <summary>
        /// 获取所有数字标记
        /// </summary>
        /// <returns>证券及对应的数字标记键值对</returns>
        IReadOnlyDictionary<Core.Security, NumberMark> GetStockWithNumberMark();

        /// <summary>
        /// 获取对应证券的数字标记
        /// </summary>
        /// <param name="security">证券</param>
        /// <returns>返回数字标记实体，如果该证券没有标记则返回null</returns>
        NumberMark GetNumberMarkInfo(Core.Security security);

        /// <summary>
        /// 允许设置的数字标记
        /// </summary>
        IReadOnlyList<NumberMark> ValidateNumberMarks { get; }

        /// <summary>
        /// 设置颜色标记
        /// </summary>
        /// <param name="security">证券</param>
        /// <param name="mark">颜色标记</param>
        void SetColorMark(Core.Security security, ColorMark mark);

        /// <summary>
        /// 设置颜色标记
        /// </summary>
        /// <param name="stockMarks">证券及对应颜色标记的键值对</param>
        void SetColorMark(IReadOnlyDictionary<Core.Security, ColorMark> stockMarks);

        /// <summary>
        /// 清空所有的颜色标记
        /// </summary>
        void ClearAllColorMark();

        /// <summary>
        /// 获取已经被设置过颜色标记的证券及对应的标记
        /// </summary>
        /// <returns>证券及对应的标记键值对，如果没有标记则返回空</returns>
        IReadOnlyDictionary<Core.Security, ColorMark> GetStockWithColorMark();

        /// <summary>
        /// 或者对应证券的颜色标记
        /// </summary>
        /// <param name="security">证券</param>
        /// <returns>颜色标记实体，没有被标记则返回null</returns>
        ColorMark GetColorMarkInfo(Core.Security security);

        /// <summary>
        /// 允许设置的颜色标记
        /// </summary>
        IReadOnlyList<ColorMark> ValidateColorMarks { get;  }
        
        /// <summary>
        /// 清空所有的标记
        /// </summary>
        void ClearAllMark();

        /// <summary>
        /// 发送同步消息（会自动获取标记并通知插件）
        /// </summary>
        void Save();

        /// <summary>
        /// 返回画线是否已经开始同步了
        /// </summary>
        bool SyncEnabled { get;  }


    }
}
