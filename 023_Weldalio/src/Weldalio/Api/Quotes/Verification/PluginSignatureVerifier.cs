/*
 * Gates the loading of plugin assemblies and watches loaded files for later change. TryLoadSafe
 * takes a path or raw bytes. A path must sit under the application base directory and pass
 * AuthenticodeVerifier before its bytes are loaded, while raw bytes load only if their SHA-256 was
 * added through AddTrustedHash. After a file load, the file's SHA-256 is stored as a baseline for
 * IsCodeSectionChanged, and SelfCheck does the same for this assembly's hash taken in the
 * constructor. The hash allow list is static and shared, while baselines belong to each instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Weldalio.Core.Interfaces.Interface.Plugin;
using App.Text;

namespace Weldalio.Api.Quotes.Verification
{
    public sealed class PluginSignatureVerifier : IPluginVerifier
    {
        /// <summary>
        /// Keys are normalized uppercase hex SHA-256 values; the byte value is never read, so this
        /// works as a concurrent set.
        /// </summary>
        private static readonly ConcurrentDictionary<string, byte> PluginAllowList = new ConcurrentDictionary<string, byte>();

        private readonly string _selfImagePath;
        private readonly string _selfBaseline;
        /// <summary>
        /// Maps a full path to the uppercase hex SHA-256 of that file, as recorded by
        /// RegisterBaseline.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _baseline = new ConcurrentDictionary<string, string>();
        private static readonly byte[] PrologJmp = { 0xE9 };
        private static readonly byte[] PrologMovAbsByte1 = { 0xFF, 0x25 };
        private static readonly byte[] PrologEb = { 0xEB };
        /// <summary>
        /// This assembly's own file is hashed once here. If its location is empty, missing or
        /// unreadable, the baseline stays null and SelfCheck fails.
        /// </summary>
        public PluginSignatureVerifier()
        {
            try
            {
                _selfImagePath = typeof(PluginSignatureVerifier).Assembly.Location;
                if (!string.IsNullOrEmpty(_selfImagePath) && File.Exists(_selfImagePath))
                    _selfBaseline = ComputeHash(_selfImagePath);
            }
            catch { /* baseline 算不出来也不影响 verify；SelfCheck 会返回 false */ }
        }

        public bool TryLoadSafe(string dllPath, byte[] rawBytes, out Assembly assembly, out string failReason)
        {
            assembly = null;
            // A non-empty path wins: rawBytes is ignored whenever a path is given, even if loading
            // from the path fails.
            if (!string.IsNullOrEmpty(dllPath)) return TryLoadSafeFromFile(dllPath, out assembly, out failReason);
            if (rawBytes != null && rawBytes.Length > 0) return TryLoadSafeFromBytes(rawBytes, out assembly, out failReason);
            failReason = StringTable.Text25();
            return false;
        }

        private bool TryLoadSafeFromFile(string dllPath, out Assembly assembly, out string failReason)
        {
            assembly = null;
            string fullPath;
            try { fullPath = Path.GetFullPath(dllPath); }
            catch (System.Exception ex) { failReason = StringTable.Text26() + ex.Message; return false; }
            // A true result means the path is refused.
            if (IsLoaderOwnedPath(fullPath))
            {
                failReason = StringTable.Text27() + fullPath;
                return false;
            }
            if (!File.Exists(fullPath)) { failReason = StringTable.Text18() + fullPath; return false; }
            byte[] rawBytes;
            try
            {
                using (var fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The whole file is read into memory, and a read that ends early fails rather
                    // than loading a truncated image.
                    rawBytes = new byte[fs.Length];
                    int total = 0;
                    while (total < rawBytes.Length)
                    {
                        int n = fs.Read(rawBytes, total, rawBytes.Length - total);
                        if (n <= 0) break;
                        total += n;
                    }
                    if (total < rawBytes.Length)
                    {
                        failReason = StringTable.Text28() + fullPath;
                        return false;
                    }
                    // Verification runs on the file path while the stream is still open, so the
                    // file cannot be replaced between reading the bytes and the check.
                    if (!AuthenticodeVerifier.Verify(fullPath, out failReason)) return false;
                }
                // The assembly is loaded from the bytes already read rather than by path, so what
                // runs is what was read while the file was held open.
                assembly = Assembly.Load(rawBytes);
            }
            catch (System.Exception ex) { failReason = ex.GetType().Name + StringTable.Text23() + ex.Message; return false; }
            // The baseline hashes the file again from disk. If that fails, the load still succeeds
            // and the reason is only traced.
            RegisterBaseline(fullPath, out var baselineFail);
            if (!string.IsNullOrEmpty(baselineFail))
                System.Diagnostics.Trace.WriteLine(StringTable.Text29() + fullPath + StringTable.Text30() + baselineFail);
            return true;
        }

        private bool TryLoadSafeFromBytes(byte[] rawBytes, out Assembly assembly, out string failReason)
        {
            assembly = null;
            // No signature check happens on this path. The only gate is the exact SHA-256 being in
            // the static allow list, and errors from Assembly.Load reach the caller.
            var bytesHash = ToHex(Hash(rawBytes));
            if (!PluginAllowList.ContainsKey(bytesHash))
            {
                failReason = string.Format(StringTable.Text31(), bytesHash, rawBytes.Length);
                return false;
            }
            assembly = Assembly.Load(rawBytes);
            failReason = null;
            return true;
        }

        internal static void AddTrustedHash(string hash)
        {
            if (string.IsNullOrWhiteSpace(hash)) return;
            // Normalizing here, together with uppercase hex from ToHex, lets values with the
            // stripped table texts, surrounding space or lower case still match. Adding the same
            // hash twice just overwrites the entry.
            PluginAllowList[NormalizeHash(hash)] = 1;
        }

        /// <summary>
        /// Returns true to refuse. Temp and local application data are tested before the base
        /// directory, so a path in the base directory that also lies under one of those is refused.
        /// A path outside all three is refused too, as is any error.
        /// </summary>
        private static bool IsLoaderOwnedPath(string path)
        {
            try
            {
                var temp = Path.GetTempPath();
                if (!string.IsNullOrEmpty(temp) && path.StartsWith(temp, StringComparison.OrdinalIgnoreCase))
                    return true;
                var localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (!string.IsNullOrEmpty(localApplicationData) && path.StartsWith(localApplicationData, StringComparison.OrdinalIgnoreCase))
                    return true;
                var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                if (!string.IsNullOrEmpty(baseDirectory) && path.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
                    return false;
                return true;
            }
            catch
            {
                return true;
            }
        }

        public bool Verify(string dllPath, out string failReason) => AuthenticodeVerifier.Verify(dllPath, out failReason);

        /// <summary>Load 后调用：记录模块文件的 SHA256 作为基线。</summary>
        public void RegisterBaseline(string modulePath, out string failReason)
        {
            failReason = null;
            if (string.IsNullOrEmpty(modulePath) || !File.Exists(modulePath))
            { failReason = StringTable.Text18() + modulePath; return; }
            // Entries are keyed by full path, so registering the same module again replaces its
            // old hash.
            try { _baseline[Path.GetFullPath(modulePath)] = ComputeHash(modulePath); }
            catch (System.Exception ex) { failReason = ex.GetType().Name + StringTable.Text23() + ex.Message; }
        }

        /// <summary>
        /// Returns true only when the current hash of the whole file equals the registered
        /// baseline. A different hash, no baseline, a missing file or an error all give false with
        /// a reason.
        /// </summary>
        public bool IsCodeSectionChanged(string modulePath, out string failReason)
        {
            failReason = null;
            string fullPath;
            try { fullPath = Path.GetFullPath(modulePath); }
            catch (System.Exception ex) { failReason = StringTable.Text26() + ex.Message; return false; }

            if (!_baseline.TryGetValue(fullPath, out var baseline) || string.IsNullOrEmpty(baseline))
            { failReason = StringTable.Text32(); return false; }
            if (!File.Exists(fullPath)) { failReason = StringTable.Text33(); return false; }

            try
            {
                var now = ComputeHash(fullPath);
                if (string.Equals(now, baseline, StringComparison.OrdinalIgnoreCase)) return true;
                failReason = StringTable.Text34() + baseline + StringTable.Text35() + now;
                return false;
            }
            catch (System.Exception ex) { failReason = ex.GetType().Name + StringTable.Text23() + ex.Message; return false; }
        }

        public System.Collections.Generic.IEnumerable<string> EnumerateRegisteredModules()
        {
            // The keys are copied into a new array, so callers get a fixed list that later
            // registrations do not change.
            var snapshot = _baseline.Keys;
            var keys = new string[snapshot.Count];
            int i = 0;
            foreach (var k in snapshot) keys[i++] = k;
            return keys;
        }

        /// <summary>
        /// Returns true when none of the patterns match. It returns false when a pattern is found
        /// or the address is zero or unreadable.
        /// </summary>
        public bool HasDetourPrologue(IntPtr functionAddress, out string failReason)
        {
            failReason = null;
            if (functionAddress == IntPtr.Zero) { failReason = StringTable.Text36(); return false; }
            try
            {
                var prologue = new byte[16];
                // Sixteen bytes are copied, but only the first one or two are compared.
                Marshal.Copy(functionAddress, prologue, 0, prologue.Length);
                if (prologue[0] == PrologJmp[0])
                { failReason = string.Format(StringTable.Text37(), functionAddress.ToInt64()); return false; }
                if (prologue[0] == PrologEb[0])
                { failReason = string.Format(StringTable.Text38(), functionAddress.ToInt64()); return false; }
                // This pattern needs both bytes to match; a matching first byte alone is not
                // enough.
                if (prologue[0] == PrologMovAbsByte1[0] && prologue[1] == PrologMovAbsByte1[1])
                { failReason = string.Format(StringTable.Text39(), functionAddress.ToInt64()); return false; }
                return true;
            }
            catch (System.Exception ex) { failReason = ex.GetType().Name + StringTable.Text40() + ex.Message; return false; }
        }

        /// <summary>
        /// Compares a fresh hash of this assembly's file with the one taken in the constructor, and
        /// returns true only on a case-insensitive match.
        /// </summary>
        public bool SelfCheck(out string failReason)
        {
            failReason = null;
            if (string.IsNullOrEmpty(_selfBaseline) || string.IsNullOrEmpty(_selfImagePath) || !File.Exists(_selfImagePath))
            { failReason = StringTable.Text41(); return false; }
            try
            {
                var now = ComputeHash(_selfImagePath);
                if (string.Equals(now, _selfBaseline, StringComparison.OrdinalIgnoreCase)) return true;
                failReason = StringTable.Text42() + _selfBaseline + StringTable.Text35() + now;
                return false;
            }
            catch (System.Exception ex) { failReason = ex.GetType().Name + StringTable.Text23() + ex.Message; return false; }
        }

        private static string ComputeHash(string path)
        {
            // FileShare.Read lets other readers open the file but blocks writers while it is
            // hashed.
            using var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var sha = SHA256.Create();
            return ToHex(sha.ComputeHash(fs));
        }

        private static byte[] Hash(byte[] data)
        {
            using var sha = SHA256.Create();
            return sha.ComputeHash(data);
        }

        private static string ToHex(byte[] data)
            => BitConverter.ToString(data).Replace(StringTable.Text43(), string.Empty).ToUpperInvariant();

        private static string NormalizeHash(string value)
            => value.Replace(StringTable.Text43(), string.Empty).Replace(StringTable.Text44(), string.Empty).Replace(StringTable.Text45(), string.Empty).Trim().ToUpperInvariant();
    }
}
