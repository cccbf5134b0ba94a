/*
 * Reads a named secret value from a native library through two calls of one exported function. The
 * first call, with a null buffer and zero length, returns the size needed, and the second fills a
 * buffer of that size. No exception reaches the caller: TryResolve returns false and hands back an
 * error message built from the failed load or call.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Weldalio.Util
{
    public static class Kc9Router
    {
        private const string NativeLibraryName = "Weldalio.Kc9Routing.dll";

        /// <summary>
        /// This overload passes a raw pointer, so the size query can send IntPtr.Zero.
        /// </summary>
        [DllImport("Weldalio.Kc9Routing.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "k9_resolve")]
        private static extern int K9Resolve(string key, IntPtr buffer, int bufferLength);

        /// <summary>
        /// This overload targets the same entry point and marshals a managed array out for the
        /// second call.
        /// </summary>
        [DllImport("Weldalio.Kc9Routing.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "k9_resolve")]
        private static extern int K9Resolve(string key, [Out] byte[] buffer, int bufferLength);

        public static bool TryResolve(string key, out string value, out string error)
        {
            value = string.Empty;
            error = string.Empty;

            if (string.IsNullOrWhiteSpace(key))
            {
                error = "Secret key name is empty.";
                return false;
            }

            int requiredLength = ResolveLength(key, out error);
            // A required length of 0 or 1 is refused. ResolveLength returns 0 on any exception, so
            // load failures end here with their message already set.
            if (requiredLength <= 1)
            {
                if (string.IsNullOrEmpty(error))
                {
                    error = $"Kc9Routing returned invalid length {requiredLength} for '{key}'.";
                }

                return false;
            }

            byte[] buffer = new byte[requiredLength];
            int length = ResolveValue(key, buffer, out error);
            // The returned length must be positive and smaller than the buffer, leaving at least
            // one byte unused. With a required length of 9, values of 1 to 8 bytes are accepted
            // and 9 is rejected.
            if (length <= 0 || length >= buffer.Length)
            {
                if (string.IsNullOrEmpty(error))
                {
                    error = $"Kc9Routing returned invalid payload length {length} for '{key}'.";
                }

                return false;
            }

            // Only the first length bytes are decoded, as ASCII.
            value = Encoding.ASCII.GetString(buffer, 0, length);
            return true;
        }

        private static int ResolveLength(string key, out string error)
        {
            error = string.Empty;
            try
            {
                // A null pointer with length 0 asks only for the size.
                return K9Resolve(key, IntPtr.Zero, 0);
            }
            catch (DllNotFoundException ex)
            {
                error = "Weldalio.Kc9Routing.dll is required for auth secret routing. " + ex.Message;
                return 0;
            }
            catch (EntryPointNotFoundException ex)
            {
                error = "Weldalio.Kc9Routing.dll does not expose the expected Kc9Routing entry point. " + ex.Message;
                return 0;
            }
            catch (BadImageFormatException ex)
            {
                error = "Weldalio.Kc9Routing.dll architecture does not match the current process. " + ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                error = "Weldalio.Kc9Routing.dll exception. " + ex.Message;
                return 0;
            }
        }

        private static int ResolveValue(string key, byte[] buffer, out string error)
        {
            error = string.Empty;
            try
            {
                int length = K9Resolve(key, buffer, buffer.Length);
                // A negative result is a native error code. It is returned unchanged so that
                // TryResolve rejects it, with this message attached.
                if (length < 0)
                {
                    error = $"Kc9Routing returned error code {length} for '{key}'.";
                }

                return length;
            }
            catch (DllNotFoundException ex)
            {
                error = "Weldalio.Kc9Routing.dll is required for auth secret routing. " + ex.Message;
                return 0;
            }
            catch (EntryPointNotFoundException ex)
            {
                error = "Weldalio.Kc9Routing.dll does not expose the expected Kc9Routing entry point. " + ex.Message;
                return 0;
            }
            catch (BadImageFormatException ex)
            {
                error = "Weldalio.Kc9Routing.dll architecture does not match the current process. " + ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                error = "Weldalio.Kc9Routing.dll exception. " + ex.Message;
                return 0;
            }
        }
    }
}
