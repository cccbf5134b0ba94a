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
  /// All twelve fields here are marked FixedAddressValueType, so the runtime keeps each one at a
  /// single address for as long as it exists instead of moving it. initializedVtables is written
  /// here only by ResetInitializedVtables, which sets it back to 0.
  /// </summary>
  [FixedAddressValueType] internal static b.Progress initializedVtables;
  /// <summary>
  /// DomainUnload swaps this to 1 with Interlocked.Exchange and goes on only when the old value was
  /// 0, so its shutdown steps run at most once even if the unload event arrives twice.
  /// ResetUninitialized puts it back to 0, which allows another run.
  /// </summary>
  [FixedAddressValueType] internal static int uninitialized;
  /// <summary>
  /// Written here only by ResetInitializedNative, which returns it to 0.
  /// </summary>
  [FixedAddressValueType] internal static b.Progress initializedNative;
  /// <summary>
  /// DomainUnload returns at once while this is 0, so unload work is skipped for a module that
  /// never recorded initialization. ResetInitialized clears it.
  /// </summary>
  [FixedAddressValueType] internal static int initialized;
  /// <summary>
  /// Cleared by ResetInitializedPerProcess.
  /// </summary>
  [FixedAddressValueType] internal static b.Progress initializedPerProcess;
  /// <summary>
  /// Cleared to false by ResetIsDefaultDomain.
  /// </summary>
  [FixedAddressValueType] internal static bool isDefaultDomain;
  /// <summary>
  /// Cleared by ResetInitializedPerAppDomain.
  /// </summary>
  [FixedAddressValueType] internal static b.Progress initializedPerAppDomain;
  /// <summary>
  /// Encoded pointer to the slot just past the last registered callback of the app-domain exit
  /// list. _initatexit_app_domain sets it equal to the begin pointer, so after decoding, begin and
  /// end are equal while no callback has been added. _atexit_helper moves it one slot forward on
  /// each successful registration.
  /// </summary>
  [FixedAddressValueType] internal static unsafe delegate*<void>* __onexitend_app_domain;
  /// <summary>
  /// Raw GCHandle value for the lock object. GetLockHandle turns a non-null value back into a
  /// GCHandle, and SetLockObject clears it to null before handing the new object to aah.
  /// </summary>
  [FixedAddressValueType] internal static unsafe void* lockHandle;
  /// <summary>
  /// Counts AddLockReference calls not yet matched by ReleaseLockReference. It is set to 0 whenever
  /// a fresh lock object is created, just before the increment, and aaj runs when
  /// ReleaseLockReference brings it back to 0.
  /// </summary>
  [FixedAddressValueType] internal static int lockCount;
  /// <summary>
  /// Capacity, in slots, of the app-domain exit list. _initatexit_app_domain starts it at 32 for a
  /// 128-byte buffer, and _atexit_helper raises it whenever it reallocates that buffer.
  /// </summary>
  [FixedAddressValueType] internal static uint __exit_list_size_app_domain;
  /// <summary>
  /// Encoded pointer to the start of the app-domain exit-list buffer. The buffer comes from
  /// Marshal.AllocHGlobal and is resized with Marshal.ReAllocHGlobal, so the decoded address can
  /// change on any registration that grows the list.
  /// </summary>
  [FixedAddressValueType] internal static unsafe delegate*<void>* __onexitbegin_app_domain;

  /// <summary>
  /// Imported from KERNEL32. It turns a value produced by EncodePointer back into the real address.
  /// The exit-list begin and end pointers are stored only in encoded form, so each one passes
  /// through here before any pointer arithmetic and is encoded again before it is stored.
  /// </summary>
  [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
  [SuppressUnmanagedCodeSecurity]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [SecurityCritical]
  public static extern unsafe void* DecodePointer(void* _Ptr);

  /// <summary>
  /// Counterpart of DecodePointer. _atexit_helper and the _initatexit_ methods store its result
  /// instead of the raw address, so reading those fields without decoding gives a value that is not
  /// a usable address.
  /// </summary>
  [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
  [SuppressUnmanagedCodeSecurity]
  [SecurityCritical]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  public static extern unsafe void* EncodePointer(void* _Ptr);

  /// <summary>
  /// Releases a native object's memory. MdSpi_Delete, TraderSpi_Delete and AutoStrPtr_Delete call
  /// it only when bit 0 of their flag argument is set.
  /// </summary>
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void delete(void* p0);

  /// <summary>
  /// Allocates native memory of the requested size, passed as a uint, and returns its address.
  /// </summary>
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void* @new(uint p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void* NewArray(uint p0);

  /// <summary>
  /// Returns a pointer to a native market-data API object. p0 is passed as a pointer to 8-bit
  /// characters, and the two bool flags are marshalled as one byte each because of
  /// UnmanagedType.U1.
  /// </summary>
  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe KingstarAPI.CThostFtdcMdApi* CreateMdApi(sbyte* p0, [MarshalAs(UnmanagedType.U1)] bool p1, [MarshalAs(UnmanagedType.U1)] bool p2);

  /// <summary>
  /// Trader-side counterpart of CreateMdApi. It takes only the 8-bit character pointer and returns
  /// a pointer to a native trader API object.
  /// </summary>
  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe KingstarAPI.CThostFtdcTraderApi* CreateTraderApi(sbyte* p0);

  /// <summary>
  /// Returns a native pointer and takes no arguments.
  /// </summary>
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void* _getFiberPtrId();

  /// <summary>
  /// UninitializeDefaultDomain calls this only while ho is true, and resets the native start-up
  /// state to 0 right after.
  /// </summary>
  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern void _cexit();

  /// <summary>
  /// Takes its argument as a uint and is declared StdCall, unlike the Cdecl imports around it.
  /// </summary>
  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern void Sleep(uint p0);

  /// <summary>
  /// Takes no arguments and returns nothing. It is declared Cdecl, like most imports here.
  /// </summary>
  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern void abort();

  /// <summary>
  /// Declared with no arguments and no result. It uses the unmanaged, PreserveSig implementation
  /// flags.
  /// </summary>
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern void __security_init_cookie();

  /// <summary>
  /// Takes a pointer to an _EXCEPTION_POINTERS record and returns an int result.
  /// </summary>
  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

  /// <summary>
  /// The KSCosSpi_ handlers down to KSCosSpi_OnRtnPLStatus take a CKSCosSpi pointer and have empty
  /// bodies, so calls routed to them raise no adapter event. The CosSpi_ methods further down take
  /// a Native.CCosSpi pointer, and they are the ones that reach the managed cos adapter.
  /// </summary>
  internal static unsafe void KSCosSpi_OnRspInitInsertConditionalOrder(
    KingstarAPI.CKSCosSpi* t,
    KingstarAPI.CKSConditionalOrderOperResultField* pInitInsertConditionalOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  /// <summary>
  /// The query-reply variant has the same signature as the insert reply. It shares the
  /// CKSConditionalOrderOperResultField data type with the insert, modify and pause replies.
  /// </summary>
  internal static unsafe void KSCosSpi_OnRspQueryConditionalOrder(
    KingstarAPI.CKSCosSpi* t,
    KingstarAPI.CKSConditionalOrderOperResultField* pQueryConditionalOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSCosSpi_OnRspModifyConditionalOrder(
    KingstarAPI.CKSCosSpi* t,
    KingstarAPI.CKSConditionalOrderOperResultField* pModifyConditionalOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSCosSpi_OnRspPauseConditionalOrder(
    KingstarAPI.CKSCosSpi* t,
    KingstarAPI.CKSConditionalOrderOperResultField* pPauseConditionalOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  /// <summary>
  /// The remove and select replies carry a CKSConditionalOrderRspResultField instead of the
  /// operation-result type used by the four handlers above.
  /// </summary>
  internal static unsafe void KSCosSpi_OnRspRemoveConditionalOrder(
    KingstarAPI.CKSCosSpi* t,
    KingstarAPI.CKSConditionalOrderRspResultField* pRemoveConditionalOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSCosSpi_OnRspSelectConditionalOrder(
    KingstarAPI.CKSCosSpi* t,
    KingstarAPI.CKSConditionalOrderRspResultField* pSelectConditionalOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  /// <summary>
  /// The profit-and-loss handlers follow the same pattern: insert, modify and query carry an
  /// operation-result type, and remove carries its own remove type.
  /// </summary>
  internal static unsafe void KSCosSpi_OnRspInsertProfitAndLossOrder(
    KingstarAPI.CKSCosSpi* t,
    KingstarAPI.CKSProfitAndLossOrderOperResultField* pInsertProfitAndLossOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSCosSpi_OnRspModifyProfitAndLossOrder(
    KingstarAPI.CKSCosSpi* t,
    KingstarAPI.CKSProfitAndLossOrderOperResultField* pModifyProfitAndLossOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSCosSpi_OnRspRemoveProfitAndLossOrder(
    KingstarAPI.CKSCosSpi* t,
    KingstarAPI.CKSProfitAndLossOrderRemoveField* pRemoveProfitAndLossOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSCosSpi_OnRspQueryProfitAndLossOrder(
    KingstarAPI.CKSCosSpi* t,
    KingstarAPI.CKSProfitAndLossOrderOperResultField* pQueryProfitAndLossOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  /// <summary>
  /// The three OnRtn handlers from here receive only the this pointer and one data pointer, with no
  /// request id and no last flag.
  /// </summary>
  internal static unsafe void KSCosSpi_OnRtnCOSAskSelect(KingstarAPI.CKSCosSpi* t, KingstarAPI.CKSCOSAskSelectField* pCOSAskSelect)
  {
  }

  internal static unsafe void KSCosSpi_OnRtnCOSStatus(KingstarAPI.CKSCosSpi* t, KingstarAPI.CKSCOSStatusField* pCOSStatus)
  {
  }

  internal static unsafe void KSCosSpi_OnRtnPLStatus(KingstarAPI.CKSCosSpi* t, KingstarAPI.CKSPLStatusField* pPLStatus)
  {
  }

  /// <summary>
  /// Forwards an initial-insert reply to the managed cos adapter. The adapter is found through the
  /// GCHandle slot 4 bytes past t, so AllocCosAdapterRoot and SetCosAdapter must already have run
  /// on that slot. The reply and pRspInfo are copied into new PRITANIA structs, so the adapter
  /// never reads native memory after this call, and nRequestID and bIsLast are passed on unchanged.
  /// </summary>
  internal static unsafe void CosSpi_OnRspInitInsertConditionalOrder(
    Native.CCosSpi* t,
    KingstarAPI.CKSConditionalOrderOperResultField* pInitInsertConditionalOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    // C# evaluates the adapter lookup before the ToManaged arguments. A slot already zeroed by
    // FreeCosAdapterRoot therefore throws before either native struct is read.
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRspInitInsertConditionalOrder(Module1.ToManaged(pInitInsertConditionalOrder), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a query reply in the same way as CosSpi_OnRspInitInsertConditionalOrder. Each call
  /// converts only the single row pointer it receives.
  /// </summary>
  internal static unsafe void CosSpi_OnRspQueryConditionalOrder(
    Native.CCosSpi* t,
    KingstarAPI.CKSConditionalOrderOperResultField* pQueryConditionalOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    // pQueryConditionalOrder uses the same operation-result ToManaged overload as the insert
    // reply, because both carry the same native type.
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRspQueryConditionalOrder(Module1.ToManaged(pQueryConditionalOrder), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a modify reply. Its data shares the operation-result type and ToManaged overload with
  /// the insert and query replies.
  /// </summary>
  internal static unsafe void CosSpi_OnRspModifyConditionalOrder(
    Native.CCosSpi* t,
    KingstarAPI.CKSConditionalOrderOperResultField* pModifyConditionalOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRspModifyConditionalOrder(Module1.ToManaged(pModifyConditionalOrder), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a pause reply with the same operation-result conversion.
  /// </summary>
  internal static unsafe void CosSpi_OnRspPauseConditionalOrder(
    Native.CCosSpi* t,
    KingstarAPI.CKSConditionalOrderOperResultField* pPauseConditionalOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    // Here the reply is copied into a local before the adapter lookup, the reverse of the
    // neighbouring handlers. An unreadable pPauseConditionalOrder therefore fails before the
    // handle slot is read.
    PRITANIA.TKSConditionalOrderOperResultField managed = Module1.ToManaged(pPauseConditionalOrder);
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRspPauseConditionalOrder(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a remove reply. Its data is a CKSConditionalOrderRspResultField, which is converted
  /// by the overload that returns TKSConditionalOrderRspResultField rather than the
  /// operation-result one.
  /// </summary>
  internal static unsafe void CosSpi_OnRspRemoveConditionalOrder(
    Native.CCosSpi* t,
    KingstarAPI.CKSConditionalOrderRspResultField* pRemoveConditionalOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRspRemoveConditionalOrder(Module1.ToManaged(pRemoveConditionalOrder), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a select reply. It shares the response-result type and overload with the remove
  /// reply.
  /// </summary>
  internal static unsafe void CosSpi_OnRspSelectConditionalOrder(
    Native.CCosSpi* t,
    KingstarAPI.CKSConditionalOrderRspResultField* pSelectConditionalOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRspSelectConditionalOrder(Module1.ToManaged(pSelectConditionalOrder), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a profit-and-loss insert reply. The profit-and-loss operation-result overload serves
  /// insert, modify and query.
  /// </summary>
  internal static unsafe void CosSpi_OnRspInsertProfitAndLossOrder(
    Native.CCosSpi* t,
    KingstarAPI.CKSProfitAndLossOrderOperResultField* pInsertProfitAndLossOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRspInsertProfitAndLossOrder(Module1.ToManaged(pInsertProfitAndLossOrder), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a profit-and-loss modify reply using the same operation-result conversion as the
  /// insert reply.
  /// </summary>
  internal static unsafe void CosSpi_OnRspModifyProfitAndLossOrder(
    Native.CCosSpi* t,
    KingstarAPI.CKSProfitAndLossOrderOperResultField* pModifyProfitAndLossOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRspModifyProfitAndLossOrder(Module1.ToManaged(pModifyProfitAndLossOrder), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a profit-and-loss remove reply. That reply has its own
  /// CKSProfitAndLossOrderRemoveField type and matching ToManaged overload.
  /// </summary>
  internal static unsafe void CosSpi_OnRspRemoveProfitAndLossOrder(
    Native.CCosSpi* t,
    KingstarAPI.CKSProfitAndLossOrderRemoveField* pRemoveProfitAndLossOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    // The reply is converted before the adapter lookup, as in the pause handler, so a bad data
    // pointer fails first.
    PRITANIA.TKSProfitAndLossOrderRemoveField managed = Module1.ToManaged(pRemoveProfitAndLossOrder);
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRspRemoveProfitAndLossOrder(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a profit-and-loss query reply. The row is converted before the adapter lookup.
  /// </summary>
  internal static unsafe void CosSpi_OnRspQueryProfitAndLossOrder(
    Native.CCosSpi* t,
    KingstarAPI.CKSProfitAndLossOrderOperResultField* pQueryProfitAndLossOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.TKSProfitAndLossOrderOperResultField managed = Module1.ToManaged(pQueryProfitAndLossOrder);
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRspQueryProfitAndLossOrder(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a pushed ask-select notification, which has no request id or last flag. The struct is
  /// copied inline with Marshal.PtrToStructure rather than through a ToManaged overload, which
  /// gives the same kind of copy.
  /// </summary>
  internal static unsafe void CosSpi_OnRtnCOSAskSelect(Native.CCosSpi* t, KingstarAPI.CKSCOSAskSelectField* pCOSAskSelect)
  {
    nint structure = new IntPtr((void*) pCOSAskSelect);
    PRITANIA.TKSCOSAskSelectField managed = (PRITANIA.TKSCOSAskSelectField) Marshal.PtrToStructure(structure, typeof (PRITANIA.TKSCOSAskSelectField));
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRtnCOSAskSelect(managed);
  }

  /// <summary>
  /// Forwards a pushed conditional-order status through the same inline copy and a one-argument
  /// raise.
  /// </summary>
  internal static unsafe void CosSpi_OnRtnCOSStatus(Native.CCosSpi* t, KingstarAPI.CKSCOSStatusField* pCOSStatus)
  {
    nint structure = new IntPtr((void*) pCOSStatus);
    PRITANIA.TKSCOSStatusField managed = (PRITANIA.TKSCOSStatusField) Marshal.PtrToStructure(structure, typeof (PRITANIA.TKSCOSStatusField));
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRtnCOSStatus(managed);
  }

  /// <summary>
  /// Forwards a pushed profit-and-loss status in the same way, converting it to TKSPLStatusField.
  /// </summary>
  internal static unsafe void CosSpi_OnRtnPLStatus(Native.CCosSpi* t, KingstarAPI.CKSPLStatusField* pPLStatus)
  {
    nint structure = new IntPtr((void*) pPLStatus);
    PRITANIA.TKSPLStatusField managed = (PRITANIA.TKSPLStatusField) Marshal.PtrToStructure(structure, typeof (PRITANIA.TKSPLStatusField));
    Module1.GetCosAdapter((x*) ((nint) t + 4)).raise_OnRtnPLStatus(managed);
  }

  /// <summary>
  /// Copies a managed request struct into pNative, which the caller owns and must size for the
  /// native layout. Passing true to StructureToPtr makes the marshaller first release whatever the
  /// destination's reference-typed fields already point to, so the buffer should be zeroed or hold
  /// a struct this marshaller wrote. The nine overloads that follow behave the same way for the
  /// other cos request types.
  /// </summary>
  internal static unsafe void ToNative(PRITANIA.TKSProfitAndLossOrderQuery @managed, KingstarAPI.CKSProfitAndLossOrderQuery* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(PRITANIA.TKSProfitAndLossOrderRemove @managed, KingstarAPI.CKSProfitAndLossOrderRemove* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(PRITANIA.TKSProfitAndLossOrderModify @managed, KingstarAPI.CKSProfitAndLossOrderModify* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(PRITANIA.TKSProfitAndLossOrderInsert @managed, KingstarAPI.CKSProfitAndLossOrderInsert* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  /// <summary>
  /// The select request is copied the same way. No request struct carries an adapter, so these
  /// overloads touch no GCHandle slot.
  /// </summary>
  internal static unsafe void ToNative(PRITANIA.TKSConditionalOrderSelect @managed, KingstarAPI.CKSConditionalOrderSelect* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(PRITANIA.TKSConditionalOrderStateAlter @managed, KingstarAPI.CKSConditionalOrderStateAlter* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(PRITANIA.TKSConditionalOrderRemove @managed, KingstarAPI.CKSConditionalOrderRemove* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(PRITANIA.TKSConditionalOrderModify @managed, KingstarAPI.CKSConditionalOrderModify* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(PRITANIA.TKSConditionalOrderQuery @managed, KingstarAPI.CKSConditionalOrderQuery* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  /// <summary>
  /// This initial-insert request overload follows the same StructureToPtr rule as the first
  /// ToNative above.
  /// </summary>
  internal static unsafe void ToNative(PRITANIA.TKSConditionalOrderInitInsert @managed, KingstarAPI.CKSConditionalOrderInitInsert* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  /// <summary>
  /// Copies the native struct at pNative into a new TKSProfitAndLossOrderRemoveField. For a null
  /// pNative, PtrToStructure returns null, and the cast then gives null for a class type or throws
  /// NullReferenceException for a struct type. The three overloads below behave the same way.
  /// </summary>
  internal static unsafe PRITANIA.TKSProfitAndLossOrderRemoveField ToManaged(
    KingstarAPI.CKSProfitAndLossOrderRemoveField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.TKSProfitAndLossOrderRemoveField) Marshal.PtrToStructure(structure, typeof (PRITANIA.TKSProfitAndLossOrderRemoveField));
  }

  /// <summary>
  /// Serves the insert, modify and query profit-and-loss replies, which share one native type.
  /// </summary>
  internal static unsafe PRITANIA.TKSProfitAndLossOrderOperResultField ToManaged(
    KingstarAPI.CKSProfitAndLossOrderOperResultField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.TKSProfitAndLossOrderOperResultField) Marshal.PtrToStructure(structure, typeof (PRITANIA.TKSProfitAndLossOrderOperResultField));
  }

  /// <summary>
  /// Serves the remove and select conditional-order replies.
  /// </summary>
  internal static unsafe PRITANIA.TKSConditionalOrderRspResultField ToManaged(
    KingstarAPI.CKSConditionalOrderRspResultField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.TKSConditionalOrderRspResultField) Marshal.PtrToStructure(structure, typeof (PRITANIA.TKSConditionalOrderRspResultField));
  }

  /// <summary>
  /// Serves the initial-insert, query, modify and pause conditional-order replies.
  /// </summary>
  internal static unsafe PRITANIA.TKSConditionalOrderOperResultField ToManaged(
    KingstarAPI.CKSConditionalOrderOperResultField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.TKSConditionalOrderOperResultField) Marshal.PtrToStructure(structure, typeof (PRITANIA.TKSConditionalOrderOperResultField));
  }

  /// <summary>
  /// Reads the int at t as a GCHandle value and returns the handle's target as the cos adapter. A
  /// slot zeroed by FreeCosAdapterRoot throws when converted to a GCHandle. A handle whose target
  /// was never set yields null, so the caller's raise_ call throws NullReferenceException, and a
  /// target of another type throws InvalidCastException.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe PRITANIA.PRITANIACosAdapter GetCosAdapter(x* t)
  {
    // Only 32 bits are read, matching the int written by AllocCosAdapterRoot.
    nint structure = new IntPtr(*(int*) t);
    GCHandle handle = (GCHandle) structure;
    return (PRITANIA.PRITANIACosAdapter) handle.Target;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe x* SetCosAdapter(x* @this, PRITANIA.PRITANIACosAdapter t)
  {
    nint structure = new IntPtr(*(int*) @this);
    GCHandle handle = (GCHandle) structure;
    handle.Target = (object) t;
    return @this;
  }

  /// <summary>
  /// Releases the handle, so the handle no longer keeps the adapter alive, and then zeroes the
  /// slot. Any later Get, Set or Free on the same slot throws instead of using a handle that has
  /// already been freed.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe void FreeCosAdapterRoot(x* t)
  {
    nint structure = new IntPtr(*(int*) t);
    GCHandle handle = (GCHandle) structure;
    handle.Free();
    *(int*) t = 0;
  }

  /// <summary>
  /// Creates a normal GCHandle with a null target and stores its value as an int in the slot. The
  /// adapter cannot be reached through it until SetCosAdapter runs.
  /// </summary>
  [DebuggerStepThrough]
  [SecuritySafeCritical]
  internal static unsafe x* AllocCosAdapterRoot(x* t)
  {
    IntPtr structure = (IntPtr) GCHandle.Alloc((object) null);
    *(int*) t = (int) structure.ToPointer();
    return t;
  }

  /// <summary>
  /// The ThostMdSpi_ handlers down to ThostMdSpi_OnRtnForQuoteRsp take a CThostFtdcMdSpi pointer
  /// and have empty bodies. The MdSpi_ methods below take a Native.CMdSpi pointer and forward to
  /// the market-data adapter.
  /// </summary>
  internal static unsafe void ThostMdSpi_OnFrontConnected(KingstarAPI.CThostFtdcMdSpi* t)
  {
  }

  internal static unsafe void ThostMdSpi_OnFrontDisconnected(KingstarAPI.CThostFtdcMdSpi* t, int nReason)
  {
  }

  internal static unsafe void ThostMdSpi_OnHeartBeatWarning(KingstarAPI.CThostFtdcMdSpi* t, int nTimeLapse)
  {
  }

  internal static unsafe void ThostMdSpi_OnRspUserLogin(
    KingstarAPI.CThostFtdcMdSpi* t,
    KingstarAPI.CThostFtdcRspUserLoginField* pRspUserLogin,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostMdSpi_OnRspUserLogout(
    KingstarAPI.CThostFtdcMdSpi* t,
    KingstarAPI.CThostFtdcUserLogoutField* pUserLogout,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostMdSpi_OnRspError(
    KingstarAPI.CThostFtdcMdSpi* t,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  /// <summary>
  /// The subscribe, unsubscribe and quote-subscription replies all carry the same
  /// specific-instrument type.
  /// </summary>
  internal static unsafe void ThostMdSpi_OnRspSubMarketData(
    KingstarAPI.CThostFtdcMdSpi* t,
    KingstarAPI.CThostFtdcSpecificInstrumentField* pSpecificInstrument,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostMdSpi_OnRspUnSubMarketData(
    KingstarAPI.CThostFtdcMdSpi* t,
    KingstarAPI.CThostFtdcSpecificInstrumentField* pSpecificInstrument,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostMdSpi_OnRspSubForQuoteRsp(
    KingstarAPI.CThostFtdcMdSpi* t,
    KingstarAPI.CThostFtdcSpecificInstrumentField* pSpecificInstrument,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostMdSpi_OnRspUnSubForQuoteRsp(
    KingstarAPI.CThostFtdcMdSpi* t,
    KingstarAPI.CThostFtdcSpecificInstrumentField* pSpecificInstrument,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  /// <summary>
  /// The two OnRtn handlers here receive a data pointer but no request id or last flag.
  /// </summary>
  internal static unsafe void ThostMdSpi_OnRtnDepthMarketData(KingstarAPI.CThostFtdcMdSpi* t, KingstarAPI.CThostFtdcDepthMarketDataField* pDepthMarketData)
  {
  }

  internal static unsafe void ThostMdSpi_OnRtnForQuoteRsp(KingstarAPI.CThostFtdcMdSpi* t, KingstarAPI.CThostFtdcForQuoteRspField* pForQuoteRsp)
  {
  }

  /// <summary>
  /// Looks up the market-data adapter through the handle slot 4 bytes past t and raises its
  /// connected event. No native data is copied.
  /// </summary>
  internal static unsafe void MdSpi_OnFrontConnected(Native.CMdSpi* t)
  {
    Module1.GetMdAdapter((au*) ((nint) t + 4)).raise_OnFrontConnected();
  }

  /// <summary>
  /// nReason is passed to the adapter as the raw int.
  /// </summary>
  internal static unsafe void MdSpi_OnFrontDisconnected(Native.CMdSpi* t, int nReason)
  {
    Module1.GetMdAdapter((au*) ((nint) t + 4)).raise_OnFrontDisconnected(nReason);
  }

  /// <summary>
  /// nTimeLapse is passed through unchanged.
  /// </summary>
  internal static unsafe void MdSpi_OnHeartBeatWarning(Native.CMdSpi* t, int nTimeLapse)
  {
    Module1.GetMdAdapter((au*) ((nint) t + 4)).raise_OnHeartBeatWarning(nTimeLapse);
  }

  /// <summary>
  /// Forwards a login reply to the market-data adapter.
  /// </summary>
  internal static unsafe void MdSpi_OnRspUserLogin(
    Native.CMdSpi* t,
    KingstarAPI.CThostFtdcRspUserLoginField* pRspUserLogin,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    // The login struct is copied before the adapter lookup. pRspInfo is copied while the call
    // arguments are built.
    PRITANIA.ThostFtdcRspUserLoginField managed = Module1.ToManaged(pRspUserLogin);
    Module1.GetMdAdapter((au*) ((nint) t + 4)).raise_OnRspUserLogin(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a logout reply. It uses the CThostFtdcUserLogoutField overload defined further down,
  /// which the trader side also uses.
  /// </summary>
  internal static unsafe void MdSpi_OnRspUserLogout(
    Native.CMdSpi* t,
    KingstarAPI.CThostFtdcUserLogoutField* pUserLogout,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetMdAdapter((au*) ((nint) t + 4)).raise_OnRspUserLogout(Module1.ToManaged(pUserLogout), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards an error reply. Only pRspInfo is converted, because there is no data pointer.
  /// </summary>
  internal static unsafe void MdSpi_OnRspError(
    Native.CMdSpi* t,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetMdAdapter((au*) ((nint) t + 4)).raise_OnRspError(Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a subscribe reply, converting the specific-instrument struct.
  /// </summary>
  internal static unsafe void MdSpi_OnRspSubMarketData(
    Native.CMdSpi* t,
    KingstarAPI.CThostFtdcSpecificInstrumentField* pSpecificInstrument,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetMdAdapter((au*) ((nint) t + 4)).raise_OnRspSubMarketData(Module1.ToManaged(pSpecificInstrument), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards an unsubscribe reply. It shares the specific-instrument type and overload with the
  /// subscribe reply.
  /// </summary>
  internal static unsafe void MdSpi_OnRspUnSubMarketData(
    Native.CMdSpi* t,
    KingstarAPI.CThostFtdcSpecificInstrumentField* pSpecificInstrument,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetMdAdapter((au*) ((nint) t + 4)).raise_OnRspUnSubMarketData(Module1.ToManaged(pSpecificInstrument), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a pushed depth-market-data snapshot, which has no request id or last flag. The
  /// conversion is written inline but yields the same type as the
  /// ToManaged(CThostFtdcDepthMarketDataField*) overload further down.
  /// </summary>
  internal static unsafe void MdSpi_OnRtnDepthMarketData(Native.CMdSpi* t, KingstarAPI.CThostFtdcDepthMarketDataField* pDepthMarketData)
  {
    nint structure = new IntPtr((void*) pDepthMarketData);
    PRITANIA.ThostFtdcDepthMarketDataField managed = (PRITANIA.ThostFtdcDepthMarketDataField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcDepthMarketDataField));
    Module1.GetMdAdapter((au*) ((nint) t + 4)).raise_OnRtnDepthMarketData(managed);
  }

  /// <summary>
  /// Deleting destructor for the native market-data spi. It always releases the adapter handle,
  /// then frees t's memory only when bit 0 of A_0 is set. With A_0 = 1 the handle is freed and
  /// delete runs; with A_0 = 0 only the handle is freed and the memory stays with the caller. The
  /// pointer is returned in both cases, but after delete it no longer refers to live memory.
  /// </summary>
  internal static unsafe void* MdSpi_Delete(Native.CMdSpi* t, uint A_0)
  {
    Module1.FreeMdAdapterRoot((au*) ((nint) t + 4));
    if (((int) A_0 & 1) != 0)
      Module1.delete((void*) t);
    return (void*) t;
  }

  /// <summary>
  /// Non-deleting counterpart of MdSpi_Delete. It releases the adapter handle and leaves t's memory
  /// alone, so the slot is zero afterwards.
  /// </summary>
  internal static unsafe void MdSpi_Destruct(Native.CMdSpi* t)
  {
    Module1.FreeMdAdapterRoot((au*) ((nint) t + 4));
  }

  /// <summary>
  /// Uses the same bit-0 rule and return value as MdSpi_Delete. Before that, it frees the ANSI
  /// buffer held by the CAutoStrPtr through AutoStrPtr_Free.
  /// </summary>
  internal static unsafe void* AutoStrPtr_Delete(Native.CAutoStrPtr* t, uint A_0)
  {
    Module1.AutoStrPtr_Free(t);
    if (((int) A_0 & 1) != 0)
      Module1.delete((void*) t);
    return (void*) t;
  }

  /// <summary>
  /// Copies a login request into a native buffer, following the StructureToPtr rule described for
  /// the first ToNative overload.
  /// </summary>
  internal static unsafe void ToNative(PRITANIA.ThostFtdcReqUserLoginField @managed, KingstarAPI.CThostFtdcReqUserLoginField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  /// <summary>
  /// Serves the subscribe and unsubscribe replies. A null pointer follows the same null rule as the
  /// other ToManaged overloads.
  /// </summary>
  internal static unsafe PRITANIA.ThostFtdcSpecificInstrumentField ToManaged(
    KingstarAPI.CThostFtdcSpecificInstrumentField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcSpecificInstrumentField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcSpecificInstrumentField));
  }

  /// <summary>
  /// Copies a logout request into a native buffer.
  /// </summary>
  internal static unsafe void ToNative(PRITANIA.ThostFtdcUserLogoutField @managed, KingstarAPI.CThostFtdcUserLogoutField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  /// <summary>
  /// Converts a logout reply. Both MdSpi_OnRspUserLogout and TraderSpi_OnRspUserLogout use it.
  /// </summary>
  internal static unsafe PRITANIA.ThostFtdcUserLogoutField ToManaged(KingstarAPI.CThostFtdcUserLogoutField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcUserLogoutField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcUserLogoutField));
  }

  /// <summary>
  /// Converts a login reply. It is shared by the market-data and trader login callbacks.
  /// </summary>
  internal static unsafe PRITANIA.ThostFtdcRspUserLoginField ToManaged(
    KingstarAPI.CThostFtdcRspUserLoginField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcRspUserLoginField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcRspUserLoginField));
  }

  /// <summary>
  /// Market-data version of GetCosAdapter. It does the same 32-bit read and has the same zero-slot
  /// and null-target behaviour, but casts the target to KSFTMDAdapter.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe PRITANIA.KSFTMDAdapter GetMdAdapter(au* t)
  {
    nint structure = new IntPtr(*(int*) t);
    GCHandle handle = (GCHandle) structure;
    return (PRITANIA.KSFTMDAdapter) handle.Target;
  }

  /// <summary>
  /// Replaces the target of the existing market-data handle. AllocMdAdapterRoot must have run on
  /// the slot first.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe au* SetMdAdapter(au* @this, PRITANIA.KSFTMDAdapter t)
  {
    nint structure = new IntPtr(*(int*) @this);
    GCHandle handle = (GCHandle) structure;
    handle.Target = (object) t;
    return @this;
  }

  /// <summary>
  /// Frees the market-data handle and zeroes the slot. Both MdSpi_Delete and MdSpi_Destruct call
  /// it.
  /// </summary>
  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe void FreeMdAdapterRoot(au* t)
  {
    nint structure = new IntPtr(*(int*) t);
    GCHandle handle = (GCHandle) structure;
    handle.Free();
    *(int*) t = 0;
  }

  /// <summary>
  /// Creates the market-data handle with a null target and stores its 32-bit value in the slot.
  /// SetMdAdapter supplies the adapter afterwards.
  /// </summary>
  [SecuritySafeCritical]
  [DebuggerStepThrough]
  internal static unsafe au* AllocMdAdapterRoot(au* t)
  {
    IntPtr structure = (IntPtr) GCHandle.Alloc((object) null);
    *(int*) t = (int) structure.ToPointer();
    return t;
  }

  /// <summary>
  /// The KSVocSpi_ handlers down to KSVocSpi_OnRspQryExchangeCredit take a CKSVocSpi pointer and
  /// have empty bodies. The investor open-position, combined open-position, bulk-cancel and
  /// transfer-info replies reach an adapter instead through TraderSpi_ methods with the same data
  /// types.
  /// </summary>
  internal static unsafe void KSVocSpi_OnRspQryInvestorOpenPosition(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CThostFtdcInvestorPositionDetailField* pInvestorPositionDetail,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryInvestorOpenCombinePosition(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CThostFtdcInvestorPositionCombineDetailField* pInvestorPositionCombineDetail,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspBulkCancelOrder(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CThostFtdcBulkCancelOrderField* pBulkCancelOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspCloseStrategy(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSCloseStrategyResultField* pCloseStrategy,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspCombStrategy(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSCombStrategyResultField* pCombStrategy,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspOptionCombStrategy(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSOptionCombStrategyResultField* pOptionCombStrategy,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryTransferInfo(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSTransferInfoResultField* pResultField,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryKSTradingNotice(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSTradingNoticeField* pTradingNotice,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryUserProductUrl(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSUserProductUrlField* pUserProductUrl,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryMaxCombActionVolume(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSMaxCombActionVolumeField* pMaxCombActionVolume,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  /// <summary>
  /// Unlike its neighbours, this notice callback carries no request id, last flag or response info.
  /// </summary>
  internal static unsafe void KSVocSpi_OnRtnKSTradingNotice(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSTradingNoticeField* pTradingNoticeInfo)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryInstrCommRate(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSInstrCommRateField* pInstrCommRate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryETFOptionInstrCommRate(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSETFOptionInstrCommRateField* pETFOptionInstrCommRate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryInstrumentMarginRate(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSInstrumentMarginRateField* pInstrumentMarginRate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspWithdrawCreditApply(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSInputWithdrawCreditApplyField* pWithdrawCreditApply,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryWithdrawCredit(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSRspQryWithdrawCreditField* pRspQryWithdrawCredit,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryWithdrawCreditApply(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSRspQryWithdrawCreditApplyField* pRspQryWithdrawCreditApply,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspLargeWithdrawApply(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSLargeWithdrawApplyField* pLargeWithdrawApply,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryLargeWithdrawApply(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSRspLargeWithdrawApplyField* pRspLargeWithdrawApply,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryOptionMargin(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSOptionMarginField* pOptionMargin,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryTradingParams(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSTradingParamsField* pTradingParams,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryTradingAccount(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSTradingAccountField* pTradingAccount,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryWithdrawReservedAccount(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSWithdrawReservedAccountField* pWithdrawReservedAccount,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspWithdrawReservedApply(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSWithdrawReservedApplyField* pWithdrawReservedApply,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspWithdrawReservedCancel(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSWithdrawReservedCancelField* pWithdrawReservedCancel,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryWithdrawReservedApply(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSRspWithdrawReservedApplyField* pRspWithdrawReservedApply,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspOptionSelfCloseInsert(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSInputOptionSelfCloseField* pInputOptionSelfClose,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  /// <summary>
  /// A pushed self-close notification, without request id or last flag.
  /// </summary>
  internal static unsafe void KSVocSpi_OnRtnOptionSelfClose(KingstarAPI.CKSVocSpi* t, KingstarAPI.CKSOptionSelfCloseField* pOptionSelfClose)
  {
  }

  internal static unsafe void KSVocSpi_OnRspOptionSelfCloseAction(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSOptionSelfCloseActionField* pOptionSelfCloseAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryOptionSelfClose(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSOptionSelfCloseField* pOptionSelfClose,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryCombInstrumentMarginRule(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSCombInstrumentMarginRuleField* pCombInstrumentMarginRuleField,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryCombInstrumentName(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSCombInstrumentNameField* pCombInstrumentNameField,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryCombInstrumentMarginRate(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSCombInstrumentMarginRateField* pCombInstrumentMarginRateField,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspEncryptionTest(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSEncryptionTestField* pEncryptionTest,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspExchangeApply(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSInputExchangeApplyField* pInputExchangeApply,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryExchangeApply(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSRspQryExchangeApplyField* pQryExchangeApply,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void KSVocSpi_OnRspQryExchangeCredit(
    KingstarAPI.CKSVocSpi* t,
    KingstarAPI.CKSRspQryExchangeCreditField* pQryExchangeCredit,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  /// <summary>
  /// The ThostTraderSpi_ handlers down to ThostTraderSpi_OnRtnExecCombineOrder take a
  /// CThostFtdcTraderSpi pointer and have empty bodies. The TraderSpi_ methods below take a
  /// Native.CTraderSpi pointer and forward to the trader adapter.
  /// </summary>
  internal static unsafe void ThostTraderSpi_OnFrontConnected(KingstarAPI.CThostFtdcTraderSpi* t)
  {
  }

  internal static unsafe void ThostTraderSpi_OnFrontDisconnected(KingstarAPI.CThostFtdcTraderSpi* t, int nReason)
  {
  }

  internal static unsafe void ThostTraderSpi_OnHeartBeatWarning(KingstarAPI.CThostFtdcTraderSpi* t, int nTimeLapse)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspAuthenticate(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspAuthenticateField* pRspAuthenticateField,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspUserLogin(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspUserLoginField* pRspUserLogin,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspUserLogout(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcUserLogoutField* pUserLogout,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspUserPasswordUpdate(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcUserPasswordUpdateField* pUserPasswordUpdate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspTradingAccountPasswordUpdate(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcTradingAccountPasswordUpdateField* pTradingAccountPasswordUpdate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspOrderInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputOrderField* pInputOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspParkedOrderInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcParkedOrderField* pParkedOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspParkedOrderAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcParkedOrderActionField* pParkedOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspOrderAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputOrderActionField* pInputOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQueryMaxOrderVolume(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcQueryMaxOrderVolumeField* pQueryMaxOrderVolume,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspSettlementInfoConfirm(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcSettlementInfoConfirmField* pSettlementInfoConfirm,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspRemoveParkedOrder(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRemoveParkedOrderField* pRemoveParkedOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspRemoveParkedOrderAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRemoveParkedOrderActionField* pRemoveParkedOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspExecOrderInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputExecOrderField* pInputExecOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspExecOrderAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputExecOrderActionField* pInputExecOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspForQuoteInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputForQuoteField* pInputForQuote,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQuoteInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputQuoteField* pInputQuote,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQuoteAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputQuoteActionField* pInputQuoteAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspOptionSelfCloseInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputOptionSelfCloseField* pInputOptionSelfClose,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspOptionSelfCloseAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputOptionSelfCloseActionField* pInputOptionSelfCloseAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspLockInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputLockField* pInputLock,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspCombActionInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputCombActionField* pInputCombAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryOrder(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcOrderField* pOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryTrade(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcTradeField* pTrade,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryInvestorPosition(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInvestorPositionField* pInvestorPosition,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryTradingAccount(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcTradingAccountField* pTradingAccount,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryInvestor(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInvestorField* pInvestor,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryTradingCode(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcTradingCodeField* pTradingCode,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryInstrumentMarginRate(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInstrumentMarginRateField* pInstrumentMarginRate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryInstrumentCommissionRate(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInstrumentCommissionRateField* pInstrumentCommissionRate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryExchange(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcExchangeField* pExchange,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryProduct(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcProductField* pProduct,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryInstrument(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInstrumentField* pInstrument,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryDepthMarketData(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcDepthMarketDataField* pDepthMarketData,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQrySettlementInfo(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcSettlementInfoField* pSettlementInfo,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryTransferBank(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcTransferBankField* pTransferBank,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryInvestorPositionDetail(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInvestorPositionDetailField* pInvestorPositionDetail,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryNotice(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcNoticeField* pNotice,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQrySettlementInfoConfirm(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcSettlementInfoConfirmField* pSettlementInfoConfirm,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryInvestorPositionCombineDetail(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInvestorPositionCombineDetailField* pInvestorPositionCombineDetail,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryCFMMCTradingAccountKey(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcCFMMCTradingAccountKeyField* pCFMMCTradingAccountKey,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryEWarrantOffset(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcEWarrantOffsetField* pEWarrantOffset,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryInvestorProductGroupMargin(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInvestorProductGroupMarginField* pInvestorProductGroupMargin,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryExchangeMarginRate(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcExchangeMarginRateField* pExchangeMarginRate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryExchangeMarginRateAdjust(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcExchangeMarginRateAdjustField* pExchangeMarginRateAdjust,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryExchangeRate(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcExchangeRateField* pExchangeRate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQrySecAgentACIDMap(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcSecAgentACIDMapField* pSecAgentACIDMap,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryProductExchRate(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcProductExchRateField* pProductExchRate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryProductGroup(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcProductGroupField* pProductGroup,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryInstrumentOrderCommRate(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInstrumentOrderCommRateField* pInstrumentOrderCommRate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryOptionInstrTradeCost(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcOptionInstrTradeCostField* pOptionInstrTradeCost,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryOptionInstrCommRate(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcOptionInstrCommRateField* pOptionInstrCommRate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryExecOrder(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcExecOrderField* pExecOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryForQuote(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcForQuoteField* pForQuote,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryQuote(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcQuoteField* pQuote,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryOptionSelfClose(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcOptionSelfCloseField* pOptionSelfClose,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryLock(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcLockField* pLock,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryLockPosition(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcLockPositionField* pLockPosition,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryCombInstrumentGuard(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcCombInstrumentGuardField* pCombInstrumentGuard,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryCombAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcCombActionField* pCombAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryTransferSerial(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcTransferSerialField* pTransferSerial,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryAccountregister(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcAccountregisterField* pAccountregister,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  /// <summary>
  /// The error reply has no data pointer, only pRspInfo, nRequestID and bIsLast.
  /// </summary>
  internal static unsafe void ThostTraderSpi_OnRspError(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  /// <summary>
  /// The OnRtn pushes from here receive the changed order or trade alone, without response info.
  /// </summary>
  internal static unsafe void ThostTraderSpi_OnRtnOrder(KingstarAPI.CThostFtdcTraderSpi* t, KingstarAPI.CThostFtdcOrderField* pOrder)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnTrade(KingstarAPI.CThostFtdcTraderSpi* t, KingstarAPI.CThostFtdcTradeField* pTrade)
  {
  }

  /// <summary>
  /// The OnErrRtn callbacks pair the rejected input with pRspInfo but carry no request id or last
  /// flag.
  /// </summary>
  internal static unsafe void ThostTraderSpi_OnErrRtnOrderInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputOrderField* pInputOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnOrderAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcOrderActionField* pOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnInstrumentStatus(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInstrumentStatusField* pInstrumentStatus)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnTradingNotice(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcTradingNoticeInfoField* pTradingNoticeInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnErrorConditionalOrder(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcErrorConditionalOrderField* pErrorConditionalOrder)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnExecOrder(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcExecOrderField* pExecOrder)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnExecOrderInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputExecOrderField* pInputExecOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnExecOrderAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcExecOrderActionField* pExecOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnForQuoteInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputForQuoteField* pInputForQuote,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnQuote(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcQuoteField* pQuote)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnQuoteInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputQuoteField* pInputQuote,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnQuoteAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcQuoteActionField* pQuoteAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnForQuoteRsp(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcForQuoteRspField* pForQuoteRsp)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnCFMMCTradingAccountToken(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcCFMMCTradingAccountTokenField* pCFMMCTradingAccountToken)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnOptionSelfClose(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcOptionSelfCloseField* pOptionSelfClose)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnOptionSelfCloseInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputOptionSelfCloseField* pInputOptionSelfClose,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnOptionSelfCloseAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcOptionSelfCloseActionField* pOptionSelfCloseAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnLock(KingstarAPI.CThostFtdcTraderSpi* t, KingstarAPI.CThostFtdcLockField* pLock)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnLockInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputLockField* pInputLock,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnCombAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcCombActionField* pCombAction)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnCombActionInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputCombActionField* pInputCombAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryContractBank(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcContractBankField* pContractBank,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryParkedOrder(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcParkedOrderField* pParkedOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryParkedOrderAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcParkedOrderActionField* pParkedOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryTradingNotice(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcTradingNoticeField* pTradingNotice,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryBrokerTradingParams(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcBrokerTradingParamsField* pBrokerTradingParams,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryBrokerTradingAlgos(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcBrokerTradingAlgosField* pBrokerTradingAlgos,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQueryCFMMCTradingAccountToken(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcQueryCFMMCTradingAccountTokenField* pQueryCFMMCTradingAccountToken,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  /// <summary>
  /// The bank-transfer and repeal notifications down to the account-change ones take a single data
  /// pointer each.
  /// </summary>
  internal static unsafe void ThostTraderSpi_OnRtnFromBankToFutureByBank(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspTransferField* pRspTransfer)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnFromFutureToBankByBank(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspTransferField* pRspTransfer)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnRepealFromBankToFutureByBank(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspRepealField* pRspRepeal)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnRepealFromFutureToBankByBank(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspRepealField* pRspRepeal)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnFromBankToFutureByFuture(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspTransferField* pRspTransfer)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnFromFutureToBankByFuture(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspTransferField* pRspTransfer)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnRepealFromBankToFutureByFutureManual(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspRepealField* pRspRepeal)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnRepealFromFutureToBankByFutureManual(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspRepealField* pRspRepeal)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnQueryBankBalanceByFuture(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcNotifyQueryAccountField* pNotifyQueryAccount)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnBankToFutureByFuture(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcReqTransferField* pReqTransfer,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnFutureToBankByFuture(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcReqTransferField* pReqTransfer,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnRepealBankToFutureByFutureManual(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcReqRepealField* pReqRepeal,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnRepealFutureToBankByFutureManual(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcReqRepealField* pReqRepeal,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnQueryBankBalanceByFuture(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcReqQueryAccountField* pReqQueryAccount,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnRepealFromBankToFutureByFuture(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspRepealField* pRspRepeal)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnRepealFromFutureToBankByFuture(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcRspRepealField* pRspRepeal)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspFromBankToFutureByFuture(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcReqTransferField* pReqTransfer,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspFromFutureToBankByFuture(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcReqTransferField* pReqTransfer,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQueryBankAccountMoneyByFuture(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcReqQueryAccountField* pReqQueryAccount,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnOpenAccountByBank(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcOpenAccountField* pOpenAccount)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnCancelAccountByBank(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcCancelAccountField* pCancelAccount)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnChangeAccountByBank(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcChangeAccountField* pChangeAccount)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspExecCombineOrderInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputExecCombineOrderField* pInputExecCombineOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspExecCombineOrderAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputExecCombineOrderActionField* pInputExecCombineOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRspQryExecCombineOrder(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcExecCombineOrderField* pExecCombineOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnExecCombineOrderAction(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcExecCombineOrderActionField* pExecCombineOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnErrRtnExecCombineOrderInsert(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcInputExecCombineOrderField* pInputExecCombineOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
  }

  internal static unsafe void ThostTraderSpi_OnRtnExecCombineOrder(
    KingstarAPI.CThostFtdcTraderSpi* t,
    KingstarAPI.CThostFtdcExecCombineOrderField* pExecCombineOrder)
  {
  }

  /// <summary>
  /// Raises the trader adapter's connected event. The trader spi's handle slot sits 8 bytes past t,
  /// unlike the 4-byte offset of the cos and market-data spi objects.
  /// </summary>
  internal static unsafe void TraderSpi_OnFrontConnected(Native.CTraderSpi* t)
  {
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnFrontConnected();
  }

  /// <summary>
  /// nReason is passed to the adapter unchanged.
  /// </summary>
  internal static unsafe void TraderSpi_OnFrontDisconnected(Native.CTraderSpi* t, int nReason)
  {
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnFrontDisconnected(nReason);
  }

  /// <summary>
  /// nTimeLapse is passed to the adapter unchanged.
  /// </summary>
  internal static unsafe void TraderSpi_OnHeartBeatWarning(Native.CTraderSpi* t, int nTimeLapse)
  {
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnHeartBeatWarning(nTimeLapse);
  }

  /// <summary>
  /// Forwards an authentication reply. Like the other TraderSpi_ reply handlers, it copies the data
  /// struct into a local first and then copies pRspInfo while building the call.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspAuthenticate(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcRspAuthenticateField* pRspAuthenticateField,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcRspAuthenticateField managed = Module1.ToManaged(pRspAuthenticateField);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspAuthenticate(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a trader login reply. It uses the same ToManaged overload as MdSpi_OnRspUserLogin and
  /// differs only in the adapter type and slot offset.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspUserLogin(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcRspUserLoginField* pRspUserLogin,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcRspUserLoginField managed = Module1.ToManaged(pRspUserLogin);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspUserLogin(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a logout reply. Both structs are converted inside the call's argument list, after the
  /// adapter lookup.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspUserLogout(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcUserLogoutField* pUserLogout,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspUserLogout(Module1.ToManaged(pUserLogout), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a user password-update reply with the usual copy-then-raise order.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspUserPasswordUpdate(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcUserPasswordUpdateField* pUserPasswordUpdate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcUserPasswordUpdateField managed = Module1.ToManaged(pUserPasswordUpdate);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspUserPasswordUpdate(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a trading-account password-update reply.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspTradingAccountPasswordUpdate(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcTradingAccountPasswordUpdateField* pTradingAccountPasswordUpdate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcTradingAccountPasswordUpdateField managed = Module1.ToManaged(pTradingAccountPasswordUpdate);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspTradingAccountPasswordUpdate(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards an order-insert reply. The data is the input order struct, converted by the same
  /// overload that TraderSpi_OnErrRtnOrderInsert uses.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspOrderInsert(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInputOrderField* pInputOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcInputOrderField managed = Module1.ToManaged(pInputOrder);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspOrderInsert(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a parked-order insert reply. The parked-order overload is shared with the
  /// parked-order query reply.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspParkedOrderInsert(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcParkedOrderField* pParkedOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcParkedOrderField managed = Module1.ToManaged(pParkedOrder);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspParkedOrderInsert(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a parked-order action reply.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspParkedOrderAction(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcParkedOrderActionField* pParkedOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcParkedOrderActionField managed = Module1.ToManaged(pParkedOrderAction);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspParkedOrderAction(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards an order-action reply using the input-order-action overload.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspOrderAction(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInputOrderActionField* pInputOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcInputOrderActionField managed = Module1.ToManaged(pInputOrderAction);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspOrderAction(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a maximum-order-volume reply. Its struct type has ToNative and ToManaged overloads,
  /// so the same layout is used for both the request and the reply.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQueryMaxOrderVolume(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcQueryMaxOrderVolumeField* pQueryMaxOrderVolume,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcQueryMaxOrderVolumeField managed = Module1.ToManaged(pQueryMaxOrderVolume);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQueryMaxOrderVolume(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a settlement-confirm reply. Its struct type is shared with the settlement-confirm
  /// query reply.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspSettlementInfoConfirm(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcSettlementInfoConfirmField* pSettlementInfoConfirm,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcSettlementInfoConfirmField managed = Module1.ToManaged(pSettlementInfoConfirm);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspSettlementInfoConfirm(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a remove-parked-order reply.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspRemoveParkedOrder(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcRemoveParkedOrderField* pRemoveParkedOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcRemoveParkedOrderField managed = Module1.ToManaged(pRemoveParkedOrder);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspRemoveParkedOrder(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a remove-parked-order-action reply.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspRemoveParkedOrderAction(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcRemoveParkedOrderActionField* pRemoveParkedOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcRemoveParkedOrderActionField managed = Module1.ToManaged(pRemoveParkedOrderAction);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspRemoveParkedOrderAction(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards one row of an order query. A row pointer of null follows the ToManaged null rule.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryOrder(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcOrderField* pOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcOrderField managed = Module1.ToManaged(pOrder);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryOrder(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards one row of a trade query.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryTrade(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcTradeField* pTrade,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcTradeField managed = Module1.ToManaged(pTrade);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryTrade(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards one row of a position query.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryInvestorPosition(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInvestorPositionField* pInvestorPosition,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcInvestorPositionField managed = Module1.ToManaged(pInvestorPosition);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryInvestorPosition(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a trading-account query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryTradingAccount(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcTradingAccountField* pTradingAccount,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcTradingAccountField managed = Module1.ToManaged(pTradingAccount);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryTradingAccount(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards an investor query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryInvestor(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInvestorField* pInvestor,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcInvestorField managed = Module1.ToManaged(pInvestor);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryInvestor(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a trading-code query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryTradingCode(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcTradingCodeField* pTradingCode,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcTradingCodeField managed = Module1.ToManaged(pTradingCode);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryTradingCode(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards an instrument margin-rate query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryInstrumentMarginRate(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInstrumentMarginRateField* pInstrumentMarginRate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcInstrumentMarginRateField managed = Module1.ToManaged(pInstrumentMarginRate);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryInstrumentMarginRate(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards an instrument commission-rate query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryInstrumentCommissionRate(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInstrumentCommissionRateField* pInstrumentCommissionRate,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcInstrumentCommissionRateField managed = Module1.ToManaged(pInstrumentCommissionRate);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryInstrumentCommissionRate(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards an exchange query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryExchange(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcExchangeField* pExchange,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcExchangeField managed = Module1.ToManaged(pExchange);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryExchange(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards an instrument query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryInstrument(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInstrumentField* pInstrument,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcInstrumentField managed = Module1.ToManaged(pInstrument);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryInstrument(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a depth-market-data query row. It uses the ToManaged overload, whereas
  /// MdSpi_OnRtnDepthMarketData copies inline; both produce ThostFtdcDepthMarketDataField.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryDepthMarketData(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcDepthMarketDataField* pDepthMarketData,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcDepthMarketDataField managed = Module1.ToManaged(pDepthMarketData);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryDepthMarketData(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a settlement-info query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQrySettlementInfo(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcSettlementInfoField* pSettlementInfo,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcSettlementInfoField managed = Module1.ToManaged(pSettlementInfo);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQrySettlementInfo(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a transfer-bank query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryTransferBank(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcTransferBankField* pTransferBank,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcTransferBankField managed = Module1.ToManaged(pTransferBank);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryTransferBank(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a position-detail query row. The same overload also serves
  /// TraderSpi_OnRspQryInvestorOpenPosition.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryInvestorPositionDetail(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInvestorPositionDetailField* pInvestorPositionDetail,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcInvestorPositionDetailField managed = Module1.ToManaged(pInvestorPositionDetail);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryInvestorPositionDetail(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a notice query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryNotice(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcNoticeField* pNotice,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcNoticeField managed = Module1.ToManaged(pNotice);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryNotice(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a settlement-confirm query reply, using the same struct and overload as
  /// TraderSpi_OnRspSettlementInfoConfirm.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQrySettlementInfoConfirm(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcSettlementInfoConfirmField* pSettlementInfoConfirm,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcSettlementInfoConfirmField managed = Module1.ToManaged(pSettlementInfoConfirm);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQrySettlementInfoConfirm(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a combined position-detail query row. The overload is shared with
  /// TraderSpi_OnRspQryInvestorOpenCombinePosition.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryInvestorPositionCombineDetail(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInvestorPositionCombineDetailField* pInvestorPositionCombineDetail,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcInvestorPositionCombineDetailField managed = Module1.ToManaged(pInvestorPositionCombineDetail);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryInvestorPositionCombineDetail(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a trading-account-key query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryCFMMCTradingAccountKey(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcCFMMCTradingAccountKeyField* pCFMMCTradingAccountKey,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcCFMMCTradingAccountKeyField managed = Module1.ToManaged(pCFMMCTradingAccountKey);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryCFMMCTradingAccountKey(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a warrant-offset query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryEWarrantOffset(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcEWarrantOffsetField* pEWarrantOffset,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcEWarrantOffsetField managed = Module1.ToManaged(pEWarrantOffset);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryEWarrantOffset(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a transfer-serial query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryTransferSerial(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcTransferSerialField* pTransferSerial,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcTransferSerialField managed = Module1.ToManaged(pTransferSerial);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryTransferSerial(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards an account-register query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryAccountregister(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcAccountregisterField* pAccountregister,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcAccountregisterField managed = Module1.ToManaged(pAccountregister);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryAccountregister(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards an error reply. Only pRspInfo is converted.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspError(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspError(Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a pushed order update through the one-argument raise_OnRtnOrder.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnOrder(Native.CTraderSpi* t, KingstarAPI.CThostFtdcOrderField* pOrder)
  {
    PRITANIA.ThostFtdcOrderField managed = Module1.ToManaged(pOrder);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnOrder(managed);
  }

  /// <summary>
  /// Forwards a pushed trade through the one-argument raise_OnRtnTrade.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnTrade(Native.CTraderSpi* t, KingstarAPI.CThostFtdcTradeField* pTrade)
  {
    PRITANIA.ThostFtdcTradeField managed = Module1.ToManaged(pTrade);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnTrade(managed);
  }

  /// <summary>
  /// Forwards a rejected order insert. The input order and pRspInfo go to the adapter, with no
  /// request id.
  /// </summary>
  internal static unsafe void TraderSpi_OnErrRtnOrderInsert(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInputOrderField* pInputOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
    PRITANIA.ThostFtdcInputOrderField managed = Module1.ToManaged(pInputOrder);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnErrRtnOrderInsert(managed, Module1.ToManaged(pRspInfo));
  }

  /// <summary>
  /// Forwards a rejected order action.
  /// </summary>
  internal static unsafe void TraderSpi_OnErrRtnOrderAction(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcOrderActionField* pOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
    PRITANIA.ThostFtdcOrderActionField managed = Module1.ToManaged(pOrderAction);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnErrRtnOrderAction(managed, Module1.ToManaged(pRspInfo));
  }

  /// <summary>
  /// Forwards a pushed instrument status.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnInstrumentStatus(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInstrumentStatusField* pInstrumentStatus)
  {
    PRITANIA.ThostFtdcInstrumentStatusField managed = Module1.ToManaged(pInstrumentStatus);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnInstrumentStatus(managed);
  }

  /// <summary>
  /// Forwards a pushed trading notice.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnTradingNotice(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcTradingNoticeInfoField* pTradingNoticeInfo)
  {
    PRITANIA.ThostFtdcTradingNoticeInfoField managed = Module1.ToManaged(pTradingNoticeInfo);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnTradingNotice(managed);
  }

  /// <summary>
  /// Forwards a pushed conditional-order error.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnErrorConditionalOrder(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcErrorConditionalOrderField* pErrorConditionalOrder)
  {
    PRITANIA.ThostFtdcErrorConditionalOrderField managed = Module1.ToManaged(pErrorConditionalOrder);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnErrorConditionalOrder(managed);
  }

  /// <summary>
  /// Forwards a contract-bank query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryContractBank(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcContractBankField* pContractBank,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcContractBankField managed = Module1.ToManaged(pContractBank);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryContractBank(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a parked-order query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryParkedOrder(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcParkedOrderField* pParkedOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcParkedOrderField managed = Module1.ToManaged(pParkedOrder);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryParkedOrder(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a parked-order-action query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryParkedOrderAction(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcParkedOrderActionField* pParkedOrderAction,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcParkedOrderActionField managed = Module1.ToManaged(pParkedOrderAction);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryParkedOrderAction(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a trading-notice query row. Its type differs from the pushed notice-info type handled
  /// by TraderSpi_OnRtnTradingNotice.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryTradingNotice(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcTradingNoticeField* pTradingNotice,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcTradingNoticeField managed = Module1.ToManaged(pTradingNotice);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryTradingNotice(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a broker trading-parameters query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryBrokerTradingParams(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcBrokerTradingParamsField* pBrokerTradingParams,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcBrokerTradingParamsField managed = Module1.ToManaged(pBrokerTradingParams);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryBrokerTradingParams(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a broker trading-algorithms query row.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryBrokerTradingAlgos(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcBrokerTradingAlgosField* pBrokerTradingAlgos,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcBrokerTradingAlgosField managed = Module1.ToManaged(pBrokerTradingAlgos);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQryBrokerTradingAlgos(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a bank-initiated transfer into the futures account. The transfer overload is shared
  /// by the four transfer notifications.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnFromBankToFutureByBank(Native.CTraderSpi* t, KingstarAPI.CThostFtdcRspTransferField* pRspTransfer)
  {
    PRITANIA.ThostFtdcRspTransferField managed = Module1.ToManaged(pRspTransfer);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnFromBankToFutureByBank(managed);
  }

  /// <summary>
  /// Forwards a bank-initiated transfer out to the bank.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnFromFutureToBankByBank(Native.CTraderSpi* t, KingstarAPI.CThostFtdcRspTransferField* pRspTransfer)
  {
    PRITANIA.ThostFtdcRspTransferField managed = Module1.ToManaged(pRspTransfer);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnFromFutureToBankByBank(managed);
  }

  /// <summary>
  /// Forwards a bank-initiated repeal. The repeal overload is shared by the six repeal
  /// notifications.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnRepealFromBankToFutureByBank(Native.CTraderSpi* t, KingstarAPI.CThostFtdcRspRepealField* pRspRepeal)
  {
    PRITANIA.ThostFtdcRspRepealField managed = Module1.ToManaged(pRspRepeal);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnRepealFromBankToFutureByBank(managed);
  }

  /// <summary>
  /// Forwards the opposite-direction bank-initiated repeal.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnRepealFromFutureToBankByBank(Native.CTraderSpi* t, KingstarAPI.CThostFtdcRspRepealField* pRspRepeal)
  {
    PRITANIA.ThostFtdcRspRepealField managed = Module1.ToManaged(pRspRepeal);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnRepealFromFutureToBankByBank(managed);
  }

  /// <summary>
  /// Forwards a transfer into futures that the futures side started.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnFromBankToFutureByFuture(Native.CTraderSpi* t, KingstarAPI.CThostFtdcRspTransferField* pRspTransfer)
  {
    PRITANIA.ThostFtdcRspTransferField managed = Module1.ToManaged(pRspTransfer);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnFromBankToFutureByFuture(managed);
  }

  /// <summary>
  /// Forwards a transfer to the bank that the futures side started.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnFromFutureToBankByFuture(Native.CTraderSpi* t, KingstarAPI.CThostFtdcRspTransferField* pRspTransfer)
  {
    PRITANIA.ThostFtdcRspTransferField managed = Module1.ToManaged(pRspTransfer);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnFromFutureToBankByFuture(managed);
  }

  /// <summary>
  /// Forwards a manual repeal notice.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnRepealFromBankToFutureByFutureManual(Native.CTraderSpi* t, KingstarAPI.CThostFtdcRspRepealField* pRspRepeal)
  {
    PRITANIA.ThostFtdcRspRepealField managed = Module1.ToManaged(pRspRepeal);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnRepealFromBankToFutureByFutureManual(managed);
  }

  /// <summary>
  /// Forwards the opposite-direction manual repeal notice.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnRepealFromFutureToBankByFutureManual(Native.CTraderSpi* t, KingstarAPI.CThostFtdcRspRepealField* pRspRepeal)
  {
    PRITANIA.ThostFtdcRspRepealField managed = Module1.ToManaged(pRspRepeal);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnRepealFromFutureToBankByFutureManual(managed);
  }

  /// <summary>
  /// Forwards a bank-balance query notification.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnQueryBankBalanceByFuture(Native.CTraderSpi* t, KingstarAPI.CThostFtdcNotifyQueryAccountField* pNotifyQueryAccount)
  {
    PRITANIA.ThostFtdcNotifyQueryAccountField managed = Module1.ToManaged(pNotifyQueryAccount);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnQueryBankBalanceByFuture(managed);
  }

  /// <summary>
  /// Forwards a rejected bank-to-futures transfer. The request struct is converted with the
  /// request-transfer overload, not the response-transfer one.
  /// </summary>
  internal static unsafe void TraderSpi_OnErrRtnBankToFutureByFuture(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcReqTransferField* pReqTransfer,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
    PRITANIA.ThostFtdcReqTransferField managed = Module1.ToManaged(pReqTransfer);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnErrRtnBankToFutureByFuture(managed, Module1.ToManaged(pRspInfo));
  }

  /// <summary>
  /// Forwards a rejected futures-to-bank transfer.
  /// </summary>
  internal static unsafe void TraderSpi_OnErrRtnFutureToBankByFuture(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcReqTransferField* pReqTransfer,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
    PRITANIA.ThostFtdcReqTransferField managed = Module1.ToManaged(pReqTransfer);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnErrRtnFutureToBankByFuture(managed, Module1.ToManaged(pRspInfo));
  }

  /// <summary>
  /// Forwards a rejected manual repeal.
  /// </summary>
  internal static unsafe void TraderSpi_OnErrRtnRepealBankToFutureByFutureManual(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcReqRepealField* pReqRepeal,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
    PRITANIA.ThostFtdcReqRepealField managed = Module1.ToManaged(pReqRepeal);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnErrRtnRepealBankToFutureByFutureManual(managed, Module1.ToManaged(pRspInfo));
  }

  /// <summary>
  /// Forwards the opposite-direction rejected manual repeal.
  /// </summary>
  internal static unsafe void TraderSpi_OnErrRtnRepealFutureToBankByFutureManual(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcReqRepealField* pReqRepeal,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
    PRITANIA.ThostFtdcReqRepealField managed = Module1.ToManaged(pReqRepeal);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnErrRtnRepealFutureToBankByFutureManual(managed, Module1.ToManaged(pRspInfo));
  }

  /// <summary>
  /// Forwards a rejected bank-balance query.
  /// </summary>
  internal static unsafe void TraderSpi_OnErrRtnQueryBankBalanceByFuture(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcReqQueryAccountField* pReqQueryAccount,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
    PRITANIA.ThostFtdcReqQueryAccountField managed = Module1.ToManaged(pReqQueryAccount);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnErrRtnQueryBankBalanceByFuture(managed, Module1.ToManaged(pRspInfo));
  }

  /// <summary>
  /// Forwards a repeal started by the futures side.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnRepealFromBankToFutureByFuture(Native.CTraderSpi* t, KingstarAPI.CThostFtdcRspRepealField* pRspRepeal)
  {
    PRITANIA.ThostFtdcRspRepealField managed = Module1.ToManaged(pRspRepeal);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnRepealFromBankToFutureByFuture(managed);
  }

  /// <summary>
  /// Forwards the opposite-direction repeal started by the futures side.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnRepealFromFutureToBankByFuture(Native.CTraderSpi* t, KingstarAPI.CThostFtdcRspRepealField* pRspRepeal)
  {
    PRITANIA.ThostFtdcRspRepealField managed = Module1.ToManaged(pRspRepeal);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnRepealFromFutureToBankByFuture(managed);
  }

  /// <summary>
  /// Forwards a transfer reply. It shares the request-transfer overload with the two error-return
  /// transfer callbacks.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspFromBankToFutureByFuture(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcReqTransferField* pReqTransfer,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcReqTransferField managed = Module1.ToManaged(pReqTransfer);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspFromBankToFutureByFuture(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards the opposite-direction transfer reply.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspFromFutureToBankByFuture(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcReqTransferField* pReqTransfer,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcReqTransferField managed = Module1.ToManaged(pReqTransfer);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspFromFutureToBankByFuture(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a bank-account balance reply using the request-query-account overload.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQueryBankAccountMoneyByFuture(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcReqQueryAccountField* pReqQueryAccount,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcReqQueryAccountField managed = Module1.ToManaged(pReqQueryAccount);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRspQueryBankAccountMoneyByFuture(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards an account-opened notice.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnOpenAccountByBank(Native.CTraderSpi* t, KingstarAPI.CThostFtdcOpenAccountField* pOpenAccount)
  {
    PRITANIA.ThostFtdcOpenAccountField managed = Module1.ToManaged(pOpenAccount);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnOpenAccountByBank(managed);
  }

  /// <summary>
  /// Forwards an account-cancelled notice.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnCancelAccountByBank(Native.CTraderSpi* t, KingstarAPI.CThostFtdcCancelAccountField* pCancelAccount)
  {
    PRITANIA.ThostFtdcCancelAccountField managed = Module1.ToManaged(pCancelAccount);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnCancelAccountByBank(managed);
  }

  /// <summary>
  /// Forwards an account-changed notice.
  /// </summary>
  internal static unsafe void TraderSpi_OnRtnChangeAccountByBank(Native.CTraderSpi* t, KingstarAPI.CThostFtdcChangeAccountField* pChangeAccount)
  {
    PRITANIA.ThostFtdcChangeAccountField managed = Module1.ToManaged(pChangeAccount);
    Module1.GetTraderAdapter((ea*) ((nint) t + 8)).raise_OnRtnChangeAccountByBank(managed);
  }

  /// <summary>
  /// Forwards an open-position row. It converts it with the position-detail overload also used for
  /// position-detail query replies.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryInvestorOpenPosition(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInvestorPositionDetailField* pInvestorPositionDetail,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetTraderAdapter((ea*) ((nint) t + 4)).raise_OnRspQryInvestorOpenPosition(Module1.ToManaged(pInvestorPositionDetail), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a combined open-position row using the combined position-detail overload.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryInvestorOpenCombinePosition(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcInvestorPositionCombineDetailField* pInvestorPositionCombineDetail,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    Module1.GetTraderAdapter((ea*) ((nint) t + 4)).raise_OnRspQryInvestorOpenCombinePosition(Module1.ToManaged(pInvestorPositionCombineDetail), Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a bulk-cancel reply.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspBulkCancelOrder(
    Native.CTraderSpi* t,
    KingstarAPI.CThostFtdcBulkCancelOrderField* pBulkCancelOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.ThostFtdcBulkCancelOrderField managed = Module1.ToManaged(pBulkCancelOrder);
    Module1.GetTraderAdapter((ea*) ((nint) t + 4)).raise_OnRspBulkCancelOrder(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Forwards a transfer-info reply. The parameter holds a CKSTransferInfoResultField whatever its
  /// name suggests, and it is converted to KSTransferInfoResultField.
  /// </summary>
  internal static unsafe void TraderSpi_OnRspQryTransferInfo(
    Native.CTraderSpi* t,
    KingstarAPI.CKSTransferInfoResultField* pBulkCancelOrder,
    KingstarAPI.CThostFtdcRspInfoField* pRspInfo,
    int nRequestID,
    [MarshalAs(UnmanagedType.U1)] bool bIsLast)
  {
    PRITANIA.KSTransferInfoResultField managed = Module1.ToManaged(pBulkCancelOrder);
    Module1.GetTraderAdapter((ea*) ((nint) t + 4)).raise_OnRspQryTransferInfo(managed, Module1.ToManaged(pRspInfo), nRequestID, bIsLast);
  }

  /// <summary>
  /// Deleting destructor for the native trader spi. It follows the same bit-0 rule and return value
  /// as MdSpi_Delete, releasing the handle found 8 bytes past t.
  /// </summary>
  internal static unsafe void* TraderSpi_Delete(Native.CTraderSpi* t, uint A_0)
  {
    Module1.FreeTraderAdapterRoot((ea*) ((nint) t + 8));
    if (((int) A_0 & 1) != 0)
      Module1.delete((void*) t);
    return (void*) t;
  }

  /// <summary>
  /// Releases only the trader adapter handle and leaves the object's memory alone.
  /// </summary>
  internal static unsafe void TraderSpi_Destruct(Native.CTraderSpi* t)
  {
    Module1.FreeTraderAdapterRoot((ea*) ((nint) t + 8));
  }

  /// <summary>
  /// Copies a transfer-info request into a native buffer, following the same StructureToPtr rule as
  /// the other ToNative overloads.
  /// </summary>
  internal static unsafe void ToNative(PRITANIA.KSTransferInfo @managed, KingstarAPI.CKSTransferInfo* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  /// <summary>
  /// The query-request overloads from here down to ThostFtdcQryOrderField each fill one native
  /// query struct before a request is sent.
  /// </summary>
  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryBrokerTradingAlgosField @managed,
    KingstarAPI.CThostFtdcQryBrokerTradingAlgosField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryBrokerTradingParamsField @managed,
    KingstarAPI.CThostFtdcQryBrokerTradingParamsField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryTradingNoticeField @managed,
    KingstarAPI.CThostFtdcQryTradingNoticeField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryParkedOrderActionField @managed,
    KingstarAPI.CThostFtdcQryParkedOrderActionField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryParkedOrderField @managed,
    KingstarAPI.CThostFtdcQryParkedOrderField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryContractBankField @managed,
    KingstarAPI.CThostFtdcQryContractBankField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryAccountregisterField @managed,
    KingstarAPI.CThostFtdcQryAccountregisterField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryTransferSerialField @managed,
    KingstarAPI.CThostFtdcQryTransferSerialField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryEWarrantOffsetField @managed,
    KingstarAPI.CThostFtdcQryEWarrantOffsetField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryCFMMCTradingAccountKeyField @managed,
    KingstarAPI.CThostFtdcQryCFMMCTradingAccountKeyField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryInvestorPositionCombineDetailField @managed,
    KingstarAPI.CThostFtdcQryInvestorPositionCombineDetailField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQrySettlementInfoConfirmField @managed,
    KingstarAPI.CThostFtdcQrySettlementInfoConfirmField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(PRITANIA.ThostFtdcQryNoticeField @managed, KingstarAPI.CThostFtdcQryNoticeField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryInvestorPositionDetailField @managed,
    KingstarAPI.CThostFtdcQryInvestorPositionDetailField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryTransferBankField @managed,
    KingstarAPI.CThostFtdcQryTransferBankField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQrySettlementInfoField @managed,
    KingstarAPI.CThostFtdcQrySettlementInfoField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryDepthMarketDataField @managed,
    KingstarAPI.CThostFtdcQryDepthMarketDataField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryInstrumentField @managed,
    KingstarAPI.CThostFtdcQryInstrumentField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(PRITANIA.ThostFtdcQryExchangeField @managed, KingstarAPI.CThostFtdcQryExchangeField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryInstrumentCommissionRateField @managed,
    KingstarAPI.CThostFtdcQryInstrumentCommissionRateField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryInstrumentMarginRateField @managed,
    KingstarAPI.CThostFtdcQryInstrumentMarginRateField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryTradingCodeField @managed,
    KingstarAPI.CThostFtdcQryTradingCodeField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(PRITANIA.ThostFtdcQryInvestorField @managed, KingstarAPI.CThostFtdcQryInvestorField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryTradingAccountField @managed,
    KingstarAPI.CThostFtdcQryTradingAccountField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQryInvestorPositionField @managed,
    KingstarAPI.CThostFtdcQryInvestorPositionField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(PRITANIA.ThostFtdcQryTradeField @managed, KingstarAPI.CThostFtdcQryTradeField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe void ToNative(PRITANIA.ThostFtdcQryOrderField @managed, KingstarAPI.CThostFtdcQryOrderField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  /// <summary>
  /// Copies an authentication request. The authentication reply comes back through the separate
  /// RspAuthenticate overload.
  /// </summary>
  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcReqAuthenticateField @managed,
    KingstarAPI.CThostFtdcReqAuthenticateField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  /// <summary>
  /// Converts a transfer-info reply for TraderSpi_OnRspQryTransferInfo.
  /// </summary>
  internal static unsafe PRITANIA.KSTransferInfoResultField ToManaged(
    KingstarAPI.CKSTransferInfoResultField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.KSTransferInfoResultField) Marshal.PtrToStructure(structure, typeof (PRITANIA.KSTransferInfoResultField));
  }

  internal static unsafe PRITANIA.ThostFtdcBulkCancelOrderField ToManaged(
    KingstarAPI.CThostFtdcBulkCancelOrderField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcBulkCancelOrderField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcBulkCancelOrderField));
  }

  internal static unsafe PRITANIA.ThostFtdcChangeAccountField ToManaged(
    KingstarAPI.CThostFtdcChangeAccountField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcChangeAccountField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcChangeAccountField));
  }

  internal static unsafe PRITANIA.ThostFtdcCancelAccountField ToManaged(KingstarAPI.CThostFtdcCancelAccountField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcCancelAccountField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcCancelAccountField));
  }

  internal static unsafe PRITANIA.ThostFtdcOpenAccountField ToManaged(KingstarAPI.CThostFtdcOpenAccountField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcOpenAccountField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcOpenAccountField));
  }

  /// <summary>
  /// The request-query-account type has both directions because it is sent as a request and also
  /// returned in replies and error notices.
  /// </summary>
  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcReqQueryAccountField @managed,
    KingstarAPI.CThostFtdcReqQueryAccountField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe PRITANIA.ThostFtdcReqQueryAccountField ToManaged(
    KingstarAPI.CThostFtdcReqQueryAccountField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcReqQueryAccountField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcReqQueryAccountField));
  }

  internal static unsafe PRITANIA.ThostFtdcReqRepealField ToManaged(KingstarAPI.CThostFtdcReqRepealField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcReqRepealField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcReqRepealField));
  }

  /// <summary>
  /// The request-transfer type likewise has both directions, for requests sent out and for the
  /// replies and errors that echo them.
  /// </summary>
  internal static unsafe void ToNative(PRITANIA.ThostFtdcReqTransferField @managed, KingstarAPI.CThostFtdcReqTransferField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe PRITANIA.ThostFtdcReqTransferField ToManaged(KingstarAPI.CThostFtdcReqTransferField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcReqTransferField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcReqTransferField));
  }

  internal static unsafe PRITANIA.ThostFtdcNotifyQueryAccountField ToManaged(
    KingstarAPI.CThostFtdcNotifyQueryAccountField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcNotifyQueryAccountField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcNotifyQueryAccountField));
  }

  /// <summary>
  /// Shared by all six repeal notification callbacks.
  /// </summary>
  internal static unsafe PRITANIA.ThostFtdcRspRepealField ToManaged(KingstarAPI.CThostFtdcRspRepealField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcRspRepealField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcRspRepealField));
  }

  /// <summary>
  /// Shared by the four transfer notification callbacks.
  /// </summary>
  internal static unsafe PRITANIA.ThostFtdcRspTransferField ToManaged(KingstarAPI.CThostFtdcRspTransferField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcRspTransferField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcRspTransferField));
  }

  internal static unsafe PRITANIA.ThostFtdcBrokerTradingAlgosField ToManaged(
    KingstarAPI.CThostFtdcBrokerTradingAlgosField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcBrokerTradingAlgosField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcBrokerTradingAlgosField));
  }

  internal static unsafe PRITANIA.ThostFtdcBrokerTradingParamsField ToManaged(
    KingstarAPI.CThostFtdcBrokerTradingParamsField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcBrokerTradingParamsField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcBrokerTradingParamsField));
  }

  internal static unsafe PRITANIA.ThostFtdcTradingNoticeField ToManaged(KingstarAPI.CThostFtdcTradingNoticeField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcTradingNoticeField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcTradingNoticeField));
  }

  internal static unsafe PRITANIA.ThostFtdcContractBankField ToManaged(KingstarAPI.CThostFtdcContractBankField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcContractBankField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcContractBankField));
  }

  internal static unsafe PRITANIA.ThostFtdcErrorConditionalOrderField ToManaged(
    KingstarAPI.CThostFtdcErrorConditionalOrderField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcErrorConditionalOrderField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcErrorConditionalOrderField));
  }

  internal static unsafe PRITANIA.ThostFtdcTradingNoticeInfoField ToManaged(
    KingstarAPI.CThostFtdcTradingNoticeInfoField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcTradingNoticeInfoField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcTradingNoticeInfoField));
  }

  internal static unsafe PRITANIA.ThostFtdcInstrumentStatusField ToManaged(
    KingstarAPI.CThostFtdcInstrumentStatusField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcInstrumentStatusField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcInstrumentStatusField));
  }

  internal static unsafe PRITANIA.ThostFtdcOrderActionField ToManaged(KingstarAPI.CThostFtdcOrderActionField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcOrderActionField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcOrderActionField));
  }

  internal static unsafe PRITANIA.ThostFtdcAccountregisterField ToManaged(
    KingstarAPI.CThostFtdcAccountregisterField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcAccountregisterField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcAccountregisterField));
  }

  internal static unsafe PRITANIA.ThostFtdcTransferSerialField ToManaged(
    KingstarAPI.CThostFtdcTransferSerialField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcTransferSerialField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcTransferSerialField));
  }

  internal static unsafe PRITANIA.ThostFtdcEWarrantOffsetField ToManaged(
    KingstarAPI.CThostFtdcEWarrantOffsetField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcEWarrantOffsetField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcEWarrantOffsetField));
  }

  internal static unsafe PRITANIA.ThostFtdcCFMMCTradingAccountKeyField ToManaged(
    KingstarAPI.CThostFtdcCFMMCTradingAccountKeyField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcCFMMCTradingAccountKeyField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcCFMMCTradingAccountKeyField));
  }

  internal static unsafe PRITANIA.ThostFtdcInvestorPositionCombineDetailField ToManaged(
    KingstarAPI.CThostFtdcInvestorPositionCombineDetailField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcInvestorPositionCombineDetailField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcInvestorPositionCombineDetailField));
  }

  internal static unsafe PRITANIA.ThostFtdcNoticeField ToManaged(KingstarAPI.CThostFtdcNoticeField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcNoticeField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcNoticeField));
  }

  internal static unsafe PRITANIA.ThostFtdcInvestorPositionDetailField ToManaged(
    KingstarAPI.CThostFtdcInvestorPositionDetailField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcInvestorPositionDetailField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcInvestorPositionDetailField));
  }

  internal static unsafe PRITANIA.ThostFtdcTransferBankField ToManaged(KingstarAPI.CThostFtdcTransferBankField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcTransferBankField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcTransferBankField));
  }

  internal static unsafe PRITANIA.ThostFtdcSettlementInfoField ToManaged(KingstarAPI.CThostFtdcSettlementInfoField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcSettlementInfoField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcSettlementInfoField));
  }

  internal static unsafe PRITANIA.ThostFtdcDepthMarketDataField ToManaged(
    KingstarAPI.CThostFtdcDepthMarketDataField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcDepthMarketDataField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcDepthMarketDataField));
  }

  internal static unsafe PRITANIA.ThostFtdcInstrumentField ToManaged(KingstarAPI.CThostFtdcInstrumentField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcInstrumentField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcInstrumentField));
  }

  internal static unsafe PRITANIA.ThostFtdcExchangeField ToManaged(KingstarAPI.CThostFtdcExchangeField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcExchangeField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcExchangeField));
  }

  internal static unsafe PRITANIA.ThostFtdcInstrumentCommissionRateField ToManaged(
    KingstarAPI.CThostFtdcInstrumentCommissionRateField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcInstrumentCommissionRateField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcInstrumentCommissionRateField));
  }

  internal static unsafe PRITANIA.ThostFtdcInstrumentMarginRateField ToManaged(
    KingstarAPI.CThostFtdcInstrumentMarginRateField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcInstrumentMarginRateField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcInstrumentMarginRateField));
  }

  internal static unsafe PRITANIA.ThostFtdcTradingCodeField ToManaged(KingstarAPI.CThostFtdcTradingCodeField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcTradingCodeField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcTradingCodeField));
  }

  internal static unsafe PRITANIA.ThostFtdcInvestorField ToManaged(KingstarAPI.CThostFtdcInvestorField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcInvestorField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcInvestorField));
  }

  internal static unsafe PRITANIA.ThostFtdcTradingAccountField ToManaged(KingstarAPI.CThostFtdcTradingAccountField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcTradingAccountField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcTradingAccountField));
  }

  internal static unsafe PRITANIA.ThostFtdcInvestorPositionField ToManaged(KingstarAPI.CThostFtdcInvestorPositionField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcInvestorPositionField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcInvestorPositionField));
  }

  internal static unsafe PRITANIA.ThostFtdcTradeField ToManaged(KingstarAPI.CThostFtdcTradeField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcTradeField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcTradeField));
  }

  internal static unsafe PRITANIA.ThostFtdcOrderField ToManaged(KingstarAPI.CThostFtdcOrderField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcOrderField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcOrderField));
  }

  /// <summary>
  /// From here on, request types that are also echoed in replies get a ToNative and a ToManaged
  /// overload next to each other, so one struct layout serves both directions.
  /// </summary>
  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcRemoveParkedOrderActionField @managed,
    KingstarAPI.CThostFtdcRemoveParkedOrderActionField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe PRITANIA.ThostFtdcRemoveParkedOrderActionField ToManaged(
    KingstarAPI.CThostFtdcRemoveParkedOrderActionField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcRemoveParkedOrderActionField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcRemoveParkedOrderActionField));
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcRemoveParkedOrderField @managed,
    KingstarAPI.CThostFtdcRemoveParkedOrderField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe PRITANIA.ThostFtdcRemoveParkedOrderField ToManaged(
    KingstarAPI.CThostFtdcRemoveParkedOrderField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcRemoveParkedOrderField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcRemoveParkedOrderField));
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcSettlementInfoConfirmField @managed,
    KingstarAPI.CThostFtdcSettlementInfoConfirmField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe PRITANIA.ThostFtdcSettlementInfoConfirmField ToManaged(
    KingstarAPI.CThostFtdcSettlementInfoConfirmField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcSettlementInfoConfirmField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcSettlementInfoConfirmField));
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcQueryMaxOrderVolumeField @managed,
    KingstarAPI.CThostFtdcQueryMaxOrderVolumeField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe PRITANIA.ThostFtdcQueryMaxOrderVolumeField ToManaged(
    KingstarAPI.CThostFtdcQueryMaxOrderVolumeField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcQueryMaxOrderVolumeField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcQueryMaxOrderVolumeField));
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcInputOrderActionField @managed,
    KingstarAPI.CThostFtdcInputOrderActionField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe PRITANIA.ThostFtdcInputOrderActionField ToManaged(
    KingstarAPI.CThostFtdcInputOrderActionField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcInputOrderActionField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcInputOrderActionField));
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcParkedOrderActionField @managed,
    KingstarAPI.CThostFtdcParkedOrderActionField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe PRITANIA.ThostFtdcParkedOrderActionField ToManaged(
    KingstarAPI.CThostFtdcParkedOrderActionField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcParkedOrderActionField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcParkedOrderActionField));
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcParkedOrderField @managed,
    KingstarAPI.CThostFtdcParkedOrderField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe PRITANIA.ThostFtdcParkedOrderField ToManaged(KingstarAPI.CThostFtdcParkedOrderField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcParkedOrderField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcParkedOrderField));
  }

  /// <summary>
  /// The input-order type serves the outgoing insert request, the insert reply and the insert error
  /// notice.
  /// </summary>
  internal static unsafe void ToNative(PRITANIA.ThostFtdcInputOrderField @managed, KingstarAPI.CThostFtdcInputOrderField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe PRITANIA.ThostFtdcInputOrderField ToManaged(KingstarAPI.CThostFtdcInputOrderField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcInputOrderField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcInputOrderField));
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcTradingAccountPasswordUpdateField @managed,
    KingstarAPI.CThostFtdcTradingAccountPasswordUpdateField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe PRITANIA.ThostFtdcTradingAccountPasswordUpdateField ToManaged(
    KingstarAPI.CThostFtdcTradingAccountPasswordUpdateField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcTradingAccountPasswordUpdateField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcTradingAccountPasswordUpdateField));
  }

  internal static unsafe void ToNative(
    PRITANIA.ThostFtdcUserPasswordUpdateField @managed,
    KingstarAPI.CThostFtdcUserPasswordUpdateField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    Marshal.StructureToPtr((object) @managed, structure, true);
  }

  internal static unsafe PRITANIA.ThostFtdcUserPasswordUpdateField ToManaged(
    KingstarAPI.CThostFtdcUserPasswordUpdateField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcUserPasswordUpdateField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcUserPasswordUpdateField));
  }

  /// <summary>
  /// Converts the authentication reply used by TraderSpi_OnRspAuthenticate.
  /// </summary>
  internal static unsafe PRITANIA.ThostFtdcRspAuthenticateField ToManaged(
    KingstarAPI.CThostFtdcRspAuthenticateField* pNative)
  {
    nint structure = new IntPtr((void*) pNative);
    return (PRITANIA.ThostFtdcRspAuthenticateField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcRspAuthenticateField));
  }

  /// <summary>
  /// Trader version of GetCosAdapter. It does the same 32-bit read, throws for a zeroed slot,
  /// returns null for an unset target, and casts to PRITANIATraderAdapter.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe PRITANIA.PRITANIATraderAdapter GetTraderAdapter(ea* t)
  {
    nint structure = new IntPtr(*(int*) t);
    GCHandle handle = (GCHandle) structure;
    return (PRITANIA.PRITANIATraderAdapter) handle.Target;
  }

  /// <summary>
  /// Replaces the target of the existing trader handle. AllocTraderAdapterRoot must have filled the
  /// slot first.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe ea* SetTraderAdapter(ea* @this, PRITANIA.PRITANIATraderAdapter t)
  {
    nint structure = new IntPtr(*(int*) @this);
    GCHandle handle = (GCHandle) structure;
    handle.Target = (object) t;
    return @this;
  }

  /// <summary>
  /// Frees the trader handle and zeroes the slot. TraderSpi_Delete and TraderSpi_Destruct both call
  /// it.
  /// </summary>
  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe void FreeTraderAdapterRoot(ea* t)
  {
    nint structure = new IntPtr(*(int*) t);
    GCHandle handle = (GCHandle) structure;
    handle.Free();
    *(int*) t = 0;
  }

  /// <summary>
  /// Creates the trader handle with a null target. SetTraderAdapter supplies the adapter before any
  /// TraderSpi_ callback can use it.
  /// </summary>
  [SecuritySafeCritical]
  [DebuggerStepThrough]
  internal static unsafe ea* AllocTraderAdapterRoot(ea* t)
  {
    IntPtr structure = (IntPtr) GCHandle.Alloc((object) null);
    *(int*) t = (int) structure.ToPointer();
    return t;
  }

  /// <summary>
  /// Fills a CAutoStrPtr. The first int receives the address of an ANSI copy of str from
  /// Marshal.StringToHGlobalAnsi, and the int 4 bytes further on receives that copy's length in
  /// bytes, up to its terminating zero. For "abc" the scan stops after three bytes, so the length
  /// is 3. A null str stores 0 as the address and leaves the length slot as it was.
  /// </summary>
  internal static unsafe Native.CAutoStrPtr* AutoStrPtr_Init(Native.CAutoStrPtr* t, string str)
  {
    if (str != null)
    {
      // The address is kept only as a 32-bit int in the first slot, and AutoStrPtr_Free reads it
      // back from there.
      sbyte* start = (sbyte*) Marshal.StringToHGlobalAnsi(str).ToPointer();
      *(int*) t = (int) start;
      sbyte* end = start;
      // The first byte is tested before the loop, so the do-while never steps past a terminator at
      // the very start and the length comes out 0 in that case.
      if (*start != (sbyte) 0)
      {
        do
          ++end;
        while (*end != (sbyte) 0);
      }
      // The pointer difference counts bytes of the ANSI copy, not UTF-16 characters of str. A
      // character that the ANSI code page encodes in two bytes therefore adds 2 to the length.
      int num = (int) (end - start);
      *(int*) ((nint) t + 4) = num;
    }
    else
      *(int*) t = 0;
    return t;
  }

  /// <summary>
  /// Frees the buffer whose address AutoStrPtr_Init stored. An address of 0, as written for a null
  /// string, is skipped.
  /// </summary>
  internal static unsafe void AutoStrPtr_Free(Native.CAutoStrPtr* t)
  {
    uint num = (uint) *(int*) t;
    if (num == 0U)
      return;
    nint structure = new IntPtr(num);
    Marshal.FreeHGlobal(structure);
  }

  /// <summary>
  /// Converts the response-info struct that almost every reply and error callback passes alongside
  /// its data. For a null pRspInfo, PtrToStructure returns null, and the cast then gives null for a
  /// class type or throws for a struct type.
  /// </summary>
  internal static unsafe PRITANIA.ThostFtdcRspInfoField ToManaged(KingstarAPI.CThostFtdcRspInfoField* pRspInfo)
  {
    nint structure = new IntPtr((void*) pRspInfo);
    return (PRITANIA.ThostFtdcRspInfoField) Marshal.PtrToStructure(structure, typeof (PRITANIA.ThostFtdcRspInfoField));
  }

  /// <summary>
  /// Wraps both exceptions in b.ModuleLoadExceptionHandlerException with a fixed message: the one
  /// that first stopped loading, and the one raised while handling it. Cleanup uses it when its own
  /// teardown throws, so neither failure is lost.
  /// </summary>
  internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
  {
    throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
  }

  /// <summary>
  /// Throws b.ModuleLoadException carrying only the message.
  /// </summary>
  internal static void ThrowModuleLoadException(string errorMessage)
  {
    throw new b.ModuleLoadException(errorMessage);
  }

  /// <summary>
  /// Throws b.ModuleLoadException with the message and the exception that caused it.
  /// LanguageSupport_Initialize uses this form.
  /// </summary>
  internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
  {
    throw new b.ModuleLoadException(errorMessage, innerException);
  }

  /// <summary>
  /// Adds handler to b.ModuleUninitializer._ModuleUninitializer. InitializeUninitializer registers
  /// DomainUnload this way.
  /// </summary>
  internal static void RegisterModuleUninitializer(EventHandler handler)
  {
    b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
  }

  /// <summary>
  /// Builds a System.Guid from a native GUID record by reading its fields at their standard
  /// offsets: a 32-bit value at 0, 16-bit values at 4 and 6, and single bytes at 8 through 15.
  /// Reading field by field keeps the first three fields as numbers, with no byte-array reordering.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe Guid FromGUID(_GUID* guid)
  {
    Guid guid1 = new Guid((uint) *(int*) guid, *(ushort*) ((nint) guid + 4), *(ushort*) ((nint) guid + 6), *(byte*) ((nint) guid + 8), *(byte*) ((nint) guid + 9), *(byte*) ((nint) guid + 10), *(byte*) ((nint) guid + 11), *(byte*) ((nint) guid + 12), *(byte*) ((nint) guid + 13), *(byte*) ((nint) guid + 14), *(byte*) ((nint) guid + 15));
    return guid1;
  }

  /// <summary>
  /// Returns true only when __scrt_native_dllmain_reason is greater than 1: stored values 0 and 1
  /// give false, and 2 or more give true.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool __scrt_is_safe_for_managed_code()
  {
    return Module1.__scrt_native_dllmain_reason > 1U;
  }

  /// <summary>
  /// Ignores cookie, keeps a boxed int.MaxValue alive through GC.KeepAlive and returns 0. Its
  /// shape, a void pointer in and an int out, matches UninitializeDefaultDomain.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe int DoNothing(void* cookie)
  {
    GC.KeepAlive((object) int.MaxValue);
    return 0;
  }

  /// <summary>
  /// Returns true in either of two cases: za() holds while hk is false, or zb() holds while hr is
  /// false and the native start-up state is 0. For example, with za() false, zb() true, hr false
  /// and state 0 it returns true; a state of 1 makes the second case false, and the result then
  /// depends only on the first.
  /// </summary>
  [SecuritySafeCritical]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsNativeInitializationNeeded()
  {
    return (Module1.za() && !Module1.hk) || (Module1.zb() && !Module1.hr && Module1.__scrt_current_native_startup_state == 0);
  }

  /// <summary>
  /// Returns hi unchanged.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsInitializedFlagSet()
  {
    return Module1.hi;
  }

  /// <summary>
  /// This and the Reset methods below each set one module flag back to its zero value with a plain
  /// store, without locking or Interlocked.
  /// </summary>
  internal static void ResetInitialized()
  {
    Module1.initialized = 0;
  }

  internal static void ResetUninitialized()
  {
    Module1.uninitialized = 0;
  }

  internal static void ResetIsDefaultDomain()
  {
    Module1.isDefaultDomain = false;
  }

  internal static void ResetInitializedPerAppDomain()
  {
    Module1.initializedPerAppDomain = 0;
  }

  internal static void ResetInitializedPerProcess()
  {
    Module1.initializedPerProcess = 0;
  }

  internal static void ResetInitializedVtables()
  {
    Module1.initializedVtables = 0;
  }

  internal static void ResetInitializedNative()
  {
    Module1.initializedNative = 0;
  }

  /// <summary>
  /// Stores the default-appdomain failure message in t's string root before calling ze. If a
  /// failure is then reported through GetStringRoot on t, it names this step rather than the
  /// generic load message.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe void InitializeDefaultAppDomain(b.LanguageSupport* t)
  {
    Module1.SetStringRoot((ej*) t, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
    Module1.ze();
  }

  /// <summary>
  /// Stores the unload-registration failure message, then registers DomainUnload, so a failure
  /// during registration is reported with this text.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe void InitializeUninitializer(b.LanguageSupport* t)
  {
    Module1.SetStringRoot((ej*) t, "The C++ module failed to load during registration for the unload events.\n");
    Module1.RegisterModuleUninitializer(new EventHandler(Module1.DomainUnload));
  }

  /// <summary>
  /// Runs _app_exit_callback. DomainUnload and Cleanup both call it after decrementing hl and
  /// before deciding on zv.
  /// </summary>
  [SecurityCritical]
  internal static void RunAppExitCallbacks()
  {
    Module1._app_exit_callback();
  }

  /// <summary>
  /// Shutdown path for the default domain. It runs _exit_callback, clears hk, and while ho is true
  /// also runs _cexit and resets the start-up state. Because ho is cleared in the same block, a
  /// second call skips _cexit. hr is cleared either way, and the result is always 0.
  /// </summary>
  [SecurityCritical]
  internal static unsafe int UninitializeDefaultDomain(void* cookie)
  {
    Module1._exit_callback();
    Module1.hk = false;
    if (Module1.ho)
    {
      Module1._cexit();
      Module1.__scrt_current_native_startup_state = 0;
      Module1.ho = false;
    }
    Module1.hr = false;
    return 0;
  }

  /// <summary>
  /// Unload handler registered through InitializeUninitializer. It returns at once if
  /// initialization was never recorded, or if an earlier call already won the exchange on
  /// uninitialized. Otherwise it decrements hl, always runs the app exit callbacks, and calls zv
  /// only if the decrement reached 0.
  /// </summary>
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [SecurityCritical]
  [PrePrepareMethod]
  internal static void DomainUnload(object A_0, EventArgs A_1)
  {
    if (Module1.initialized == 0)
      return;
    if (Interlocked.Exchange(ref Module1.uninitialized, 1) != 0)
      return;
    // The decrement result is captured before the callbacks run, so whether zv runs depends on hl
    // as it stood here. For example, 2 becomes 1 and zv is skipped; 1 becomes 0 and zv runs.
    int num = Interlocked.Decrement(ref Module1.hl) == 0 ? 1 : 0;
    Module1.RunAppExitCallbacks();
    if (num != 0)
      Module1.zv();
  }

  /// <summary>
  /// Teardown for a LanguageSupport_Initialize that failed after incrementing hl. It undoes that
  /// increment, runs the app exit callbacks, and calls zv only if hl reached 0, in the same order
  /// as DomainUnload.
  /// </summary>
  [DebuggerStepThrough]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [SecurityCritical]
  internal static unsafe void Cleanup(b.LanguageSupport* t, Exception innerException)
  {
    try
    {
      // The zero test uses the value returned by Interlocked.Decrement, so another thread changing
      // hl during the callbacks does not alter this decision.
      int num = Interlocked.Decrement(ref Module1.hl) == 0 ? 1 : 0;
      Module1.RunAppExitCallbacks();
      if (num == 0)
        return;
      Module1.zv();
    }
    catch (Exception ex)
    {
      // An exception from the teardown is rethrown together with innerException. The caller
      // therefore receives a nested load exception instead of the plain ModuleLoadException it was
      // about to throw.
      Module1.ThrowNestedModuleLoadException(innerException, ex);
    }
  }

  /// <summary>
  /// Allocates the string root at t with a null target. SetStringRoot fills it later, and
  /// LanguageSupport_Initialize relies on this having run first.
  /// </summary>
  [SecurityCritical]
  internal static unsafe b.LanguageSupport* LanguageSupport_Construct(b.LanguageSupport* t)
  {
    Module1.AllocStringRoot((ej*) t);
    return t;
  }

  /// <summary>
  /// Frees the string root and zeroes the slot. GetStringRoot or SetStringRoot on t after this
  /// throws.
  /// </summary>
  [SecurityCritical]
  internal static unsafe void LanguageSupport_Destruct(b.LanguageSupport* t)
  {
    Module1.FreeStringRoot((ej*) t);
  }

  /// <summary>
  /// Start-up driver. It records the generic failure message, increments hl, then runs zs(t). On
  /// any exception, it undoes the increment through Cleanup if the increment happened, then throws
  /// b.ModuleLoadException carrying the current message and the original exception.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal static unsafe void LanguageSupport_Initialize(b.LanguageSupport* t)
  {
    // flag records whether hl was incremented. The catch block calls Cleanup only then, so a
    // failure in SetStringRoot does not decrement a count that was never raised.
    bool flag = false;
    RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      Module1.SetStringRoot((ej*) t, "The C++ module failed to load.\n");
      // The increment and the flag assignment sit in the finally of an empty try inside a
      // constrained region. A thread abort cannot land between them, so they always change
      // together.
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
      }
      finally
      {
        Interlocked.Increment(ref Module1.hl);
        flag = true;
      }
      Module1.zs(t);
    }
    catch (Exception ex)
    {
      // Cleanup runs before the throw so that hl is restored. If Cleanup itself fails, its nested
      // exception is thrown instead of the one on the next line.
      if (flag)
        Module1.Cleanup(t, ex);
      // The message is read at failure time, so whichever SetStringRoot call ran last on t
      // supplies the text.
      Module1.ThrowModuleLoadException(Module1.GetStringRoot((ej*) t), ex);
    }
  }

  /// <summary>
  /// Reads the int at t as a GCHandle and returns its target as a string. The target is null until
  /// SetStringRoot runs, and reading a zeroed slot throws.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe string GetStringRoot(ej* t)
  {
    nint structure = new IntPtr(*(int*) t);
    GCHandle handle = (GCHandle) structure;
    return (string) handle.Target;
  }

  /// <summary>
  /// Replaces the string held by the existing handle. AllocStringRoot must have filled the slot.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe ej* SetStringRoot(ej* @this, string t)
  {
    nint structure = new IntPtr(*(int*) @this);
    GCHandle handle = (GCHandle) structure;
    handle.Target = (object) t;
    return @this;
  }

  /// <summary>
  /// Frees the string handle and zeroes the slot so that later use throws instead of reaching a
  /// freed handle.
  /// </summary>
  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe void FreeStringRoot(ej* t)
  {
    nint structure = new IntPtr(*(int*) t);
    GCHandle handle = (GCHandle) structure;
    handle.Free();
    *(int*) t = 0;
  }

  /// <summary>
  /// Creates the string handle with a null target and stores its 32-bit value at t.
  /// </summary>
  [SecuritySafeCritical]
  [DebuggerStepThrough]
  internal static unsafe ej* AllocStringRoot(ej* t)
  {
    IntPtr structure = (IntPtr) GCHandle.Alloc((object) null);
    *(int*) t = (int) structure.ToPointer();
    return t;
  }

  /// <summary>
  /// Returns the lock's GCHandle boxed as ValueType, or null while lockHandle is null, so callers
  /// must check for null and unbox to GCHandle.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe System.ValueType GetLockHandle()
  {
    if (Module1.lockHandle != null)
    {
      nint structure = new IntPtr(Module1.lockHandle);
      return (System.ValueType) GCHandle.FromIntPtr(structure);
    }
    return (System.ValueType) null;
  }

  /// <summary>
  /// Clears lockHandle before passing value to aah, so GetLockHandle returns null until lockHandle
  /// is set again.
  /// </summary>
  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe void SetLockObject(object value)
  {
    Module1.lockHandle = (void*) 0;
    Module1.aah(value);
  }

  /// <summary>
  /// The lock counts as initialized whenever aai() returns a non-null object, whatever lockHandle
  /// holds.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsLockInitialized()
  {
    return Module1.aai() != null;
  }

  /// <summary>
  /// The first reference creates a new lock object and restarts the count at 0 before the
  /// increment, so from an uninitialized state the count becomes 1. Later calls only add one and
  /// reuse the object.
  /// </summary>
  [DebuggerStepThrough]
  [SecurityCritical]
  internal static void AddLockReference()
  {
    if (!Module1.IsLockInitialized())
    {
      Module1.SetLockObject(new object());
      Module1.lockCount = 0;
    }
    Module1.lockCount = Module1.lockCount + 1;
  }

  /// <summary>
  /// Drops one reference and calls aaj when the count reaches 0. After two AddLockReference calls,
  /// aaj runs on the second ReleaseLockReference.
  /// </summary>
  [DebuggerStepThrough]
  [SecurityCritical]
  internal static void ReleaseLockReference()
  {
    Module1.lockCount = Module1.lockCount - 1;
    if (Module1.lockCount != 0)
      return;
    Module1.aaj();
  }

  /// <summary>
  /// Takes the Monitor on aai()'s object. Each EnterLock must be matched by ExitLock on the same
  /// thread, as Monitor requires.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static void EnterLock()
  {
    Monitor.Enter(Module1.aai());
  }

  /// <summary>
  /// Releases the Monitor on aai()'s object. Monitor.Exit throws SynchronizationLockException if
  /// the current thread does not hold it.
  /// </summary>
  [DebuggerStepThrough]
  [SecurityCritical]
  internal static void ExitLock()
  {
    Monitor.Exit(Module1.aai());
  }

  /// <summary>
  /// Enters the lock only when it exists and reports whether it did. The caller then knows whether
  /// a TryExitLock is owed, and no exception is thrown when the lock is missing.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TryEnterLock()
  {
    bool flag = false;
    if (Module1.IsLockInitialized())
    {
      Module1.EnterLock();
      flag = true;
    }
    return flag;
  }

  /// <summary>
  /// Exits the lock only when it exists and reports whether it did. _atexit_helper calls it from a
  /// finally block.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TryExitLock()
  {
    bool flag = false;
    if (Module1.IsLockInitialized())
    {
      Module1.ExitLock();
      flag = true;
    }
    return flag;
  }

  /// <summary>
  /// Adds a reference, creating the lock object on first use, then reports whether aai now returns
  /// an object.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool InitializeLock()
  {
    Module1.AddLockReference();
    return Module1.IsLockInitialized();
  }

  /// <summary>
  /// Drops the reference taken by InitializeLock.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static void UninitializeLock()
  {
    Module1.ReleaseLockReference();
  }

  /// <summary>
  /// Appends func to one exit list whose capacity, end pointer and begin pointer are passed by
  /// reference, in that order, with both pointers in encoded form. The buffer grows when it is
  /// full. It returns 0 when func was stored, and -1 when func is null, the lock does not exist, or
  /// even the smaller reallocation fails.
  /// </summary>
  [SecurityCritical]
  internal static unsafe int _atexit_helper(
    delegate*<void> func,
    uint* __pexit_list_size,
    delegate*<void>** __ponexitend_e,
    delegate*<void>** __ponexitbegin_e)
  {
    bool flag1 = true;
    delegate*<void> registered = null;
    // A null func is rejected before the lock is touched, so it never occupies a slot.
    if (func == null)
      return -1;
    // Nothing is read or written unless the lock was entered. The finally block below releases it
    // on every path out of the try.
    if (Module1.TryEnterLock() == flag1)
    {
      try
      {
        try
        {
          // Both pointers are decoded before use. Arithmetic on the stored values would operate on
          // encoded numbers rather than addresses.
          delegate*<void>* begin = (delegate*<void>*) Module1.DecodePointer((void*) *__ponexitbegin_e);
          delegate*<void>* end = (delegate*<void>*) Module1.DecodePointer((void*) *__ponexitend_e);
          // used is the byte span from begin to end. Shifted right by 2 it gives the number of
          // slots in use, because the code counts each slot as four bytes.
          int used = (int) ((nint) end - (nint) begin);
          // The buffer grows once the used slots reach capacity. With capacity 32 and 32 slots
          // used, 31 < 32 holds. A capacity of 0 makes size - 1 wrap to uint.MaxValue, so the test
          // never fires for it.
          if (*__pexit_list_size - 1U < (uint) used >> 2)
          {
            try
            {
              // oldSize is the capacity in bytes. The increment is the smaller of oldSize and
              // 2048, so the buffer doubles until it reaches 512 slots and then grows 2048 bytes
              // at a time; for 32 slots that is 128 + 128 = 256 bytes.
              uint oldSize = *__pexit_list_size * 4U;
              uint increment = oldSize < 2048U ? oldSize : 2048U;
              IntPtr grown = Marshal.ReAllocHGlobal(new IntPtr((void*) begin), new IntPtr((int) (oldSize + increment)));
              // end is rebuilt from the new base plus the saved byte offset, because
              // ReAllocHGlobal may have moved the block.
              end = (delegate*<void>*) ((nint) grown.ToPointer() + used);
              begin = (delegate*<void>*) grown.ToPointer();
              uint count = *__pexit_list_size;
              // Capacity grows by the smaller of 512 and the current count, which matches the byte
              // increment. 32 slots become 64 for 256 bytes, and 1000 slots become 1512 for 4000 +
              // 2048 = 6048 bytes.
              uint added = 512U < count ? 512U : count;
              *__pexit_list_size = count + added;
            }
            catch (OutOfMemoryException)
            {
              // If the larger request throws OutOfMemoryException, the original block is still in
              // place and a second request asks for only four more slots, 16 bytes. If this retry
              // also fails, the exception reaches the outer catch, the stored pointers stay as
              // they were, and the method returns -1.
              IntPtr grown = Marshal.ReAllocHGlobal(new IntPtr((void*) begin), new IntPtr((int) (*__pexit_list_size * 4U + 16U)));
              // end is shifted by the distance the block moved, keeping its offset from begin.
              end = (delegate*<void>*) ((nint) grown.ToPointer() - (nint) begin + (nint) end);
              begin = (delegate*<void>*) grown.ToPointer();
              *__pexit_list_size = *__pexit_list_size + 4U;
            }
          }
          *end = func;
          // func has just been written to the first free slot. end now moves one slot on, and both
          // pointers are encoded again and written back before the lock is released.
          ++end;
          // registered is set only after the store, so it is non-null exactly when func was added.
          // The check after the finally block uses it to choose between 0 and -1.
          registered = func;
          *__ponexitbegin_e = (delegate*<void>*) Module1.EncodePointer((void*) begin);
          *__ponexitend_e = (delegate*<void>*) Module1.EncodePointer((void*) end);
        }
        catch (OutOfMemoryException)
        {
        }
      }
      finally
      {
        // The lock is released whether the append succeeded, failed on memory, or threw something
        // else.
        Module1.TryExitLock();
      }
      if (registered != null)
        return 0;
    }
    return -1;
  }

  /// <summary>
  /// Sets up the list held in ib, ig and ic. When InitializeLock succeeds, it allocates 128 bytes,
  /// stores the same encoded address in ib and ig, sets ic to 32 (128 bytes at four per slot) and
  /// returns 1. Otherwise it returns 0 and leaves all three unchanged.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe int _initatexit_m()
  {
    bool flag1 = true;
    int num = 0;
    if (Module1.InitializeLock() == flag1)
    {
      void* pointer = Marshal.AllocHGlobal(128).ToPointer();
      Module1.ib = (delegate*<void>*) Module1.EncodePointer(pointer);
      Module1.ig = Module1.ib;
      Module1.ic = 32U;
      num = 1;
    }
    return num;
  }

  /// <summary>
  /// Sets up the app-domain list in the same way, with begin and end equal and 32 slots. It returns
  /// 1 even when InitializeLock reports failure, in which case the three fields keep their earlier
  /// values.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe int _initatexit_app_domain()
  {
    bool flag1 = true;
    if (Module1.InitializeLock() == flag1)
    {
      void* pointer = Marshal.AllocHGlobal(128).ToPointer();
      Module1.__onexitbegin_app_domain = (delegate*<void>*) Module1.EncodePointer(pointer);
      Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
      Module1.__exit_list_size_app_domain = 32U;
    }
    return 1;
  }

  /// <summary>
  /// Returns the handle of the module that defines b.ThisModule.
  /// </summary>
  [DebuggerStepThrough]
  internal static ModuleHandle GetThisModuleHandle()
  {
    return typeof (b.ThisModule).Module.ModuleHandle;
  }

  /// <summary>
  /// Treats the pointer value passed in as a metadata method token of this module and resolves it
  /// to a RuntimeMethodHandle. It then returns that method's entry address from GetFunctionPointer
  /// as a function pointer. Only the low 32 bits of the pointer are used, and they must form a
  /// valid token in this module.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
  {
    IntPtr functionPointer = Module1.GetThisModuleHandle().ResolveMethodHandle((int) (void*) methodToken).GetFunctionPointer();
    return (delegate*<void*>) functionPointer.ToPointer();
  }
}
