/*
 * Imports three native functions from AuthLibDll.dll: a code-signature check by file name, one by
 * open file handle, and a call that returns the error as a pointer. No CharSet is given, so the
 * file name is marshalled as an ANSI string.
 */
using System;
using System.Runtime.InteropServices;

namespace Product.B2B
{	
	internal static class AuthLibApi
	{
		[DllImport("AuthLibDll.dll")]
		internal static extern bool CheckCodeSignDLL(String pszFileName);
		[DllImport("AuthLibDll.dll")]
		internal static extern bool CheckCodeSignFileDLL(IntPtr pFileHandle);
		[DllImport("AuthLibDll.dll")]
		internal static extern IntPtr GetCodeSignErrDLL();
	}
}
