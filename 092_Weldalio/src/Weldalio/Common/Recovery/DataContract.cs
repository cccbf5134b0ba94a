/*
 * Saves and restores one recovery record: a DataContract serialized to JSON and stored in
 * Recovery.bin beside the executable, protected with Windows DPAPI for the current user.
 * EncodeToFile skips records flagged bad, and DecodeFromFile returns BadValue when the file is
 * missing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Weldalio.Util;

namespace Weldalio.Common.Recovery
{
    public static class Contract
    {
        public static string FileName { get; } = "Recovery.bin";

        /// <summary>
        /// The record sits beside the executable; writing and reading both use this path.
        /// </summary>
        public static string FilePath => AppDomain.CurrentDomain.BaseDirectory + FileName;
    }

    public class DataContract
    {
        /// <summary>
        /// The same instance is returned for every missing-file read, so setting its properties
        /// affects every holder of it.
        /// </summary>
        public static DataContract BadValue { get; } = new DataContract { IsBad = true };

        public string ToPage { get; set; }
        public Exception Exception { get; set; }
        public bool IsBad { get; private set; }
        public string BRATENORPath { get; set; }
        public string Account { get; set; }
        public string SecurityPassword { get; set; }
        
    }

    public class ServiceContract : Singleton<ServiceContract>
    {
        public void EncodeToFile(DataContract data)
        {
            if(data.IsBad) return;
            
            var json = JsonHelper.SerializeObjectByModel(data);

            // No extra entropy is used; CurrentUser scope means only the same Windows user account
            // can unprotect these bytes.
            var bytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(json), null, DataProtectionScope.CurrentUser);

            // FileMode.Create overwrites any earlier record with the UTF-8 JSON text, sealed by
            // ProtectedData for the current user.
            using (var stream = new FileStream(Contract.FilePath, FileMode.Create, FileAccess.Write))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public DataContract DecodeFromFile()
        {
            if (!File.Exists(Contract.FilePath)) return DataContract.BadValue;
            byte[] sealedRecord;
            // FileShare.None keeps other opens of the file out while the whole file is read.
            using (var file1 = new FileStream(Contract.FilePath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                sealedRecord = new BinaryReader(file1).ReadBytes((int)file1.Length);
            }
            // Unprotect throws a CryptographicException when the bytes were sealed for another
            // user or altered; nothing here catches it.
            var json = Encoding.UTF8.GetString(ProtectedData.Unprotect(sealedRecord, null, DataProtectionScope.CurrentUser));
            var dataContract = JsonHelper.DeserializeObjectByString<DataContract>(json, false);
            return dataContract;
        }
    }
}
