/*
 * Static wrappers over Win32 window calls that turn IntPtr handles into raw pointers and map int
 * BOOL results to bool, reading nonzero as true.
 */
using  System;
using Native = Weldalio.Native;
using WinNative = Weldalio.Native.WinNative;

namespace Weldalio.Core
{
	public unsafe class WinApi
	{
		static public bool IsWindow(IntPtr hWnd)
		{
			return (WinNative.IsWindow(hWnd.ToPointer()) != 0);
		}
		
		static public bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint)
		{
			return (WinNative.MoveWindow(hWnd.ToPointer(),X, Y, nWidth, nHeight, (bRepaint)? 1: 0) != 0);
		}

		static public bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags)
		{
			return (WinNative.SetWindowPos(hWnd.ToPointer(),hWndInsertAfter.ToPointer(),X, Y, cx, cy, uFlags) != 0);
		}
		
		/// <summary>
		/// ShowWindow's result tells whether the window was visible before the call, not whether
		/// the call succeeded.
		/// </summary>
		static public bool ShowWindow(IntPtr hWnd, int nCmdShow)
		{

			return (WinNative.ShowWindow(hWnd.ToPointer(), nCmdShow) != 0);
		}
		
		/// <summary>
		/// Returns the previous value at nIndex; 0 means failure or a previous value of 0.
		/// </summary>
		static public int SetWindowLongW(IntPtr hWnd, int nIndex, int dwNewLong)
		{
			return WinNative.SetWindowLongW(hWnd.ToPointer(), nIndex, dwNewLong);
		}
	
		/// <summary>
		/// Returns the previous parent handle, or IntPtr.Zero on failure.
		/// </summary>
		static public IntPtr SetParent(IntPtr  hWndChild, IntPtr  hWndNewParent)
		{
			return new IntPtr(WinNative.SetParent(hWndChild.ToPointer(), hWndNewParent.ToPointer()));
		}
		
		static public int GetWindowLongW(IntPtr hWnd, int nIndex)
		{
			return WinNative.GetWindowLongW(hWnd.ToPointer(), nIndex);
		}
	}
}
