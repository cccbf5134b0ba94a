/*
 * Data model for operation content shown on the login and exit screens. An OperationInfoItem holds
 * one entry's content, hash, jump URL, local path, validity window and version. An
 * OperationInfoContainer groups such items under a shared validity window and version.
 * QuerationInfo combines single items and containers for the login image, login sub images, status
 * bar, exit image and exit sub images, with an overall version. Every property except those of
 * QuerationUrls starts non-null on construction: strings are empty, QuerationInfo.Version is "0",
 * and nested objects and lists are new empty instances.
 */
using System.Collections.Generic;

namespace Product.B2B
{
    /// <summary>
    /// 每项元素的抽象类
    /// </summary>
    [System.Serializable]
    public class OperationInfoItem
    {
        /// <summary>
        /// Starts as an empty string rather than null, like every other string property of this
        /// item.
        /// </summary>
        public string Content { get; set; } = string.Empty;

        /// <summary>
        /// 整个Item的哈希码，用于验证该条Item是否有效
        /// </summary>
        public string HashCode { get; set; } = string.Empty;

        /// <summary>
        /// 跳转网页
        /// </summary>
        public string JumpUrl { get; set; } = string.Empty;

        /// <summary>
        /// 本地存储的路径
        /// </summary>
        public string LocalPath { get; set; } = string.Empty;

        /// <summary>
        /// 该容器的有效开始时间
        /// </summary>
        public string StartTime { get; set; } = string.Empty;

        /// <summary>
        /// 该容器的有效结束时间
        /// </summary>
        public string EndTime { get; set; } = string.Empty;

        /// <summary>
        /// 整个容器的版本号
        /// </summary>
        public string Version { get; set; } = string.Empty;
    }

    /// <summary>
    /// 运营图片的信息类
    /// </summary>
    [System.Serializable]
    public class QuerationInfo
    {
        /// <summary>
        /// 登陆界面的全屏广告
        /// </summary>
        public OperationInfoItem LoginImage { get; set; } = new OperationInfoItem();

        /// <summary>
        /// 登陆界面的子广告信息
        /// </summary>
        public OperationInfoContainer LoginSubImage { get; set; } = new OperationInfoContainer();

        /// <summary>
        /// 登陆界面的状态栏广告信息
        /// </summary>
        public OperationInfoContainer StatusBar { get; set; } = new OperationInfoContainer();

        /// <summary>
        /// 退出界面的运营信息
        /// </summary>
        public OperationInfoItem ExitImage { get; set; } = new OperationInfoItem();

        /// <summary>
        /// 退出界面的子广告信息
        /// </summary>
        public OperationInfoContainer ExitSubImage { get; set; } = new OperationInfoContainer();

        /// <summary>
        /// 这整个元素的版本信息（包含所有的URL，URL闭包）
        /// </summary>
        public string Version { get; set; } = "0";
    }

    /// <summary>
    /// Groups several items under one validity window; unlike the two classes above, it carries no
    /// [Serializable] attribute.
    /// </summary>
    public class OperationInfoContainer
    {
        /// <summary>
        /// 这一组信息的有效开始时间
        /// </summary>
        public string StartTime { get; set; } = string.Empty;

        /// <summary>
        /// 这一组信息的有效结束时间
        /// </summary>
        public string EndTime { get; set; } = string.Empty;

        /// <summary>
        /// This group's version, stored separately from each item's Version in Data and from
        /// QuerationInfo.Version.
        /// </summary>
        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// Starts as an empty list, so a new container can be enumerated without a null check.
        /// </summary>
        public List<OperationInfoItem> Data { get; set; } = new List<OperationInfoItem>();
    }

    /// <summary>
    /// Pairs a local path with a jump URL; unlike the other types here it has no initializers, so
    /// both properties start as null.
    /// </summary>
    public class QuerationUrls
    {
        public string LocalPath { get; set; }

        public string JumpUrl { get; set; }
    }
}
