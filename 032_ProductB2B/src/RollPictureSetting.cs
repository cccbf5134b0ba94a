namespace Product.B2B
{
    /// <summary>
    /// RollPictureSetting 轮播图设置
    /// </summary>
    public class RollPictureSetting
    {
        /// <summary>
        /// 是否启用 轮播图设置
        /// </summary>
        public bool EnableRollPicture { get; set; }

        /// <summary>
        /// 展示图片的类型
        /// </summary>
        public ImgRollType RollType { get; set; }

        /// <summary>
        /// 轮播动画持续时间
        /// </summary>
        public int RollPictureInterval { get; set; } = 2;

        /// <summary>
        /// 轮播图固定时间
        /// </summary>
        public int RollPictureContinue { get; set; } = 2;

        /// <summary>
        /// 内部图标高度
        /// </summary>
        public double ImageHeight { get; set; } = 100;

        /// <summary>
        /// 内部图标宽度
        /// </summary>
        public double ImageWidth { get; set; } = 100;
    }
}
