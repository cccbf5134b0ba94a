/*
 * Bridges native callback and ownership structures to managed code through raw pointer arithmetic
 * over a layout where every pointer is stored as a 4-byte int. Native strings become managed
 * strings by checking the 32-bit value at byte offset 20: below 8 the characters are read from
 * offset 0 itself, otherwise offset 0 holds a pointer to them. Delegates are kept reachable by
 * GCHandles whose integer value sits in a root slot; an Init...Root method creates it,
 * Get...Handler reads it, and Free...Root releases it. Binder and callback-impl methods read a
 * stored object pointer and route native calls into InvokeConnectionChanged, InvokeDone or
 * InvokeDoneMonitor, which convert the arguments and call the delegate. Two-slot holders (object
 * pointer at offset 0, control block at offset 4) and a three-slot uint vector (begin, last, end)
 * are built, moved, grown and released by hand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using Weldalio.Core;
using Weldalio.Native;

internal partial class Module1
{
	/// <summary>
	/// Clears only the impl pointer at byte offset 36; nothing it pointed to is destroyed here.
	/// </summary>
	internal static unsafe std.xe* ResetFunctionImpl(std.xe* self)
	{
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	/// <summary>
	/// The control block at offset 4 goes to bry only when it is nonzero, so an empty or moved-from
	/// holder is skipped. Bit 0 of flags also hands self to delete with size 8, matching the two
	/// 4-byte slots; with flags 0 the holder's own memory is kept. Self is returned either way.
	/// </summary>
	internal static unsafe void* DeleteSharedHolder(std.xa* self, uint flags)
	{
		uint controlBlock = *(uint*)((byte*)self + 4);
		if (controlBlock != 0)
		{
			bry(controlBlock);
		}
		if ((flags & 1) != 0)
		{
			delete(self, 8u);
		}
		return self;
	}

	/// <summary>
	/// GCHandle.Alloc creates a handle that keeps the delegate reachable. Its integer value is
	/// stored at offset 0 so GetConnectionChangedHandler can recover the delegate later.
	/// </summary>
	internal static unsafe xf* InitConnectionChangedRoot(xf* self, ServerService.ConnectionChangedEventHandler handler)
	{
		void* ptr = (void*)(IntPtr)GCHandle.Alloc(handler);
		*(int*)self = (int)ptr;
		return self;
	}

	/// <summary>
	/// Reads the object pointer at offset 0; the control block at offset 4 is not touched, so no
	/// count changes.
	/// </summary>
	internal static unsafe server_service* GetServerService(std.xg* self)
	{
		return (server_service*)*(int*)self;
	}

	/// <summary>
	/// Zeroes the object pointer and the control block, the empty state that the release methods
	/// skip and the null tests report as null.
	/// </summary>
	internal static unsafe std.xg* InitSharedPtr(std.xg* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal static unsafe void* GetFunctionSpace(std.xe* self)
	{
		return self;
	}

	/// <summary>
	/// Any earlier value at offset 36 is simply overwritten; nothing is released.
	/// </summary>
	internal static unsafe void SetFunctionImpl(std.xe* self, std.xh* _Ptr)
	{
		*(int*)((byte*)self + 36) = (int)_Ptr;
	}

	internal static unsafe std.xh* GetFunctionImpl(std.xe* self)
	{
		return (std.xh*)*(int*)((byte*)self + 36);
	}

	/// <summary>
	/// True when the slot at offset 36 holds self's own address, meaning the impl lives in the
	/// storage that GetFunctionSpace returns, which starts at self.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsFunctionLocal(std.xe* self)
	{
		return *(uint*)((byte*)self + 36) == (uint)self;
	}

	/// <summary>
	/// True only for a zero impl pointer; a local impl and an outside one both count as non-empty.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsFunctionEmpty(std.xe* self)
	{
		return *(uint*)((byte*)self + 36) == 0;
	}

	internal static unsafe std.xb* ResetFunctionImpl(std.xb* self)
	{
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	internal static unsafe void* GetFunctionObject(std.xe* self)
	{
		return self;
	}

	internal static unsafe std.gp* ForwardString(std.gp* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Converts the native string and then calls the delegate found through the GCHandle at offset
	/// 0 of self. Example: if the value at offset 20 is 7, characters are read in place starting at
	/// value; if it is 15, they are read through the pointer at offset 0. new string(char*) stops
	/// at the first null character.
	/// </summary>
	internal static unsafe void InvokeConnectionChanged(xc* self, std.gp* value)
	{
		char* ptr = (char*)value;
		int isHeap;
		if (8u > *(uint*)((byte*)value + 20))
		{
			isHeap = 0;
		}
		else
		{
			isHeap = 1;
		}
		if (isHeap != 0)
		{
			ptr = (char*)*(int*)value;
		}
		string text = new string(ptr);
		GetConnectionChangedHandler((xf*)self)(text);
	}

	/// <summary>
	/// Compares only the object pointer at offset 0 with zero; nullValue is ignored and the control
	/// block plays no part.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsSharedHolderSet(std.xa* _Left, void* nullValue)
	{
		return *(int*)_Left != 0;
	}

	/// <summary>
	/// Turns the stored integer back into a GCHandle and returns its Target. This relies on
	/// InitConnectionChangedRoot having filled the slot with a handle that has not been freed.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe ServerService.ConnectionChangedEventHandler GetConnectionChangedHandler(xf* self)
	{
		IntPtr handlePointer = new IntPtr(*(int*)self);
		GCHandle handle = (GCHandle)handlePointer;
		return (ServerService.ConnectionChangedEventHandler)handle.Target;
	}

	/// <summary>
	/// Both operands are viewed as std.xe and handed to efi. The offset-36 impl slot is used for
	/// both views, as ResetFunctionImpl(std.xb*) shows.
	/// </summary>
	internal static unsafe void SwapFunction(std.xb* self, std.xb* _Right)
	{
		efi((std.xe*)self, (std.xe*)_Right);
	}

	/// <summary>
	/// The old control block is released first, because once offset 4 is overwritten nothing here
	/// refers to it any more. The new pointer and control block are stored as given, and no count
	/// is added.
	/// </summary>
	internal static unsafe void ResetServerServicePtr(std.xg* self, server_service* _Other_ptr, std._Ref_count_base* _Other_rep)
	{
		uint controlBlock = *(uint*)((byte*)self + 4);
		if (controlBlock != 0)
		{
			bry(controlBlock);
		}
		*(int*)((byte*)self + 4) = (int)_Other_rep;
		*(int*)self = (int)_Other_ptr;
	}

	/// <summary>
	/// Same inline-or-pointer test as InvokeConnectionChanged, but no handler is called; a new
	/// managed string is returned on each call.
	/// </summary>
	internal static unsafe string ToManagedString(std.gp* value)
	{
		char* ptr = (char*)value;
		int isHeap;
		if (8u > *(uint*)((byte*)value + 20))
		{
			isHeap = 0;
		}
		else
		{
			isHeap = 1;
		}
		if (isHeap != 0)
		{
			ptr = (char*)*(int*)value;
		}
		return new string(ptr);
	}

	internal static unsafe i.__l2.xd* ForwardConnectionCallback(i.__l2.xd* _Arg)
	{
		return _Arg;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsSharedHolderNull(std.xa* _Left, void* nullValue)
	{
		return *(int*)_Left == 0;
	}

	internal static unsafe std.xe* ForwardFunction(std.xe* _Arg)
	{
		return _Arg;
	}

	internal static unsafe i.__l2.xd* AddressOfConnectionCallback(i.__l2.xd* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Does nothing unless _Dealloc is true, in which case self is passed to bqj along with 1 and
	/// 8.
	/// </summary>
	internal static unsafe void DeleteConnectionCallbackImpl(std.xi* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
	{
		if (_Dealloc)
		{
			bqj(self, 1u, 8u);
		}
	}

	/// <summary>
	/// The stored target sits 4 bytes into the object; InvokeConnectionCallbackImpl reads its
	/// pointer from the same offset.
	/// </summary>
	internal static unsafe void* GetConnectionCallbackTarget(std.xi* self)
	{
		return (byte*)self + 4;
	}

	/// <summary>
	/// The pointer read from offset 4 goes to InvokeConnectionChanged, which treats its first 4
	/// bytes as the GCHandle slot.
	/// </summary>
	internal static unsafe void InvokeConnectionCallbackImpl(std.xi* self, std.gp* value)
	{
		InvokeConnectionChanged((xc*)*(int*)((byte*)self + 4), value);
	}

	/// <summary>
	/// Always true; the argument is not inspected.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TestConnectionCallback(i.__l2.xd* _Arg)
	{
		return true;
	}

	internal static unsafe i.__l2.xd* UnfancyConnectionCallback(i.__l2.xd* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// A binder keeps its target pointer at offset 0, whereas the impl object keeps it at offset 4.
	/// </summary>
	internal static unsafe void InvokeConnectionCallback(i.__l2.xd* self, std.gp* value)
	{
		InvokeConnectionChanged((xc*)*(int*)self, value);
	}

	internal static unsafe i.__l2.xd* DecayConnectionCallback(i.__l2.xd* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void InvokeConnectionCallbackObject(i.__l2.xd* _Obj, std.gp* value)
	{
		InvokeConnectionChanged((xc*)*(int*)_Obj, value);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TestConnectionCallback(i.__l2.xd* callback, std.bj tag)
	{
		return true;
	}

	internal static unsafe i.__l2.xd* IdentityConnectionCallback(i.__l2.xd* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void CallConnectionCallbackObject(i.__l2.xd* _Obj, std.gp* value)
	{
		InvokeConnectionChanged((xc*)*(int*)_Obj, value);
	}

	/// <summary>
	/// Ignores every argument and returns 0 on each call.
	/// </summary>
	internal static unsafe int NoOpQueryCallback(void* p_arg, int n_arg, sbyte** az_arg, sbyte** az_col)
	{
		return 0;
	}

	internal static xp CreateDoneCallback(ServiceManager.DoneHandler handler)
	{
		return new xp(handler);
	}

	internal static unsafe void DestroyDoneFunction(std.xt* self)
	{
		eha((std.xy*)self);
	}

	internal static xq CreateDoneMonitorCallback(ServiceManager.DoneMonitorHandler handler)
	{
		return new xq(handler);
	}

	internal static unsafe void DestroyDoneMonitorFunction(std.xy* self)
	{
		eha(self);
	}

	/// <summary>
	/// Only a nonzero control block is passed to bry. The slots are not cleared, so a second call
	/// would pass the same control block again.
	/// </summary>
	internal static unsafe void ReleaseServiceManagerPtr(std.xs* self)
	{
		uint controlBlock = *(uint*)((byte*)self + 4);
		if (controlBlock != 0)
		{
			bry(controlBlock);
		}
	}

	/// <summary>
	/// Frees the handle and then zeroes the slot so the stale handle value is not left behind.
	/// After this, GetDoneMonitorHandler has nothing valid to read until InitDoneMonitorRoot runs
	/// again.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeDoneMonitorRoot(xz* self)
	{
		IntPtr handlePointer = new IntPtr(*(int*)self);
		GCHandle handle = (GCHandle)handlePointer;
		handle.Free();
		*(int*)self = 0;
	}

	/// <summary>
	/// The function object starts 8 bytes into self. The first 4 bytes hold the GCHandle that
	/// InvokeDoneMonitor reads after casting the same pointer to xz.
	/// </summary>
	internal static unsafe std.xb* GetDoneMonitorFunction(xv* self)
	{
		return (std.xb*)((byte*)self + 8);
	}

	internal static unsafe void InvokeDoneMonitorBinder(k.__l2.xw* self, std.gp* value)
	{
		InvokeDoneMonitor((xv*)*(int*)self, value);
	}

	/// <summary>
	/// Stores _This at offset 0. The Invoke and Call binder methods below read it back and pass it
	/// to InvokeDoneMonitor.
	/// </summary>
	internal static unsafe k.__l2.xw* InitDoneMonitorBinder(k.__l2.xw* self, xv* _This)
	{
		*(int*)self = (int)_This;
		return self;
	}

	internal static unsafe std.xy* ResetFunctionImpl(std.xy* self)
	{
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeDoneRoot(ya* self)
	{
		IntPtr handlePointer = new IntPtr(*(int*)self);
		GCHandle handle = (GCHandle)handlePointer;
		handle.Free();
		*(int*)self = 0;
	}

	internal static unsafe std.xt* GetDoneFunction(xu* self)
	{
		return (std.xt*)((byte*)self + 8);
	}

	internal static unsafe void InvokeDoneBinder(j.__l2.xx* self, bool* firstFlag, uint* number, std.gp* text, bool* secondFlag)
	{
		InvokeDone((xu*)*(int*)self, firstFlag, number, text, secondFlag);
	}

	/// <summary>
	/// Stores _This at offset 0 for the done binders, which read it back and pass it to InvokeDone.
	/// </summary>
	internal static unsafe j.__l2.xx* InitDoneBinder(j.__l2.xx* self, xu* _This)
	{
		*(int*)self = (int)_This;
		return self;
	}

	internal static unsafe std.yc* GetUserInfoDeleter(std.yb* self)
	{
		return (std.yc*)self;
	}

	internal static unsafe user_info* GetUserInfo(std.xr* self)
	{
		return (user_info*)*(int*)self;
	}

	internal static unsafe user_info* DereferenceUserInfo(std.xr* self)
	{
		return (user_info*)*(int*)self;
	}

	internal static unsafe void ReleaseServiceManagerRef(std.yd* self)
	{
		uint controlBlock = *(uint*)((byte*)self + 4);
		if (controlBlock != 0)
		{
			bry(controlBlock);
		}
	}

	internal static unsafe service_manager* GetServiceManager(std.xs* self)
	{
		return (service_manager*)*(int*)self;
	}

	internal static unsafe void* DeleteServiceManagerPtr(std.xs* self, uint flags)
	{
		uint controlBlock = *(uint*)((byte*)self + 4);
		if (controlBlock != 0)
		{
			bry(controlBlock);
		}
		if ((flags & 1) != 0)
		{
			delete(self, 8u);
		}
		return self;
	}

	/// <summary>
	/// Passes self to ego first. Only when bit 0 of flags is set is the 4-byte holder itself passed
	/// to delete.
	/// </summary>
	internal static unsafe void* DeleteUserInfoPtr(std.xr* self, uint flags)
	{
		ego(self);
		if ((flags & 1) != 0)
		{
			delete(self, 4u);
		}
		return self;
	}

	/// <summary>
	/// Same handle scheme as InitConnectionChangedRoot; FreeDoneMonitorRoot is the matching
	/// release.
	/// </summary>
	internal static unsafe xz* InitDoneMonitorRoot(xz* self, ServiceManager.DoneMonitorHandler handler)
	{
		void* ptr = (void*)(IntPtr)GCHandle.Alloc(handler);
		*(int*)self = (int)ptr;
		return self;
	}

	internal static unsafe void* GetFunctionSpace(std.xy* self)
	{
		return self;
	}

	/// <summary>
	/// Uses the same offset-36 layout as the std.xe overload; the previous value is overwritten as
	/// is.
	/// </summary>
	internal static unsafe void SetFunctionImpl(std.xy* self, std.ye* _Ptr)
	{
		*(int*)((byte*)self + 36) = (int)_Ptr;
	}

	internal static unsafe std.ye* GetFunctionImpl(std.xy* self)
	{
		return (std.ye*)*(int*)((byte*)self + 36);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsFunctionLocal(std.xy* self)
	{
		return *(uint*)((byte*)self + 36) == (uint)self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsFunctionEmpty(std.xy* self)
	{
		return *(uint*)((byte*)self + 36) == 0;
	}

	/// <summary>
	/// Allocates the handle that GetDoneHandler reads and FreeDoneRoot releases.
	/// </summary>
	internal static unsafe ya* InitDoneRoot(ya* self, ServiceManager.DoneHandler handler)
	{
		void* ptr = (void*)(IntPtr)GCHandle.Alloc(handler);
		*(int*)self = (int)ptr;
		return self;
	}

	internal static unsafe std.yc* GetUserInfoDeleter(std.yf* self)
	{
		return (std.yc*)self;
	}

	internal static unsafe user_info** GetUserInfoSlot(std.yb* self)
	{
		return (user_info**)self;
	}

	/// <summary>
	/// The pointer is read from _Right, _Right is cleared, and only then is the pointer stored in
	/// self, so exactly one holder keeps it. Because the read comes before the clear, passing the
	/// same holder twice keeps its pointer.
	/// </summary>
	internal static unsafe std.xr* ConstructUserInfoPtr(std.xr* self, std.xr* _Right)
	{
		user_info* value = (user_info*)*(int*)_Right;
		*(int*)_Right = 0;
		*(int*)self = (int)value;
		return self;
	}

	internal static unsafe std.xt* ResetFunctionImpl(std.xt* self)
	{
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	internal static unsafe service_manager* GetServiceManager(std.yd* self)
	{
		return (service_manager*)*(int*)self;
	}

	/// <summary>
	/// Copies both slots and then zeroes the source, so no count changes. The moved-from holder
	/// becomes empty, and releasing it later skips bry because its offset-4 slot is zero.
	/// </summary>
	internal static unsafe std.xs* MoveServiceManagerPtr(std.xs* self, std.xs* _Right)
	{
		*(int*)self = *(int*)_Right;
		*(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
		return self;
	}

	internal static unsafe void* GetFunctionObject(std.xy* self)
	{
		return self;
	}

	internal static unsafe user_info** GetUserInfoSlot(std.yf* self)
	{
		return (user_info**)self;
	}

	/// <summary>
	/// Returns the pointer and leaves the slot at zero, so a later DeleteUserInfoPtr passes ego a
	/// holder whose slot is zero.
	/// </summary>
	internal static unsafe user_info* ReleaseUserInfo(std.xr* self)
	{
		user_info* result = (user_info*)*(int*)self;
		*(int*)self = 0;
		return result;
	}

	internal static unsafe std.yd* MoveServiceManagerPtr(std.yd* self, std.yd* _Right)
	{
		*(int*)self = *(int*)_Right;
		*(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
		return self;
	}

	internal static unsafe user_info** GetUserInfoPointer(std.yb* self)
	{
		return (user_info**)self;
	}

	internal static unsafe user_info** GetUserInfoPointer(std.yf* self)
	{
		return (user_info**)self;
	}

	internal static unsafe uint* ForwardUInt(uint* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.xs* ForwardServiceManagerPtr(std.xs* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.xr* ForwardUserInfoPtr(std.xr* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same conversion as InvokeConnectionChanged; the delegate comes from the GCHandle at offset
	/// 0, read through the xz view.
	/// </summary>
	internal static unsafe void InvokeDoneMonitor(xv* self, std.gp* value)
	{
		char* ptr = (char*)value;
		int isHeap;
		if (8u > *(uint*)((byte*)value + 20))
		{
			isHeap = 0;
		}
		else
		{
			isHeap = 1;
		}
		if (isHeap != 0)
		{
			ptr = (char*)*(int*)value;
		}
		string text = new string(ptr);
		GetDoneMonitorHandler((xz*)self)(text);
	}

	/// <summary>
	/// Reads secondFlag, then the text, the number and firstFlag, and calls the DoneHandler with
	/// them in the order first, code, message, second. Each flag is one byte where any nonzero
	/// value counts as true, so a byte of 2 gives true. The number's 32 bits are reinterpreted as
	/// uint, so -1 arrives as 4294967295.
	/// </summary>
	internal static unsafe void InvokeDone(xu* self, bool* firstFlag, uint* number, std.gp* text, bool* secondFlag)
	{
		bool second = *(sbyte*)secondFlag != 0;
		char* ptr = (char*)text;
		int isHeap;
		if (8u > *(uint*)((byte*)text + 20))
		{
			isHeap = 0;
		}
		else
		{
			isHeap = 1;
		}
		if (isHeap != 0)
		{
			ptr = (char*)*(int*)text;
		}
		string message = new string(ptr);
		uint code = (uint)(*(int*)number);
		bool first = *(sbyte*)firstFlag != 0;
		GetDoneHandler((ya*)self)(first, code, message, second);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsServiceManagerSet(std.xs* _Left, void* nullValue)
	{
		return *(int*)_Left != 0;
	}

	internal static unsafe std.yc* ForwardUserInfoDeleter(std.yc* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Stores _Ptr at offset 0; _Dt is not stored.
	/// </summary>
	internal static unsafe std.yb* ConstructUserInfoHolder(std.yb* self, user_info* _Ptr, std.yc* _Dt)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	[SecuritySafeCritical]
	internal static unsafe ServiceManager.DoneMonitorHandler GetDoneMonitorHandler(xz* self)
	{
		IntPtr handlePointer = new IntPtr(*(int*)self);
		GCHandle handle = (GCHandle)handlePointer;
		return (ServiceManager.DoneMonitorHandler)handle.Target;
	}

	[SecuritySafeCritical]
	internal static unsafe ServiceManager.DoneHandler GetDoneHandler(ya* self)
	{
		IntPtr handlePointer = new IntPtr(*(int*)self);
		GCHandle handle = (GCHandle)handlePointer;
		return (ServiceManager.DoneHandler)handle.Target;
	}

	internal static unsafe std.xr* ConstructUserInfoPtr(std.xr* self, user_info* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	/// <summary>
	/// Both operands are viewed as std.xy and handed to ejh; std.xt uses the same offset-36 impl
	/// slot, as ResetFunctionImpl(std.xt*) shows.
	/// </summary>
	internal static unsafe void SwapFunction(std.xt* self, std.xt* _Right)
	{
		ejh((std.xy*)self, (std.xy*)_Right);
	}

	/// <summary>
	/// Works the same as ReleaseServiceManagerPtr; the slots keep their values afterwards.
	/// </summary>
	internal static unsafe void ReleaseServicePtr(std.yg* self)
	{
		uint controlBlock = *(uint*)((byte*)self + 4);
		if (controlBlock != 0)
		{
			bry(controlBlock);
		}
	}

	internal static unsafe void ReleaseServicePtr(std.yh* self)
	{
		uint controlBlock = *(uint*)((byte*)self + 4);
		if (controlBlock != 0)
		{
			bry(controlBlock);
		}
	}

	internal static unsafe bool* ForwardBool(bool* _Arg)
	{
		return _Arg;
	}

	internal static unsafe user_info* ForwardUserInfo(user_info* _Arg)
	{
		return _Arg;
	}

	internal static unsafe k.__l2.xw* ForwardDoneMonitorBinder(k.__l2.xw* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Reads a single byte; any nonzero value gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadBool(bool* value)
	{
		return *(sbyte*)value != 0;
	}

	internal static unsafe uint ReadUInt(uint* value)
	{
		return (uint)(*(int*)value);
	}

	internal static unsafe j.__l2.xx* ForwardDoneBinder(j.__l2.xx* _Arg)
	{
		return _Arg;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsServiceManagerNull(std.xs* _Left, void* nullValue)
	{
		return *(int*)_Left == 0;
	}

	/// <summary>
	/// Copies the pointer value that pointer refers to into offset 0; the tag and _Val1 are not
	/// stored.
	/// </summary>
	internal static unsafe std.yf* ConstructUserInfoPair(std.yf* self, std._One_then_variadic_args_t tag, std.yc* _Val1, user_info** pointer)
	{
		*(int*)self = *(int*)pointer;
		return self;
	}

	internal static unsafe std.yb* ConstructUserInfoHolder(std.yb* self, user_info* _Ptr)
	{
		*(int*)self = (int)_Ptr;
		return self;
	}

	internal static unsafe std.xy* ForwardFunction(std.xy* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.qt* InitSharedPtr(std.qt* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal static unsafe std.ll* InitSharedPtr(std.ll* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal static unsafe std.hw* InitSharedPtr(std.hw* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal static unsafe std.jh* InitSharedPtr(std.jh* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal static unsafe std.ns* InitSharedPtr(std.ns* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal static unsafe std.sk* InitSharedPtr(std.sk* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal static unsafe std.vg* InitSharedPtr(std.vg* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal static unsafe std.hs* InitSharedPtr(std.hs* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal static unsafe std.wm* InitSharedPtr(std.wm* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal static unsafe std.tk* InitSharedPtr(std.tk* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal static unsafe std.xa* InitSharedPtr(std.xa* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	/// <summary>
	/// Reads the object pointer at offset 0 without touching the control block.
	/// </summary>
	internal static unsafe i_service* GetService(std.yg* self)
	{
		return (i_service*)*(int*)self;
	}

	internal static unsafe i_service* GetService(std.yh* self)
	{
		return (i_service*)*(int*)self;
	}

	internal static unsafe k.__l2.xw* AddressOfDoneMonitorBinder(k.__l2.xw* _Arg)
	{
		return _Arg;
	}

	internal static unsafe j.__l2.xx* AddressOfDoneBinder(j.__l2.xx* _Arg)
	{
		return _Arg;
	}

	internal static unsafe user_info** ForwardUserInfoSlot(user_info** _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.yf* ConstructUserInfoPair(std.yf* self, std._Zero_then_variadic_args_t tag, user_info** pointer)
	{
		*(int*)self = *(int*)pointer;
		return self;
	}

	/// <summary>
	/// Same rule as DeleteConnectionCallbackImpl: self reaches bqj with 1 and 8 only when _Dealloc
	/// is true.
	/// </summary>
	internal static unsafe void DeleteDoneCallbackImpl(std.yi* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
	{
		if (_Dealloc)
		{
			bqj(self, 1u, 8u);
		}
	}

	internal static unsafe void* GetDoneCallbackTarget(std.yi* self)
	{
		return (byte*)self + 4;
	}

	/// <summary>
	/// The target pointer is at offset 4, the address GetDoneCallbackTarget reports.
	/// </summary>
	internal static unsafe void InvokeDoneCallbackImpl(std.yi* self, bool* firstFlag, uint* number, std.gp* text, bool* secondFlag)
	{
		InvokeDone((xu*)*(int*)((byte*)self + 4), firstFlag, number, text, secondFlag);
	}

	internal static unsafe void DeleteDoneMonitorCallbackImpl(std.yj* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
	{
		if (_Dealloc)
		{
			bqj(self, 1u, 8u);
		}
	}

	internal static unsafe void* GetDoneMonitorCallbackTarget(std.yj* self)
	{
		return (byte*)self + 4;
	}

	/// <summary>
	/// Reads the target at offset 4 and passes it to InvokeDoneMonitor.
	/// </summary>
	internal static unsafe void InvokeDoneMonitorCallbackImpl(std.yj* self, std.gp* value)
	{
		InvokeDoneMonitor((xv*)*(int*)((byte*)self + 4), value);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TestDoneMonitorBinder(k.__l2.xw* _Arg)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TestDoneBinder(j.__l2.xx* _Arg)
	{
		return true;
	}

	internal static unsafe j.__l2.xx* UnfancyDoneBinder(j.__l2.xx* _Val)
	{
		return _Val;
	}

	internal static unsafe void CallDoneBinder(j.__l2.xx* self, bool* firstFlag, uint* number, std.gp* text, bool* secondFlag)
	{
		InvokeDone((xu*)*(int*)self, firstFlag, number, text, secondFlag);
	}

	internal static unsafe k.__l2.xw* UnfancyDoneMonitorBinder(k.__l2.xw* _Val)
	{
		return _Val;
	}

	internal static unsafe void CallDoneMonitorBinder(k.__l2.xw* self, std.gp* value)
	{
		InvokeDoneMonitor((xv*)*(int*)self, value);
	}

	internal static unsafe k.__l2.xw* DecayDoneMonitorBinder(k.__l2.xw* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void InvokeDoneMonitorBinderObject(k.__l2.xw* _Obj, std.gp* value)
	{
		InvokeDoneMonitor((xv*)*(int*)_Obj, value);
	}

	internal static unsafe j.__l2.xx* DecayDoneBinder(j.__l2.xx* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void InvokeDoneBinderObject(j.__l2.xx* _Obj, bool* firstFlag, uint* number, std.gp* text, bool* secondFlag)
	{
		InvokeDone((xu*)*(int*)_Obj, firstFlag, number, text, secondFlag);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TestDoneMonitorBinder(k.__l2.xw* binder, std.bj tag)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TestDoneBinder(j.__l2.xx* binder, std.bj tag)
	{
		return true;
	}

	internal static unsafe j.__l2.xx* IdentityDoneBinder(j.__l2.xx* _Arg)
	{
		return _Arg;
	}

	internal static unsafe k.__l2.xw* IdentityDoneMonitorBinder(k.__l2.xw* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void CallDoneMonitorBinderObject(k.__l2.xw* _Obj, std.gp* value)
	{
		InvokeDoneMonitor((xv*)*(int*)_Obj, value);
	}

	internal static unsafe void CallDoneBinderObject(j.__l2.xx* _Obj, bool* firstFlag, uint* number, std.gp* text, bool* secondFlag)
	{
		InvokeDone((xu*)*(int*)_Obj, firstFlag, number, text, secondFlag);
	}

	/// <summary>
	/// Same inline-or-pointer test as ToManagedString: a value below 8 at offset 20 means the
	/// characters start at str itself.
	/// </summary>
	internal static unsafe string ConvertToManagedString(std.gp* str)
	{
		char* ptr = (char*)str;
		int isHeap;
		if (8u > *(uint*)((byte*)str + 20))
		{
			isHeap = 0;
		}
		else
		{
			isHeap = 1;
		}
		if (isHeap != 0)
		{
			ptr = (char*)*(int*)str;
		}
		return new string(ptr);
	}

	/// <summary>
	/// Compares the raw 64 bits with long.MinValue, the IEEE 754 bit pattern of negative zero. So
	/// -0.0 gives true, while +0.0 and every other value, NaNs included, give false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsNegativeZero(double* value)
	{
		return *(long*)value == long.MinValue;
	}

	/// <summary>
	/// Walks 24-byte elements from the begin pointer at offset 0 to the end pointer at offset 4,
	/// converting each one with the inline-or-pointer test. An empty range, where begin equals end,
	/// gives an empty list; a span of 72 bytes gives three strings in order.
	/// </summary>
	internal static unsafe List<string> ToStringList(std.hz* value)
	{
		std.gp* current = (std.gp*)*(int*)value;
		std.gp* end = (std.gp*)*(int*)((byte*)value + 4);
		List<string> result = new List<string>();
		if ((nint)current != (nint)end)
		{
			do
			{
				char* chars = (char*)current;
				int isHeap;
				if (8u > *(uint*)((byte*)current + 20))
				{
					isHeap = 0;
				}
				else
				{
					isHeap = 1;
				}
				if (isHeap != 0)
				{
					chars = (char*)*(int*)current;
				}
				string item = new string(chars);
				result.Add(item);
				// The loop stops only on equality, so end must sit a whole number of 24-byte steps
				// past begin.
				current = (std.gp*)((byte*)current + 24);
			}
			while ((nint)current != (nint)end);
		}
		return result;
	}

	internal static unsafe std.gp* GetStringVectorEnd(std.hz* self)
	{
		return (std.gp*)*(int*)((byte*)self + 4);
	}

	internal static unsafe std.gp* GetStringVectorBegin(std.hz* self)
	{
		return (std.gp*)*(int*)self;
	}

	internal static unsafe void PushBackUInt(std.ua* self, uint* _Val)
	{
		enc(self, _Val);
	}

	/// <summary>
	/// Copies begin, last and end (offsets 0, 4, 8) and zeroes them in the source, leaving it as an
	/// empty vector that holds no block.
	/// </summary>
	internal static unsafe std.ua* MoveUIntVector(std.ua* self, std.ua* _Right)
	{
		*(int*)self = *(int*)_Right;
		*(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
		*(int*)((byte*)self + 8) = *(int*)((byte*)_Right + 8);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
		*(int*)((byte*)_Right + 8) = 0;
		return self;
	}

	/// <summary>
	/// Any old block is handed to bqj together with (end - begin) / 4, the old capacity in
	/// elements; an end 40 bytes past begin gives 10. The new last and end are byte offsets from
	/// _Newvec: _Newsize 3 and _Newcapacity 6 place last 12 bytes and end 24 bytes past it.
	/// </summary>
	internal static unsafe void ChangeUIntVectorArray(std.ua* self, uint* _Newvec, uint _Newsize, uint _Newcapacity)
	{
		uint oldVector = *(uint*)self;
		if (oldVector != 0)
		{
			bqj((void*)oldVector, (uint)((*(int*)((byte*)self + 8) - (int)oldVector) / 4), 4u);
		}
		*(int*)self = (int)_Newvec;
		*(int*)((byte*)self + 4) = (int)_Newsize * 4 + (int)_Newvec;
		*(int*)((byte*)self + 8) = (int)_Newcapacity * 4 + (int)_Newvec;
	}

	/// <summary>
	/// Grows by half the current capacity, or returns _Newsize when that is larger or when adding
	/// half would pass 1073741823, the limit GetUIntVectorMaxSize returns. Example: capacity 10
	/// gives half 5 and geometric 15, so _Newsize 12 returns 15 and _Newsize 20 returns 20.
	/// Capacity 0 gives geometric 0, so _Newsize is returned.
	/// </summary>
	internal static unsafe uint CalculateUIntVectorGrowth(std.ua* self, uint _Newsize)
	{
		// Capacity in elements is (end - begin) >> 2, since each uint takes 4 bytes.
		uint oldCapacity = (uint)(*(uint*)((byte*)self + 8) - *(uint*)self >> 2);
		unchecked
		{
			uint half = oldCapacity >> 1;
			// Tests oldCapacity + half against the limit without forming the sum. For example,
			// capacity 800000000 with half 400000000 exceeds 673741823, so _Newsize is returned.
			if (oldCapacity > 1073741823u - half)
			{
				return _Newsize;
			}
			uint geometric = half + oldCapacity;
			return (geometric >= _Newsize) ? geometric : _Newsize;
		}
	}

	/// <summary>
	/// memmove allows the source and destination ranges to overlap, and a uint needs no
	/// construction, so a raw byte copy is enough.
	/// </summary>
	internal static unsafe void UmoveUInts(std.ua* self, uint* _First, uint* _Last, uint* _Dest)
	{
		memmove(_Dest, _First, (uint)((byte*)_Last - (byte*)_First));
	}

	/// <summary>
	/// True when last (offset 4) differs from end (offset 8), meaning at least one more uint fits
	/// without a new block.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasUIntVectorUnusedCapacity(std.ua* self)
	{
		return *(int*)((byte*)self + 8) != *(int*)((byte*)self + 4);
	}

	internal static unsafe uint GetUIntVectorMaxSize(std.ua* self)
	{
		return 1073741823u;
	}

	internal static unsafe void TakeUIntVectorContents(std.ua* self, std.ua* _Right, std.bi tag)
	{
		*(int*)self = *(int*)_Right;
		*(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
		*(int*)((byte*)self + 8) = *(int*)((byte*)_Right + 8);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
		*(int*)((byte*)_Right + 8) = 0;
	}

	/// <summary>
	/// Passes the element count, the element size 4 and true to brj and returns the result as
	/// uint*.
	/// </summary>
	internal static unsafe uint* AllocateUInts(std.va* self, uint _Count)
	{
		return (uint*)brj(_Count, 4u, true);
	}

	internal static unsafe std.va* GetUIntAllocator(std.uz* self)
	{
		return (std.va*)self;
	}

	internal static unsafe void CopyUIntAllocator(std.uz* self, std.uz* _Right)
	{
	}

	internal static unsafe uint GetUIntAllocatorMaxSize(std.va* allocator)
	{
		return 1073741823u;
	}

	internal static unsafe void UmoveUInts(std.ua* self, uint* _First, uint* _Last, uint* _Dest, std.bi tag)
	{
		memmove(_Dest, _First, (uint)((byte*)_Last - (byte*)_First));
	}

	internal static unsafe std.va* GetUIntAllocator(std.vb* self)
	{
		return (std.va*)self;
	}

	internal static unsafe uint* AddressOfUInt(uint* _Arg)
	{
		return _Arg;
	}

	internal static unsafe uint* UnfancyUInt(uint* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// A plain 4-byte store; a uint needs no other construction.
	/// </summary>
	internal static unsafe void ConstructUInt(std.va* allocator, uint* _Ptr, uint* value)
	{
		*(int*)_Ptr = *(int*)value;
	}

	internal static unsafe void DestroyUInt(std.va* allocator, uint* _Ptr)
	{
	}

	internal static unsafe std.va* ForwardUIntAllocator(std.va* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Sets begin, last and end to zero, giving an empty vector with no block; _Al is not stored.
	/// </summary>
	internal static unsafe std.uz* InitUIntVectorStorage(std.uz* self, std.va* _Al)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal static unsafe std.ua* ForwardUIntVector(std.ua* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copies with memmove and returns the position just past the last copied element; 3 uints span
	/// 12 bytes, so the result is _Dest + 3.
	/// </summary>
	internal static unsafe uint* UninitializedMoveUInts(uint* _First, uint* _Last, uint* _Dest, std.va* _Al)
	{
		uint byteCount = (uint)((byte*)_Last - (byte*)_First);
		memmove(_Dest, _First, byteCount);
		return (uint*)((int)byteCount + (int)_Dest);
	}

	internal static unsafe void DestroyUIntRange(std.ua* self, uint* first, uint* last)
	{
	}

	/// <summary>
	/// A null _Any returns null without calling eow; otherwise eow's result is returned as is. The
	/// other AnyCast methods follow the same pattern with their own helpers.
	/// </summary>
	internal static unsafe double* AnyCastDouble(std.any* _Any)
	{
		return ((_Any == null) ? null : eow(_Any));
	}

	internal static unsafe std.gp* AnyCastString(std.any* _Any)
	{
		return ((_Any == null) ? null : eox(_Any));
	}

	internal static unsafe int* AnyCastInt(std.any* _Any)
	{
		return ((_Any == null) ? null : eoy(_Any));
	}

	internal static unsafe uint* AnyCastUInt(std.any* _Any)
	{
		return ((_Any == null) ? null : eoz(_Any));
	}

	internal static unsafe long* AnyCastLong(std.any* _Any)
	{
		return ((_Any == null) ? null : epa(_Any));
	}

	internal static unsafe ulong* AnyCastULong(std.any* _Any)
	{
		return ((_Any == null) ? null : epb(_Any));
	}

	internal static unsafe std.va* AddressOfUIntAllocator(std.va* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Zeroes the same three slots as InitUIntVectorStorage; the tag and _Val1 are not stored.
	/// </summary>
	internal static unsafe std.vb* InitUIntVectorPair(std.vb* self, std._One_then_variadic_args_t tag, std.va* _Val1)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal static unsafe uint* UnwrapUInt(uint* _Src)
	{
		return _Src;
	}

	/// <summary>
	/// Returns self; first and last are not read.
	/// </summary>
	internal static unsafe std._Really_trivial_ptr_iterator_tag* GetPtrIteratorCategory(std._Really_trivial_ptr_iterator_tag* self, uint** first, uint** last)
	{
		return self;
	}

	/// <summary>
	/// Same byte-wise move and end pointer as the four-argument overload; category and tag are not
	/// read.
	/// </summary>
	internal static unsafe uint* UninitializedMoveUInts(uint* _First, uint* _Last, uint* _Dest, std.va* allocator, std._Really_trivial_ptr_iterator_tag category, std.bi tag)
	{
		uint byteCount = (uint)((byte*)_Last - (byte*)_First);
		memmove(_Dest, _First, byteCount);
		return (uint*)((int)byteCount + (int)_Dest);
	}
}
