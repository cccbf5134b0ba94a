using System;
using System.Runtime.InteropServices;
using System.Text;
using CSharpGMS.Business.Session.Enum;

namespace CSharpGMS.Business.Session
{
    public partial class SessionClient
    {
        /// <summary>
        /// True while the native session is ready (its last session event was a successful connect).
        /// </summary>
        public bool IsConnected => _gmsSessionState == GMSSessionState.Ready;

        /// <summary>
        /// Native session callback; the message is an ANSI string, like the native log lines.
        /// </summary>
        private void OnSessionEventHandle(IntPtr hSession, int sessinEvent, int error, IntPtr msg)
        {
            ProcessSessionEvent(sessinEvent, error, msg == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(msg));
        }

        /// <summary>
        /// Stops the heartbeat and closes and destroys the native session, if one was made.
        /// </summary>
        private void ReleaseSession()
        {
            _timerHeatBeat.Stop();
            if (_sessionhandler != IntPtr.Zero)
            {
                GmsPInvoke.DisConnect(_sessionhandler);
                GmsPInvoke.DestroySession(_sessionhandler);
                _sessionhandler = IntPtr.Zero;
            }
            _gmsSessionState = GMSSessionState.NotExist;
        }

        /// <summary>
        /// Reads length bytes of UTF-8 (net48's Marshal has no PtrToStringUTF8); a zero pointer
        /// gives null.
        /// </summary>
        private static string PtrToStringUTF8(IntPtr ptr, int length)
        {
            if (ptr == IntPtr.Zero)
            {
                return null;
            }
            var bytes = new byte[length];
            Marshal.Copy(ptr, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
