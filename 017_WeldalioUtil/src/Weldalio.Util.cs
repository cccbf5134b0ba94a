/*
 * Groups three independent static helpers: a process-wide memory cache guarded by a reader/writer
 * lock, reflection-based object copying, and string encryption and hashing that return Base64 or
 * lowercase hex text. The cache methods share one MemoryCache and one lock for the life of the
 * process, and reject null keys and values with ArgumentNullException before taking the lock. Both
 * copy helpers build the new object with Activator.CreateInstance, so copied types need a public
 * parameterless constructor. The AES methods turn any password string into a 32-byte key through
 * GetKey, so decryption needs the same password and IV that were used to encrypt.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;


using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

using Weldalio.Measurablity;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;

namespace Weldalio.Util {
    public static class CacheHelper {
        /// <summary>
        /// Shared by all callers; entries set without an expiration stay until they are removed or
        /// evicted by the cache.
        /// </summary>
        static readonly IMemoryCache _cache = new MemoryCache( new MemoryCacheOptions() );

        private static readonly ReaderWriterLockSlim _cacheLock = new ReaderWriterLockSlim();

        /// <summary>
        /// 从缓存中获取数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T? GetCache<T>( object key ) where T : class {

            if ( key == null ) {
                throw new ArgumentNullException( "key" );
            }

            T? value = default;

            // The read lock lets many readers run together but waits while a writer holds the
            // lock.
            _cacheLock.EnterReadLock();
            try {
                // The generic TryGetValue leaves value null when the key is missing or the stored
                // object is not a T.
                _cache.TryGetValue<T>( key, out value );
            } finally {
                _cacheLock.ExitReadLock();
            }
            return value;
        }

        /// <summary>
        /// 设置缓存
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetCache( object key, object value ) {
            if ( key == null ) {
                throw new ArgumentNullException( "key" );
            }

            if ( value == null ) {
                throw new ArgumentNullException( "value" );
            }

            _cacheLock.EnterWriteLock();
            try {
                // Set replaces any entry already stored under the same key.
                _cache.Set<object>( key, value );
            } finally {
                _cacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 设置缓存
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="absoluteExpirationRelativeToNow">固定时间过期</param>
        public static void SetCache( object key, object value, TimeSpan absoluteExpirationRelativeToNow ) {
            if ( key == null ) {
                throw new ArgumentNullException( "key" );
            }

            if ( value == null ) {
                throw new ArgumentNullException( "value" );
            }

            _cacheLock.EnterWriteLock();
            try {
                // The span counts from this call; once it has passed, GetCache returns null for
                // the key.
                _cache.Set<object>( key, value, absoluteExpirationRelativeToNow );
            } finally {
                _cacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        ///  从缓存中移除对象
        /// </summary>
        /// <param name="key"></param>
        public static void RemoveCache( object key ) {

            if ( key == null ) {
                throw new ArgumentNullException( "key" );
            }

            // The upgradeable lock lets one thread at a time check and then remove while plain
            // readers continue; the write lock is taken only when the key exists, so removing a
            // missing key does nothing.
            _cacheLock.EnterUpgradeableReadLock();
            try {
                if ( _cache.TryGetValue( key, out _ ) ) {
                    _cacheLock.EnterWriteLock();
                    try {
                        _cache.Remove( key );
                    } finally {
                        _cacheLock.ExitWriteLock();
                    }
                }
            } finally {
                _cacheLock.ExitUpgradeableReadLock();
            }
        }
    }

    public class CommonHelpers {

        public static T DeepCopy<T>( T source ) {
            //if source is null or some simple type, such as int, string, long, deep copy is not need
            if ( source == null || source is string || source.GetType().IsValueType ) {
                return source;
            }
            //if source type is IList, the IList can conver to T1, T2, just skip this check
            if ( source is IList ) {
                // Arrays and lists are returned as the same instance rather than copied.
                return source;
            }
            //create a new object with thesource.GetType()
            object output = Activator.CreateInstance( source.GetType() );

            //get all public and non-public fields
            foreach ( var field in source.GetType().GetFields( BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance ) ) {
                try {
                    //fill all fields in the output
                    field.SetValue( output, DeepCopy<object>( field.GetValue( source ) ) );
                } catch ( Exception ex ) {
                    ToolSet.Current.Logger?.Error( "深拷贝对象失败！\r\n" + ex.Message );
                }
            }

            return (T)output;
        }
        /// <summary>
        /// Fields are copied by assignment, so the clone shares every referenced object with the
        /// original; a null original throws NullReferenceException at GetType.
        /// </summary>
        public static T ShallowCopy<T>( T original ) {
            // 获取原始对象的类型
            Type type = original.GetType();

            // 创建新的对象实例
            T clone = (T)Activator.CreateInstance( type );

            // 遍历原始对象的所有字段，并将它们的值复制到新对象
            foreach ( var field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ) ) {
                object value = field.GetValue( original );
                field.SetValue( clone, value );
            }

            return clone;
        }
    }
    public class Cryptography {

        /// <summary>
        /// The value is written as text through a CryptoStream with the provider's default mode and
        /// padding, and the ciphertext is returned as Base64.
        /// </summary>
        public static string AESEncrypt( string key, string value, string iv = "0000000000000000" ) {
            using ( AesCryptoServiceProvider aesCryptoServiceProvider = new AesCryptoServiceProvider() ) {
                aesCryptoServiceProvider.Key = GetKey( key );
                // The IV string must encode to exactly 16 UTF-8 bytes, the AES block size, or the
                // setter throws.
                aesCryptoServiceProvider.IV = Encoding.UTF8.GetBytes( iv );
                ICryptoTransform cryptoTransform = aesCryptoServiceProvider.CreateEncryptor( aesCryptoServiceProvider.Key, aesCryptoServiceProvider.IV );
                using ( MemoryStream stream = new MemoryStream() ) {
                    using ( CryptoStream cryptoStream = new CryptoStream( stream, cryptoTransform, CryptoStreamMode.Write ) ) {
                        // Disposing the writer also closes the CryptoStream, which writes the
                        // final padded block; ToArray still works on the closed MemoryStream, so
                        // it must come after this block.
                        using ( StreamWriter stream2 = new StreamWriter( cryptoStream ) ) {
                            stream2.Write( value );
                        }
                        return Convert.ToBase64String( stream.ToArray() );
                    }
                }
            }
        }

        public static string AESDecrypt( string key, string EncryptStr, string iv = "0000000000000000" ) {
            // Input that is not valid Base64 throws FormatException here, before any decryption.
            byte[] buffer = Convert.FromBase64String( EncryptStr );
            using ( AesCryptoServiceProvider aesCryptoServiceProvider = new AesCryptoServiceProvider() ) {
                aesCryptoServiceProvider.Key = GetKey( key );
                aesCryptoServiceProvider.IV = Encoding.UTF8.GetBytes( iv );
                ICryptoTransform cryptoTransform = aesCryptoServiceProvider.CreateDecryptor( aesCryptoServiceProvider.Key, aesCryptoServiceProvider.IV );
                using ( MemoryStream stream = new MemoryStream( buffer ) ) {
                    using ( CryptoStream stream2 = new CryptoStream( stream, cryptoTransform, CryptoStreamMode.Read ) ) {
                        using ( StreamReader stream3 = new StreamReader( stream2 ) ) {
                            return stream3.ReadToEnd();
                        }
                    }
                }
            }
        }
        private static byte[] GetKey( string pwd ) {
            // Example: the password "abc" becomes "abc" followed by 29 '0' characters, giving 32
            // bytes for a 256-bit key.
            while ( pwd.Length < 32 ) {
                pwd += "0";
            }
            pwd = pwd.Substring( 0, 32 );
            byte[] keyBytes = Encoding.UTF8.GetBytes( pwd );
            // Non-ASCII characters can make 32 characters encode to more than 32 bytes; the resize
            // keeps only the first 32.
            Array.Resize( ref keyBytes, 32 );
            return keyBytes;
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="input"></param>
        /// <returns>转换为小写的16进制</returns>
        public static string SHA256Encrypt( string input ) {

            byte[] hash;
            StringBuilder Sb = new StringBuilder();
            SHA256 sha256 = new SHA256Managed();

            try {
                // The UTF-8 bytes of the input give a 32-byte hash, printed as 64 lowercase hex
                // characters, two per byte.
                hash = sha256.ComputeHash( Encoding.UTF8.GetBytes( input ) );
                for ( int i = 0; i < hash.Length; i++ ) {
                    Sb.Append( hash[i].ToString( "x2" ) );
                }

            } finally {

                if ( sha256 != null ) {
                    // Clearing in finally releases the hasher even when hashing throws, for
                    // example on null input.
                    sha256.Clear();
                }
            }
            return Sb.ToString();
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="message"></param>
        /// <param name="secret"></param>
        /// <returns></returns>
        public static string HmacSHA256( string message, string secret ) {

            // Secret and message are both UTF-8 encoded; the result is 64 lowercase hex characters
            // in the same format as SHA256Encrypt.
            StringBuilder Sb = new StringBuilder();
            byte[] keyBytes = Encoding.UTF8.GetBytes( secret );
            byte[] messageBytes = Encoding.UTF8.GetBytes( message );

            using ( HMACSHA256 hmac = new HMACSHA256( keyBytes ) ) {
                byte[] hashMessage = hmac.ComputeHash( messageBytes );
                for ( int i = 0; i < hashMessage.Length; i++ ) {
                    Sb.Append( hashMessage[i].ToString( "x2" ) );
                }
            }
            return Sb.ToString();
        }
    }

}
