/*
 * Names the community windows: post, details and image preview. Each has a fixed value from 0 to 2
 * and a Description string.
 */
namespace Weldalio.Sdk.Community
{
    public enum ComunityWindowType
    {
        /// <summary>
        /// 发表直播
        /// </summary>
        [System.ComponentModel.Description("post")]
        Post = 0,

        /// <summary>
        /// 直播详情
        /// </summary>
        [System.ComponentModel.Description("details")]
        Details = 1,

        /// <summary>
        /// 大图预览
        /// </summary>
        [System.ComponentModel.Description("imgPreview")]
        ImgPreview = 2,
    }

}
