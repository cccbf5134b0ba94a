/*
 * Runtime support built on GC handles whose values are stored as 32-bit ints in native slots, plus
 * a singly linked list of 8-byte facet nodes headed by bia. It also keeps a reference-counted lock
 * object used with Monitor, and encoded, growable tables of exit callbacks with 4 bytes per entry.
 * _initatexit_m or _initatexit_app_domain must create a table and the lock before _atexit_helper
 * can append to it.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal partial class Module1
{
    /// <summary>
    /// Stores the load-failure message in the handle slot at a first, so it is already there if a
    /// later step throws. On any exception, fhp runs only if bhn was incremented, and fgt always
    /// gets the stored message and the exception, or null for a non-CLS exception.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void InitializeLanguageSupport(h.LanguageSupport* a)
    {
      bool initialized = false;
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
        SetGcRootString((ajj*) a, "The C++ module failed to load.\n");
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
        }
        finally
        {
          // Doing the increment inside the finally of an empty try keeps it together with setting
          // initialized.
          Interlocked.Increment(ref bhn);
          initialized = true;
        }
        fhk(a);
      }
      catch (Exception u)
      {
        if (initialized)
          fhp(a, u);
        fgt(GetGcRootString((ajj*) a), u);
      }
      catch
      {
        if (initialized)
          fhp(a, null);
        fgt(GetGcRootString((ajj*) a), null);
      }
    }

    /// <summary>
    /// Reads the first 4 bytes at a as a GCHandle value and returns its target. The slot must hold
    /// a live handle from CreateGcRoot, and the cast throws if the target is not a string.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe string GetGcRootString(ajj* a)
    {
      IntPtr handlePtr = new IntPtr(*((int*) a));
      GCHandle handle = (GCHandle) handlePtr;
      return (string) handle.Target;
    }

    /// <summary>
    /// Replaces the target of the existing handle, leaving the slot value unchanged, and returns a
    /// so calls can be chained.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ajj* SetGcRootString(ajj* a, string t)
    {
      IntPtr handlePtr = new IntPtr(*((int*) a));
      GCHandle handle = (GCHandle) handlePtr;
      handle.Target = t;
      return a;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeGcRoot(ajj* a)
    {
      // After freeing the handle, the slot is zeroed so that it no longer holds the freed handle's
      // value.
      IntPtr handlePtr = new IntPtr(*((int*) a));
      GCHandle handle = (GCHandle) handlePtr;
      handle.Free();
      *((int*) a) = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe ajj* CreateGcRoot(ajj* a)
    {
      // Allocates a handle with a null target and stores its value as a 32-bit int. This must run
      // before GetGcRootString or SetGcRootString uses the slot.
      IntPtr handlePtr = (IntPtr) GCHandle.Alloc(null);
      *((int*) a) = (int) handlePtr.ToPointer();
      return a;
    }

    /// <summary>
    /// Forwards to the overload that takes the count as a uint.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void __ehvec_dtor(void* ptr, uint size, int count, delegate*<void*, void> destructor)
    {
      __ehvec_dtor(ptr, size, (uint) count, destructor);
    }

    /// <summary>
    /// Lays out an 8-byte node with the next pointer at offset 0 and the facet pointer at offset 4.
    /// </summary>
    internal static unsafe std._Fac_node* InitFacetNode(std._Fac_node* a, std._Fac_node* _Nextarg, std._Facet_base* _Facptrarg)
    {
      *((int*) a) = (int) _Nextarg;
      *((int*) ((byte*) a + 4)) = (int) _Facptrarg;
      return a;
    }

    /// <summary>
    /// Pops nodes from the head bia until the list is empty. Each next pointer is read before fhz
    /// and delete release the node, and bia ends up null.
    /// </summary>
    internal static unsafe void TidyFacetNodes(std._Fac_tidy_reg_t* a)
    {
      if (bia != null)
      {
        do
        {
          std._Fac_node* node = bia;
          bia = (std._Fac_node*) *((int*) bia);
          fhz(node);
          delete((void*) node, 8u);
        }
        while (bia != null);
      }
    }

    internal static unsafe void* DeleteFacetNode(std._Fac_node* a, uint A_0)
    {
      fhz(a);
      // Bit 0 of A_0 decides whether the 8 bytes are also freed. With A_0 = 2, fhz runs but the
      // memory stays allocated.
      if ((A_0 & 1u) != 0u)
        delete((void*) a, 8u);
      return (void*) a;
    }

    internal static unsafe void RegisterFacetTidy()
    {
      _atexit_m(&fid);
    }

    /// <summary>
    /// Pushes a node holding _This onto the head of the bia list. If the stores throw, constructed
    /// stays false and finally frees the node before the exception leaves.
    /// </summary>
    internal static unsafe void RegisterFacet(std._Facet_base* _This)
    {
      std._Fac_node* node = (std._Fac_node*) @new(8u);
      bool constructed = false;
      std._Fac_node* result;
      try
      {
        if (node != null)
        {
          *((int*) node) = (int) bia;
          *((int*) ((byte*) node + 4)) = (int) _This;
          result = node;
        }
        else
        {
          result = null;
        }
        constructed = true;
      }
      finally
      {
        if (!constructed)
          delete((void*) node, 8u);
      }
      bia = result;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ValueType GetLockHandle()
    {
      // A null bid means there is no handle, and null is returned; otherwise the result is a boxed
      // GCHandle.
      if (bid != null)
      {
        IntPtr handlePtr = new IntPtr(bid);
        return GCHandle.FromIntPtr(handlePtr);
      }
      return null;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void SetLockObject(object value)
    {
      bid = null;
      fih(value);
    }

    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    [DebuggerStepThrough]
    internal static bool IsLockInitialized()
    {
      int initialized;
      // The lock counts as initialized whenever fii returns an object; EnterLock and ExitLock call
      // Monitor on that object.
      if (fii() == null)
        initialized = 0;
      else
        initialized = 1;
      return (byte) initialized != 0;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void AddLockRef()
    {
      // The first reference creates a new lock object and restarts the count at 0, so after this
      // call the count is 1.
      if (!IsLockInitialized())
      {
        SetLockObject(new object());
        bie = 0;
      }
      // bie is an sbyte, so an increment past 127 wraps to -128.
      bie = (sbyte) (bie + 1);
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseLockRef()
    {
      bie = (sbyte) (bie - 1);
      // Releasing the last reference, where the count reaches 0, calls fij.
      if (bie == 0)
        fij();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void EnterLock()
    {
      Monitor.Enter(fii());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitLock()
    {
      Monitor.Exit(fii());
    }

    /// <summary>
    /// Enters only when a lock object exists, and reports whether it did so that callers can skip
    /// work when no lock was set up.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
      bool entered = false;
      if (IsLockInitialized())
      {
        EnterLock();
        entered = true;
      }
      return entered;
    }

    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    [DebuggerStepThrough]
    internal static bool TryExitLock()
    {
      bool exited = false;
      if (IsLockInitialized())
      {
        ExitLock();
        exited = true;
      }
      return exited;
    }

    /// <summary>
    /// Adds a reference, creating the lock object on first use, and reports whether an object now
    /// exists.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static bool InitializeLock()
    {
      AddLockRef();
      return IsLockInitialized();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseLock()
    {
      ReleaseLockRef();
    }

    /// <summary>
    /// Appends func to the exit table described by the three pointers while holding the lock. It
    /// returns 0 only when func was stored, and -1 for a null func, a missing lock, or an
    /// OutOfMemoryException.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
    {
      delegate*<void> registered = null;
      if (func == null)
        return -1;
      if (TryEnterLock())
      {
        try
        {
          try
          {
            // The table bounds are stored encoded, so they are decoded here and re-encoded after
            // the append.
            delegate*<void>* begin = (delegate*<void>*) DecodePointer(*__ponexitbegin_e);
            delegate*<void>* end = (delegate*<void>*) DecodePointer(*__ponexitend_e);
            int used = (int) ((byte*) end - (byte*) begin);
            // used >> 2 is the number of 4-byte entries, and the table grows once the entries fill
            // every slot. Example: 32 slots and 128 used bytes give 31 < 32, so the table grows.
            if (*__pexit_list_size - 1 < ((uint) used >> 2))
            {
              try
              {
                // The byte size grows by min(bytes, 2048) and the slot count by min(size, 512),
                // which agree at 4 bytes per slot. For example, 32 slots become 256 bytes and 64
                // slots, and 1024 slots become 6144 bytes and 1536 slots.
                uint bytes = *__pexit_list_size * 4;
                uint grow;
                if (bytes < 2048u)
                  grow = bytes;
                else
                  grow = 2048u;
                IntPtr block = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr((int) (bytes + grow)));
                // ReAllocHGlobal may move the block, so end is rebuilt from the byte offset used.
                end = (delegate*<void>*) ((byte*) block.ToPointer() + used);
                begin = (delegate*<void>*) block.ToPointer();
                uint size = *__pexit_list_size;
                uint extra;
                if (512u < size)
                  extra = 512u;
                else
                  extra = size;
                *__pexit_list_size = size + extra;
              }
              catch (OutOfMemoryException)
              {
                // If the larger growth fails, it falls back to 16 more bytes (four entries); the
                // growth only needs one free slot.
                IntPtr block = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr((int) (*__pexit_list_size * 4 + 16)));
                // Here too end is recomputed as an offset into the possibly moved block.
                end = (delegate*<void>*) ((byte*) block.ToPointer() + ((byte*) end - (byte*) begin));
                begin = (delegate*<void>*) block.ToPointer();
                *__pexit_list_size = *__pexit_list_size + 4;
              }
            }
            *((int*) end) = (int) func;
            end = (delegate*<void>*) ((byte*) end + 4);
            // registered is set only after the store, so an OutOfMemoryException caught below
            // leaves it null and the call returns -1.
            registered = func;
            *__ponexitbegin_e = (delegate*<void>*) EncodePointer(begin);
            *__ponexitend_e = (delegate*<void>*) EncodePointer(end);
          }
          catch (OutOfMemoryException)
          {
          }
        }
        finally
        {
          // The lock is released even when growing the table throws.
          TryExitLock();
        }
        if (registered != null)
          return 0;
      }
      return -1;
    }

    /// <summary>
    /// Creates an empty table: 128 bytes give 32 slots, with begin and end both at the start.
    /// Returns 1 when the lock is initialized; otherwise it returns 0 and allocates nothing.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
      int result = 0;
      if (InitializeLock())
      {
        IntPtr block = Marshal.AllocHGlobal(128);
        bib = (delegate*<void>*) EncodePointer(block.ToPointer());
        bif = bib;
        bic = 32u;
        result = 1;
      }
      return result;
    }

    /// <summary>
    /// Sets up the app-domain table the same way, but returns 1 even when the lock is not
    /// initialized and nothing is allocated.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_app_domain()
    {
      if (InitializeLock())
      {
        IntPtr block = Marshal.AllocHGlobal(128);
        __onexitbegin_app_domain = (delegate*<void>*) EncodePointer(block.ToPointer());
        __onexitend_app_domain = __onexitbegin_app_domain;
        __exit_list_size_app_domain = 32u;
      }
      return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
      return typeof(h.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the value as a metadata method token of this module, resolves it to a method handle
    /// and returns the method's native entry point.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
      IntPtr functionPtr = GetThisModuleHandle().ResolveMethodHandle((int) methodToken).GetFunctionPointer();
      return (delegate*<void*>) functionPtr.ToPointer();
    }
}
