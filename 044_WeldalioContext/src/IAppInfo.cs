/*
 * Describes the running product: its name, id, description, semantic version string, author and
 * contact details, and the app, program and cache paths. CurrentCulture is the only writable
 * property here. CurrentCultureChanged hands listeners the new CultureInfo.
 */
using System;
using System.Globalization;

namespace Weldalio.Context
{
    public interface IAppInfo : IWeldalioInterface
    {
        /// <summary>
        /// 产品的名称
        /// </summary>
        string ProductName { get; }

        /// <summary>
        /// 产品的ID
        /// </summary>
        string ProductId { get; }

        /// <summary>
        /// 产品的简介
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 产品的版本号，语义化的版本信息，版本1.4.5的表示方式：1.4.5
        /// </summary>
        string Version { get; }

        string Author { get; }

        string CopyRight { get; }

        string Website { get; }

        string Email { get; }

        string Telephone { get; }

        string AppDirectory { get; }

        string MainProgram { get; }

        string PublicCacheDirectory { get; }

        CultureInfo CurrentCulture { get; set; }

        event Action<CultureInfo> CurrentCultureChanged;
    }
}
