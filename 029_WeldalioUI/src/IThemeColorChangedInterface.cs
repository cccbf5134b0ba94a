using System;

namespace Weldalio.UI
{

    /// <summary>
    /// Implemented by panels that recolour themselves when the theme colour changes.
    /// </summary>
    public interface IThemeColorChangedInterface
    {
        /// <summary>
        /// 必须加载完毕
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        void OnThemeColorLoaded(object obj, EventArgs e);

        //更改颜色
        void HandleThemeColorChanged();
    }


}
