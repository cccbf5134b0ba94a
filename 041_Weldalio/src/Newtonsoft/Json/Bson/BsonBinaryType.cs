/*
 * Enumerates BSON binary subtype codes, each stored as one byte. The two legacy codes stay defined
 * but are marked obsolete, each pointing to its replacement.
 */
using System;

namespace Newtonsoft.Json.Bson
{
    internal enum BsonBinaryType : byte
    {
        Binary = 0,
        Function = 1,

        [Obsolete("This type has been deprecated in the BSON specification. Use " + nameof(Binary) + " instead.")]
        BinaryOld = 2,

        [Obsolete("This type has been deprecated in the BSON specification. Use " + nameof(Uuid) + " instead.")]
        UuidOld = 3,

        Uuid = 4,
        Md5 = 5,
        /// <summary>
        /// In BSON, 128 is the first code of the user-defined subtype range.
        /// </summary>
        UserDefined = 128
    }
}
