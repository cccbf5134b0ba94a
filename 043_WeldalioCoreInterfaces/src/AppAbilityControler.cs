/*
 * Gives library code access to the compression, Base64 and cryptography handlers that the host
 * application supplies through one IApplicationAbility object. Each handler property reads that
 * object again on every access, so nothing is cached and a replacement takes effect on the next
 * read. If the object or the handler is missing, the property throws a NotImplementedException
 * that names it.
 */
using System;
using System.Runtime.CompilerServices;

namespace Weldalio.Core.Interfaces
{
    /// <summary>
    /// 需要应用程序用户配置或者注入的能力
    /// </summary>
    public static class AppAbilityControler
    {
        /// <summary>
        /// 这里会为null,要看宿主APP是否注入了它
        /// </summary>
        public static IApplicationAbility? ApplicationAbility
        {
            get; set;
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, so a null Base64
        /// handler yields the message "please implement the Base64 interface".
        /// </summary>
        private static void CheckParameters<T>(T handler, [CallerMemberName] string propertyName= "")
        {
            if (handler == null)
            {
                throw new NotImplementedException("please implement the "+propertyName+" interface");
            }
        }
        /// <summary>
        /// 压缩接口,如果使用者没有实现则会抛出异常
        /// </summary>
        public static ICompressor Compressor
        {
            get
            {
                var handler = ApplicationAbility?.Compressor;
                CheckParameters(handler);
                return handler;
            }
        }
        /// <summary>
        /// Base64接口,如果使用者没有实现则会抛出异常
        /// </summary>
        public static IBase64 Base64
        {
            get
            {
                var handler = ApplicationAbility?.Base64;
                CheckParameters(handler);
                return handler;
            }
        }

        /// <summary>
        /// 加密解密接口，如果使用者没有实现则会抛出异常
        /// </summary>
        public static ICryptography Cryptography
        {
            get
            {
                var handler = ApplicationAbility?.Cryptography;
                CheckParameters(handler);
                return handler;
            }
        }
    }

}
