/*
 * Holds helpers that keep managed string data at fixed native addresses. PinnedBytes encodes a
 * string and pins the bytes until disposed, and NativeUniString copies a string into unmanaged
 * UTF-16 memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using CSharpGMS.Business.Defines;

namespace CSharpGMS
{
	internal class PinnedBytes : IDisposable
	{
	
		public PinnedBytes(string sourceString, Encoding codeding, bool isWithTerminator = false)
		{
			_sourceString = sourceString;
			
			// A null or empty string allocates and pins nothing; GetSourcePtr then returns zero
			// and GetBytesCount returns 0.
			if (!string.IsNullOrEmpty (sourceString))
			{
				if (isWithTerminator)
				{
					// The array is sized to the encoding's worst case plus one and starts
					// zero-filled, so the text is always followed by at least one zero byte. For
					// "ab" in UTF-8 that is 9 + 1 = 10 bytes.
					var bytecount = codeding.GetMaxByteCount (sourceString.Length);
					_bytes = new byte[bytecount + 1];
					codeding.GetBytes (sourceString, 0, sourceString.Length, _bytes, 0);
				}
				else
				{
					_bytes = codeding.GetBytes (_sourceString);
				}
				_handler = GCHandle.Alloc (_bytes, GCHandleType.Pinned);
			}
		}

		public IntPtr GetSourcePtr(int index)
		{
			if (string.IsNullOrEmpty (_sourceString))
				return IntPtr.Zero;
			return Marshal.UnsafeAddrOfPinnedArrayElement (_bytes, index);
		}

		private  string _sourceString { get; set; }
		
		private byte[] _bytes { get; set; }
		
		private GCHandle _handler{ get; set; }
		private bool _disposed;

		/// <summary>
		/// For terminated buffers this is the full array length, padding included, not the length
		/// of the encoded text.
		/// </summary>
		public int GetBytesCount()
		{
			return _bytes?.Length ?? 0;
		}

		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}
			if (_handler.IsAllocated)
			{
				_handler.Free();
			}
			_disposed = true;
		}
	}
	
	internal partial struct NativeUniString : IDisposable
	{
		public NativeUniString(string originalString)
		{
			_disposed = false;
			try
			{
				// If the allocation fails, the handle is left zero instead of throwing.
				_handle = Marshal.StringToHGlobalUni(originalString);
			}
			catch (OutOfMemoryException)
			{
				_handle = IntPtr.Zero;
			}
		}

		public IntPtr Handle => _handle;
 
		private IntPtr _handle;
		private bool _disposed;

	
	}
}
