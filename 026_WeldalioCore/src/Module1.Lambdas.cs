/*
 * Reads and writes native objects laid out as 4-byte words, for Level2_service and markets_service
 * pointers, rank data packs, int vectors and the Level2Service quote and rank handler delegates.
 * Managed handler delegates are held through GCHandles: Alloc*Handle stores the handle value in
 * word 0, Get*Handler reads it back, and Free*Handle frees it and clears the word. Callable
 * wrappers keep an owner pointer in their first word and pass it, with the argument pack, to deb,
 * ded, def, cwz or cxb. Function-style objects keep an implementation pointer in word 9, and
 * service pointers keep the object in word 0 and a count word in word 1, which release paths pass
 * to bry when nonzero. An int vector keeps first, last and capacity-end pointers in words 0 to 2;
 * BuyIntVector fills them and TidyIntVector frees and clears them.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// Returns its argument unchanged. The same holds for each Forward*, Unfancy*, Move*Lambda and
    /// Move*LambdaValue member below: they only pass a pointer through and touch no memory.
    /// </summary>
    internal static unsafe aa.__l2.ny* ForwardFirstLambda(aa.__l2.ny* _Arg)
    {
        return _Arg;
    }

    internal static unsafe z.__l2.nz* ForwardSecondLambda(z.__l2.nz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe Weldalio.Native.iwencai_security_info_association_reply* UnfancyAssociationReply(Weldalio.Native.iwencai_security_info_association_reply* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe std.gr* UnfancyCallable(std.gr* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe void DestroyCallable(std.pf* deleter, std.gr* _Ptr)
    {
        // The deleter argument is not used; only the object, cast to std.ci, is handed to bqe.
        bqe((std.ci*)_Ptr);
    }

    /// <summary>
    /// Runs the same bqe teardown as DestroyCallable and then decides whether to free the block.
    /// </summary>
    internal static unsafe void* DeletingDestructorCallable(std.gr* self, uint flags)
    {
        bqe((std.ci*)self);
        // Only bit 0 of flags controls freeing. With flags 1 the 8-byte block is released, with
        // flags 0 the memory stays with the caller. Self is returned in both cases.
        if ((flags & 1u) != 0u)
        {
            delete(self, 8);
        }

        return self;
    }

    internal static unsafe void DeleteFirstFuncImpl(std.qg* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        // Nothing is torn down before freeing. When _Dealloc is false the call has no effect; when
        // true, the block goes to bqj with count 1 and size 8.
        if (_Dealloc)
        {
            bqj(self, 1, 8);
        }
    }

    internal static unsafe void* GetFirstFuncImplTarget(std.qg* self)
    {
        // The stored callable starts 4 bytes into the impl object, after its first word;
        // InvokeFirstFuncImpl reads from this same offset.
        return ((void*)((int)self + 4));
    }

    internal static unsafe void InvokeFirstFuncImpl(std.qg* self, std.op* arguments)
    {
        // Reads the word at byte offset 4, which is the stored lambda's only word, and passes it
        // with the argument pack to cxb.
        cxb(*((int*)((int)self + 4)), arguments);
    }

    internal static unsafe void DeleteSecondFuncImpl(std.qh* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        // Same rule as DeleteFirstFuncImpl: it frees only when _Dealloc is true and runs no
        // teardown first.
        if (_Dealloc)
        {
            bqj(self, 1, 8);
        }
    }

    internal static unsafe void* GetSecondFuncImplTarget(std.qh* self)
    {
        return ((void*)((int)self + 4));
    }

    internal static unsafe void InvokeSecondFuncImpl(std.qh* self, std.om* arguments)
    {
        // Reads the word at byte offset 4, the same place GetSecondFuncImplTarget returns, and
        // passes it to cwz.
        cwz(*((int*)((int)self + 4)), arguments);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsFirstLambdaCallable(aa.__l2.ny* _Arg)
    {
        // Always true, whatever _Arg is. The overloads taking a std.bj tag further down ignore the
        // tag and also always return true.
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSecondLambdaCallable(z.__l2.nz* _Arg)
    {
        return true;
    }

    internal static unsafe z.__l2.nz* MoveSecondLambda(z.__l2.nz* _Val)
    {
        return _Val;
    }

    internal static unsafe void CallSecondLambda(z.__l2.nz* self, std.op* arguments)
    {
        // The lambda object's single word is its whole state. That word and the arguments are
        // passed on to cxb.
        cxb(*((int*)self), arguments);
    }

    internal static unsafe aa.__l2.ny* MoveFirstLambda(aa.__l2.ny* _Val)
    {
        return _Val;
    }

    internal static unsafe void CallFirstLambda(aa.__l2.ny* self, std.om* arguments)
    {
        // Reads word 0 of the lambda and forwards it, with the arguments, to cwz.
        cwz(*((int*)self), arguments);
    }

    internal static unsafe aa.__l2.ny* ForwardFirstLambdaObject(aa.__l2.ny* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void InvokeFirstLambda(aa.__l2.ny* _Obj, std.om* arguments)
    {
        cwz(*((int*)_Obj), arguments);
    }

    internal static unsafe z.__l2.nz* ForwardSecondLambdaObject(z.__l2.nz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void InvokeSecondLambda(z.__l2.nz* _Obj, std.op* arguments)
    {
        cxb(*((int*)_Obj), arguments);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsFirstLambdaCallable(aa.__l2.ny* _Arg, std.bj tag)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSecondLambdaCallable(z.__l2.nz* _Arg, std.bj tag)
    {
        return true;
    }

    internal static unsafe z.__l2.nz* ForwardSecondLambdaArgument(z.__l2.nz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe aa.__l2.ny* ForwardFirstLambdaArgument(aa.__l2.ny* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void InvokeFirstLambdaDirect(aa.__l2.ny* _Obj, std.om* arguments)
    {
        cwz(*((int*)_Obj), arguments);
    }

    internal static unsafe void InvokeSecondLambdaDirect(z.__l2.nz* _Obj, std.op* arguments)
    {
        cxb(*((int*)_Obj), arguments);
    }

    internal static qq CreateRankCallback(Weldalio.Core.Level2Service.on_HxStockOrderRank_table_data_handler t)
    {
        return new qq(t);
    }

    /// <summary>
    /// Casts self to std.rd and hands it to dcy. DestroyRankFunctionBase makes the same call
    /// without needing the cast.
    /// </summary>
    internal static unsafe void DestroyRankFunction(std.qu* self)
    {
        dcy((std.rd*)self);
    }

    internal static qr CreateAllRankCallback(Weldalio.Core.Level2Service.on_ALL_HxStockOrderRank_table_data_handler t)
    {
        return new qr(t);
    }

    internal static unsafe void DestroyAllRankFunction(std.qw* self)
    {
        dcq((std.rc*)self);
    }

    internal static qs CreateQuoteCallback(Weldalio.Core.Level2Service.QuoteTableDataHandler t)
    {
        return new qs(t);
    }

    internal static unsafe void DestroyAllRankFunctionBase(std.rc* self)
    {
        dcq(self);
    }

    internal static unsafe void DestroyRankFunctionBase(std.rd* self)
    {
        dcy(self);
    }

    internal static unsafe void ReleaseLevel2Pointer(std.qt* self)
    {
        // Word 1 holds the count object; ResetLevel2PointerBase stores a _Ref_count_base pointer
        // there. A zero word means nothing is held, so bry is skipped. Word 0 is left untouched.
        uint refCount = (uint)(*(((int*)self) + 1));
        if (refCount != 0u)
        {
            bry(refCount);
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeQuoteHandle(re* self)
    {
        // Word 0 holds the value written by AllocQuoteHandle. Converting it back and freeing it
        // drops the handle's hold on the delegate.
        IntPtr handlePointer = new IntPtr(*((int*)self));
        GCHandle handle = (GCHandle)handlePointer;
        // Word 0 is cleared after the free. A later GetQuoteHandler or Free would then convert a
        // zero IntPtr, which GCHandle rejects with InvalidOperationException, instead of reusing a
        // freed handle.
        handle.Free();
        *((int*)self) = 0;
    }

    internal static unsafe std.lo* GetQuoteFunction(qy* self)
    {
        // The function object sits at byte offset 8 of the owner; GetAllRankFunction and
        // GetRankFunction use the same offset for their types.
        return ((std.lo*)((int)self + 8));
    }

    internal static unsafe void CallQuoteLambda(o.__l2.qz* self, std.lw* arguments)
    {
        // Word 0 holds the owner pointer stored by ConstructQuoteLambda. It is passed with the
        // arguments to deb.
        deb(*((int*)self), arguments);
    }

    /// <summary>
    /// Keeps only the address of _This, so the owner must stay alive for as long as this lambda may
    /// be called.
    /// </summary>
    internal static unsafe o.__l2.qz* ConstructQuoteLambda(o.__l2.qz* self, qy* _This)
    {
        *((int*)self) = (int)_This;
        return self;
    }

    /// <summary>
    /// Word 9 (byte offset 36) is zeroed, which IsAllRankFunctionEmpty reads as empty. Whatever it
    /// pointed to is neither destroyed nor freed here.
    /// </summary>
    internal static unsafe std.rc* ResetAllRankFunction(std.rc* self)
    {
        *(((int*)self) + 9) = 0;
        return self;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeAllRankHandle(rf* self)
    {
        // Same steps as FreeQuoteHandle, for the handle stored by AllocAllRankHandle. Word 0 is
        // zeroed afterwards so the freed handle is not used again.
        IntPtr handlePointer = new IntPtr(*((int*)self));
        GCHandle handle = (GCHandle)handlePointer;
        handle.Free();
        *((int*)self) = 0;
    }

    internal static unsafe std.qw* GetAllRankFunction(qx* self)
    {
        return ((std.qw*)((int)self + 8));
    }

    internal static unsafe void CallAllRankLambda(u.__l2.ra* self, std.rg* arguments)
    {
        // Word 0 holds the owner pointer set by ConstructAllRankLambda; it goes to ded with the
        // argument pack.
        ded(*((int*)self), arguments);
    }

    internal static unsafe u.__l2.ra* ConstructAllRankLambda(u.__l2.ra* self, qx* _This)
    {
        *((int*)self) = (int)_This;
        return self;
    }

    /// <summary>
    /// Zeroes word 9 only. IsRankFunctionEmpty then reports true, and nothing is released.
    /// </summary>
    internal static unsafe std.rd* ResetRankFunction(std.rd* self)
    {
        *(((int*)self) + 9) = 0;
        return self;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeRankHandle(rh* self)
    {
        // Same steps as FreeQuoteHandle, for the handle stored by AllocRankHandle.
        IntPtr handlePointer = new IntPtr(*((int*)self));
        GCHandle handle = (GCHandle)handlePointer;
        handle.Free();
        *((int*)self) = 0;
    }

    internal static unsafe std.qu* GetRankFunction(qv* self)
    {
        return ((std.qu*)((int)self + 8));
    }

    internal static unsafe void CallRankLambda(v.__l2.rb* self, std.ri* arguments)
    {
        // Word 0 holds the owner pointer set by ConstructRankLambda; it goes to def with the
        // argument pack.
        def(*((int*)self), arguments);
    }

    internal static unsafe v.__l2.rb* ConstructRankLambda(v.__l2.rb* self, qv* _This)
    {
        *((int*)self) = (int)_This;
        return self;
    }

    internal static unsafe void ReleaseLevel2PointerBase(std.rj* self)
    {
        // Same layout as ReleaseLevel2Pointer: the count word in word 1 goes to bry only when it
        // is nonzero.
        uint refCount = (uint)(*(((int*)self) + 1));
        if (refCount != 0u)
        {
            bry(refCount);
        }
    }

    internal static unsafe Weldalio.Native.Level2_service* GetLevel2Service(std.qt* self)
    {
        // Returns word 0 as the service pointer. The count word is neither read nor changed.
        return (Weldalio.Native.Level2_service*)(*((int*)self));
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.qt* CopyLevel2Pointer(std.qt* self, std.qt* _Other)
    {
        *((int*)self) = 0;
        *(((int*)self) + 1) = 0;
        // Self's two words are zeroed first, so deh always sees an empty destination. Both objects
        // are handed over as std.rj.
        deh(((std.rj*)self), ((std.rj*)_Other));
        return self;
    }

    internal static unsafe void* DeletingDestructorLevel2Pointer(std.qt* self, uint flags)
    {
        // Releases the count word the same way ReleaseLevel2Pointer does.
        uint refCount = (uint)(*(((int*)self) + 1));
        if (refCount != 0u)
        {
            bry(refCount);
        }

        // Then frees the 8-byte object only if bit 0 of flags is set; self is returned either way.
        if ((flags & 1u) != 0u)
        {
            delete(self, 8);
        }

        return self;
    }

    internal static unsafe re* AllocQuoteHandle(re* self, Weldalio.Core.Level2Service.QuoteTableDataHandler t)
    {
        // GCHandle.Alloc with the default Normal type keeps t reachable from native memory without
        // pinning it. Each Alloc needs exactly one FreeQuoteHandle, or the delegate is never
        // collected.
        IntPtr handlePointer = (IntPtr)GCHandle.Alloc(t);
        *((int*)self) = (int)handlePointer.ToPointer();
        return self;
    }

    /// <summary>
    /// The function object's storage starts at its own offset 0, so the object address is returned
    /// as is.
    /// </summary>
    internal static unsafe void* GetAllRankFunctionStorage(std.rc* self)
    {
        return self;
    }

    /// <summary>
    /// Word 9 is overwritten directly. Any implementation pointer already stored there is not
    /// released.
    /// </summary>
    internal static unsafe void SetAllRankFunctionImpl(std.rc* self, std.rk* _Ptr)
    {
        *(((int*)self) + 9) = (int)_Ptr;
    }

    internal static unsafe std.rk* GetAllRankFunctionImpl(std.rc* self)
    {
        return (std.rk*)(*(((int*)self) + 9));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsAllRankFunctionLocal(std.rc* self)
    {
        // True when word 9 points back at the object itself. For an object at 0x5000, word 9 =
        // 0x5000 gives true; word 9 = 0x7000 gives false.
        return *(((int*)self) + 9) == ((int)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsAllRankFunctionEmpty(std.rc* self)
    {
        // Empty means word 9 is zero, the value Reset* and the wrapper resets write.
        return *(((int*)self) + 9) == 0;
    }

    internal static unsafe rf* AllocAllRankHandle(rf* self, Weldalio.Core.Level2Service.on_ALL_HxStockOrderRank_table_data_handler t)
    {
        // Same as AllocQuoteHandle, for the all-rank handler; it must be paired with
        // FreeAllRankHandle.
        IntPtr handlePointer = (IntPtr)GCHandle.Alloc(t);
        *((int*)self) = (int)handlePointer.ToPointer();
        return self;
    }

    internal static unsafe void* GetRankFunctionStorage(std.rd* self)
    {
        return self;
    }

    internal static unsafe void SetRankFunctionImpl(std.rd* self, std.rl* _Ptr)
    {
        *(((int*)self) + 9) = (int)_Ptr;
    }

    internal static unsafe std.rl* GetRankFunctionImpl(std.rd* self)
    {
        return (std.rl*)(*(((int*)self) + 9));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsRankFunctionLocal(std.rd* self)
    {
        // Same test as IsAllRankFunctionLocal: word 9 is compared with the object's own address.
        return *(((int*)self) + 9) == ((int)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsRankFunctionEmpty(std.rd* self)
    {
        return *(((int*)self) + 9) == 0;
    }

    internal static unsafe rh* AllocRankHandle(rh* self, Weldalio.Core.Level2Service.on_HxStockOrderRank_table_data_handler t)
    {
        // Same as AllocQuoteHandle, for the rank handler; it must be paired with FreeRankHandle.
        IntPtr handlePointer = (IntPtr)GCHandle.Alloc(t);
        *((int*)self) = (int)handlePointer.ToPointer();
        return self;
    }

    internal static unsafe Weldalio.Native.Level2_service* GetLevel2ServiceBase(std.rj* self)
    {
        return (Weldalio.Native.Level2_service*)(*((int*)self));
    }

    /// <summary>
    /// With both words zero there is no service and no count, so the release paths skip bry for
    /// this object.
    /// </summary>
    internal static unsafe std.rj* ConstructEmptyLevel2PointerBase(std.rj* self)
    {
        *((int*)self) = 0;
        *(((int*)self) + 1) = 0;
        return self;
    }

    /// <summary>
    /// Zeroes word 9 of the wrapper, the same slot the base Reset* methods clear.
    /// </summary>
    internal static unsafe std.qw* ResetAllRankFunctionWrapper(std.qw* self)
    {
        *(((int*)self) + 9) = 0;
        return self;
    }

    internal static unsafe std.qu* ResetRankFunctionWrapper(std.qu* self)
    {
        *(((int*)self) + 9) = 0;
        return self;
    }

    internal static unsafe void* GetAllRankFunctionSpace(std.rc* self)
    {
        return self;
    }

    internal static unsafe void* GetRankFunctionSpace(std.rd* self)
    {
        return self;
    }

    internal static unsafe std.ri* ForwardRankPack(std.ri* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.rg* ForwardAllRankPack(std.rg* _Arg)
    {
        return _Arg;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasLevel2Service(std.qt* _Left, void* nullValue)
    {
        // Only word 0 is compared; nullValue is not used and the count word is not consulted.
        // IsLevel2ServiceNull is the exact inverse.
        return *((int*)_Left) != 0;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe Weldalio.Core.Level2Service.QuoteTableDataHandler GetQuoteHandler(re* self)
    {
        // Converts the stored word back to the handle created by AllocQuoteHandle. It is valid
        // only between that Alloc and the matching Free.
        IntPtr handlePointer = new IntPtr(*((int*)self));
        GCHandle handle = (GCHandle)handlePointer;
        // The cast throws InvalidCastException if the handle's target is not a
        // QuoteTableDataHandler.
        return (Weldalio.Core.Level2Service.QuoteTableDataHandler)handle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe Weldalio.Core.Level2Service.on_ALL_HxStockOrderRank_table_data_handler GetAllRankHandler(rf* self)
    {
        // Same pattern as GetQuoteHandler, using the handle from AllocAllRankHandle.
        IntPtr handlePointer = new IntPtr(*((int*)self));
        GCHandle handle = (GCHandle)handlePointer;
        return (Weldalio.Core.Level2Service.on_ALL_HxStockOrderRank_table_data_handler)handle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe Weldalio.Core.Level2Service.on_HxStockOrderRank_table_data_handler GetRankHandler(rh* self)
    {
        // Same pattern as GetQuoteHandler, using the handle from AllocRankHandle.
        IntPtr handlePointer = new IntPtr(*((int*)self));
        GCHandle handle = (GCHandle)handlePointer;
        return (Weldalio.Core.Level2Service.on_HxStockOrderRank_table_data_handler)handle.Target;
    }

    internal static unsafe void SwapAllRankFunction(std.qw* self, std.qw* _Right)
    {
        // Both wrappers are cast to std.rc and handed to dev.
        dev((std.rc*)self, (std.rc*)_Right);
    }

    internal static unsafe void ReleaseAllRankPackPointer(std.rg* self)
    {
        // Releases the pack pointer's count word in word 1 only when it is nonzero.
        uint refCount = (uint)(*(((int*)self) + 1));
        if (refCount != 0u)
        {
            bry(refCount);
        }
    }

    /// <summary>
    /// Copies both words, then zeroes _Right, so only self holds the count afterwards. A later
    /// release of _Right finds zero in word 1 and skips bry.
    /// </summary>
    internal static unsafe std.rg* MoveAllRankPackPointer(std.rg* self, std.rg* _Right)
    {
        *((int*)self) = *((int*)_Right);
        *(((int*)self) + 1) = *(((int*)_Right) + 1);
        *((int*)_Right) = 0;
        *(((int*)_Right) + 1) = 0;
        return self;
    }

    internal static unsafe void SwapRankFunction(std.qu* self, std.qu* _Right)
    {
        // Both wrappers are cast to std.rd and handed to dey.
        dey((std.rd*)self, (std.rd*)_Right);
    }

    internal static unsafe void ReleaseRankPackPointer(std.ri* self)
    {
        uint refCount = (uint)(*(((int*)self) + 1));
        if (refCount != 0u)
        {
            bry(refCount);
        }
    }

    /// <summary>
    /// Same transfer as MoveAllRankPackPointer: self takes both words and _Right is left empty.
    /// </summary>
    internal static unsafe std.ri* MoveRankPackPointer(std.ri* self, std.ri* _Right)
    {
        *((int*)self) = *((int*)_Right);
        *(((int*)self) + 1) = *(((int*)_Right) + 1);
        *((int*)_Right) = 0;
        *(((int*)_Right) + 1) = 0;
        return self;
    }

    internal static unsafe void ReleaseAllRankPackPointerBase(std.rm* self)
    {
        // Same release rule on the base layout: bry runs only for a nonzero word 1.
        uint refCount = (uint)(*(((int*)self) + 1));
        if (refCount != 0u)
        {
            bry(refCount);
        }
    }

    internal static unsafe std.rm* MoveAllRankPackPointerBase(std.rm* self, std.rm* _Right)
    {
        *((int*)self) = *((int*)_Right);
        *(((int*)self) + 1) = *(((int*)_Right) + 1);
        *((int*)_Right) = 0;
        *(((int*)_Right) + 1) = 0;
        return self;
    }

    internal static unsafe void ReleaseRankPackPointerBase(std.rn* self)
    {
        uint refCount = (uint)(*(((int*)self) + 1));
        if (refCount != 0u)
        {
            bry(refCount);
        }
    }

    /// <summary>
    /// Same transfer as MoveRankPackPointer, on the base layout.
    /// </summary>
    internal static unsafe std.rn* MoveRankPackPointerBase(std.rn* self, std.rn* _Right)
    {
        *((int*)self) = *((int*)_Right);
        *(((int*)self) + 1) = *(((int*)_Right) + 1);
        *((int*)_Right) = 0;
        *(((int*)_Right) + 1) = 0;
        return self;
    }

    /// <summary>
    /// Drops the currently held count before overwriting it. Then word 1 takes _Other_rep and word
    /// 0 takes _Other_ptr. No count is taken for _Other_rep here.
    /// </summary>
    internal static unsafe void ResetLevel2PointerBase(std.rj* self, Weldalio.Native.Level2_service* _Other_ptr, std._Ref_count_base* _Other_rep)
    {
        uint refCount = (uint)(*(((int*)self) + 1));
        if (refCount != 0u)
        {
            bry(refCount);
        }

        *(((int*)self) + 1) = (int)_Other_rep;
        *((int*)self) = (int)_Other_ptr;
    }

    internal static unsafe o.__l2.qz* ForwardQuoteLambda(o.__l2.qz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe u.__l2.ra* ForwardAllRankLambda(u.__l2.ra* _Arg)
    {
        return _Arg;
    }

    internal static unsafe v.__l2.rb* ForwardRankLambda(v.__l2.rb* _Arg)
    {
        return _Arg;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLevel2ServiceNull(std.qt* _Left, void* nullValue)
    {
        // True only when word 0 is zero; nullValue is ignored.
        return *((int*)_Left) == 0;
    }

    internal static unsafe std.rg* ForwardAllRankPackArgument(std.rg* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ri* ForwardRankPackArgument(std.ri* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.rc* ForwardAllRankFunction(std.rc* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.rd* ForwardRankFunction(std.rd* _Arg)
    {
        return _Arg;
    }

    internal static unsafe Weldalio.Native.all_HxStockOrderRank2_data_pack* GetAllRankPack(std.rg* self)
    {
        // Word 0 of the pack pointer is the pack address.
        return (Weldalio.Native.all_HxStockOrderRank2_data_pack*)(*((int*)self));
    }

    internal static unsafe Weldalio.Native.HxStockOrderRank2_data_pack* GetRankPack(std.ri* self)
    {
        return (Weldalio.Native.HxStockOrderRank2_data_pack*)(*((int*)self));
    }

    internal static unsafe Weldalio.Native.HxStockOrderRank2_data_pack* GetRankPackRangeEnd(std.ro* self)
    {
        // Word 1 is the end of the pack range; GetRankPackRangeBegin reads word 0.
        return (Weldalio.Native.HxStockOrderRank2_data_pack*)(*(((int*)self) + 1));
    }

    internal static unsafe Weldalio.Native.HxStockOrderRank2_data_pack* GetRankPackRangeBegin(std.ro* self)
    {
        return (Weldalio.Native.HxStockOrderRank2_data_pack*)(*((int*)self));
    }

    internal static unsafe int* GetIntVectorEnd(std.rp* self)
    {
        // Word 1 is the last-element pointer; GetIntVectorBegin reads word 0.
        return (int*)(*(((int*)self) + 1));
    }

    internal static unsafe int* GetIntVectorBegin(std.rp* self)
    {
        return (int*)(*((int*)self));
    }

    internal static unsafe Weldalio.Native.all_HxStockOrderRank2_data_pack* GetAllRankPackBase(std.rm* self)
    {
        return (Weldalio.Native.all_HxStockOrderRank2_data_pack*)(*((int*)self));
    }

    internal static unsafe Weldalio.Native.HxStockOrderRank2_data_pack* GetRankPackBase(std.rn* self)
    {
        return (Weldalio.Native.HxStockOrderRank2_data_pack*)(*((int*)self));
    }

    internal static unsafe Weldalio.Native.HxStockOrderRank2_data_pack** GetRankPackRangeEndRef(std.rq* self)
    {
        // Returns the address of word 1, so the caller can overwrite the range end in place.
        return ((Weldalio.Native.HxStockOrderRank2_data_pack**)(((int*)self) + 1));
    }

    internal static unsafe Weldalio.Native.HxStockOrderRank2_data_pack** GetRankPackRangeBeginRef(std.rq* self)
    {
        return (Weldalio.Native.HxStockOrderRank2_data_pack**)self;
    }

    /// <summary>
    /// Nothing is stored; the allocator holds no state, and _Al is ignored.
    /// </summary>
    internal static unsafe std.rs* ConstructIntAllocator(std.rs* self, std.rs* _Al)
    {
        return self;
    }

    internal static unsafe int** GetIntVectorLastRef(std.rt* self)
    {
        // Returns the address of word 1, the vector's last pointer, so a caller can move it.
        return ((int**)(((int*)self) + 1));
    }

    internal static unsafe uint GetIntVectorSize(std.rp* self)
    {
        // Element count = (last - first) / 4. For example, first 0x1000 and last 0x1010 give 16
        // bytes, so 4 ints.
        return (uint)((*(((int*)self) + 1) - *((int*)self)) >> 2);
    }

    internal static unsafe std.ru* GetRankPackRangeIterator(std.rq* self)
    {
        return ((std.ru*)self);
    }

    internal static unsafe std.ru* GetRangeIterator(std.rv* self)
    {
        return ((std.ru*)self);
    }

    internal static unsafe o.__l2.qz* MoveQuoteLambda(o.__l2.qz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe u.__l2.ra* MoveAllRankLambda(u.__l2.ra* _Arg)
    {
        return _Arg;
    }

    internal static unsafe v.__l2.rb* MoveRankLambda(v.__l2.rb* _Arg)
    {
        return _Arg;
    }

    internal static unsafe int* MoveIntRange(std.rp* self, int* _First, int* _Last, int* _Dest)
    {
        // _Count is a byte count, not an element count. With first 0x2000 and last 0x200C, 12
        // bytes (three ints) are moved and dest + 12 is returned. memmove allows overlapping
        // ranges. An empty range moves nothing and returns _Dest. self is not used.
        uint _Count = (uint)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, _Count);
        return ((int*)(((int)_Count) + ((int)_Dest)));
    }

    internal static unsafe void DeleteRankFuncImpl(std.rw* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            // Frees the 8-byte impl block only when _Dealloc is true, with no teardown first.
            bqj(self, 1, 8);
        }
    }

    internal static unsafe void* GetRankFuncImplTarget(std.rw* self)
    {
        return ((void*)((int)self + 4));
    }

    internal static unsafe void InvokeRankFuncImpl(std.rw* self, std.ri* arguments)
    {
        // Reads the word at byte offset 4, the same place GetRankFuncImplTarget returns, and
        // passes it to def.
        def(*(((int*)self) + 1), arguments);
    }

    internal static unsafe void DeleteAllRankFuncImpl(std.rx* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            bqj(self, 1, 8);
        }
    }

    internal static unsafe void* GetAllRankFuncImplTarget(std.rx* self)
    {
        return ((void*)((int)self + 4));
    }

    internal static unsafe void InvokeAllRankFuncImpl(std.rx* self, std.rg* arguments)
    {
        // Reads the word at offset 4 and passes it to ded.
        ded(*(((int*)self) + 1), arguments);
    }

    internal static unsafe void DeleteQuoteFuncImpl(std.ry* self, [MarshalAs(UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            bqj(self, 1, 8);
        }
    }

    internal static unsafe void* GetQuoteFuncImplTarget(std.ry* self)
    {
        return ((void*)((int)self + 4));
    }

    internal static unsafe void InvokeQuoteFuncImpl(std.ry* self, std.lw* arguments)
    {
        // Reads the word at offset 4 and passes it to deb.
        deb(*(((int*)self) + 1), arguments);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsQuoteLambdaCallable(o.__l2.qz* _Arg)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsAllRankLambdaCallable(u.__l2.ra* _Arg)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsRankLambdaCallable(v.__l2.rb* _Arg)
    {
        return true;
    }

    internal static unsafe int* MoveIntRangeWithAllocator(int* _First, int* _Last, int* _Dest, std.rs* _Al)
    {
        // Same byte arithmetic as MoveIntRange; _Al is not used.
        uint _Count = (uint)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, _Count);
        return ((int*)(((int)_Count) + ((int)_Dest)));
    }

    internal static unsafe v.__l2.rb* MoveRankLambdaValue(v.__l2.rb* _Val)
    {
        return _Val;
    }

    internal static unsafe void CallRankLambdaValue(v.__l2.rb* self, std.ri* arguments)
    {
        // Word 0 of the lambda is passed to def together with the arguments.
        def(*((int*)self), arguments);
    }

    internal static unsafe u.__l2.ra* MoveAllRankLambdaValue(u.__l2.ra* _Val)
    {
        return _Val;
    }

    internal static unsafe void CallAllRankLambdaValue(u.__l2.ra* self, std.rg* arguments)
    {
        ded(*((int*)self), arguments);
    }

    internal static unsafe o.__l2.qz* MoveQuoteLambdaValue(o.__l2.qz* _Val)
    {
        return _Val;
    }

    internal static unsafe void CallQuoteLambdaValue(o.__l2.qz* self, std.lw* arguments)
    {
        deb(*((int*)self), arguments);
    }

    internal static unsafe o.__l2.qz* ForwardQuoteLambdaObject(o.__l2.qz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void InvokeQuoteLambda(o.__l2.qz* _Obj, std.lw* arguments)
    {
        deb(*((int*)_Obj), arguments);
    }

    internal static unsafe u.__l2.ra* ForwardAllRankLambdaObject(u.__l2.ra* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void InvokeAllRankLambda(u.__l2.ra* _Obj, std.rg* arguments)
    {
        ded(*((int*)_Obj), arguments);
    }

    internal static unsafe v.__l2.rb* ForwardRankLambdaObject(v.__l2.rb* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void InvokeRankLambda(v.__l2.rb* _Obj, std.ri* arguments)
    {
        def(*((int*)_Obj), arguments);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsQuoteLambdaCallable(o.__l2.qz* _Arg, std.bj tag)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsAllRankLambdaCallable(u.__l2.ra* _Arg, std.bj tag)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsRankLambdaCallable(v.__l2.rb* _Arg, std.bj tag)
    {
        return true;
    }

    internal static unsafe int* UnfancyInt(int* _Src)
    {
        return _Src;
    }

    internal static unsafe std._Really_trivial_ptr_iterator_tag* GetIteratorCategory(std._Really_trivial_ptr_iterator_tag* self, int** first, int** last)
    {
        // Returns self unchanged; first and last are not read.
        return self;
    }

    internal static unsafe int* CopyTrivialIntRange(int* _First, int* _Last, int* _Dest, std.rs* allocator, std._Really_trivial_ptr_iterator_tag category, std.bi tag)
    {
        // The category and tag arguments are ignored. The copy works in bytes exactly like
        // MoveIntRange.
        uint _Count = (uint)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, _Count);
        return ((int*)(((int)_Count) + ((int)_Dest)));
    }

    /// <summary>
    /// Writes _Src into *_Dest as a 32-bit value and returns _Dest.
    /// </summary>
    internal static unsafe int** StoreIntPointer(int** _Dest, int* _Src)
    {
        *((int*)_Dest) = (int)_Src;
        return _Dest;
    }

    internal static unsafe v.__l2.rb* ForwardRankLambdaArgument(v.__l2.rb* _Arg)
    {
        return _Arg;
    }

    internal static unsafe u.__l2.ra* ForwardAllRankLambdaArgument(u.__l2.ra* _Arg)
    {
        return _Arg;
    }

    internal static unsafe o.__l2.qz* ForwardQuoteLambdaArgument(o.__l2.qz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void InvokeQuoteLambdaDirect(o.__l2.qz* _Obj, std.lw* arguments)
    {
        deb(*((int*)_Obj), arguments);
    }

    internal static unsafe void InvokeAllRankLambdaDirect(u.__l2.ra* _Obj, std.rg* arguments)
    {
        ded(*((int*)_Obj), arguments);
    }

    internal static unsafe void InvokeRankLambdaDirect(v.__l2.rb* _Obj, std.ri* arguments)
    {
        def(*((int*)_Obj), arguments);
    }

    internal static unsafe int* CopyIntRange(int* _First, int* _Last, int* _Dest)
    {
        // Same byte-count copy: it returns _Dest plus the number of bytes copied.
        uint _Count = (uint)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, _Count);
        return ((int*)(((int)_Count) + ((int)_Dest)));
    }

    internal static unsafe uint GetAllocatorMaxSize(std.rs* allocator)
    {
        // 1073741823 times 4 is 4294967292, which still fits in 32 bits. Byte sizes computed from
        // counts up to this cap therefore do not wrap. GetIntVectorMaxSize and BuyIntVector use
        // the same cap.
        return 1073741823;
    }

    internal static unsafe uint GetIntVectorMaxSize(std.rp* self)
    {
        return 1073741823;
    }

    internal static unsafe int* AllocateInts(std.rs* self, uint _Count)
    {
        // Requests _Count elements of 4 bytes each from brj, with the same arguments BuyIntVector
        // uses.
        return (int*)brj(_Count, 4, true);
    }

    /// <summary>
    /// All three words are zeroed first, so a zero request leaves a valid empty vector and returns
    /// false. A request above the cap goes to dja before any allocation. For capacity 5 at address
    /// P, the words end as P, P and P+20: empty, with room for five ints.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool BuyIntVector(std.rp* self, uint _Newcapacity)
    {
        *((int*)self) = 0;
        *(((int*)self) + 1) = 0;
        *(((int*)self) + 2) = 0;
        if (_Newcapacity == 0)
        {
            return false;
        }

        if (1073741823 < _Newcapacity)
        {
            dja();
        }

        void* _Ptr = brj(_Newcapacity, 4, true);
        *((int*)self) = (int)_Ptr;
        *(((int*)self) + 1) = (int)_Ptr;
        *(((int*)self) + 2) = (int)((int)_Newcapacity * 4 + (int)_Ptr);
        return true;
    }

    internal static unsafe std.rs* GetAllocatorFromPair(std.sh* self)
    {
        return ((std.rs*)self);
    }

    internal static unsafe std.rs* GetAllocatorFromVector(std.rt* self)
    {
        return ((std.rs*)self);
    }

    /// <summary>
    /// Zeroing first, last and capacity-end gives the empty-vector state that TidyIntVector also
    /// leaves.
    /// </summary>
    internal static unsafe std.si* ConstructIntVectorValue(std.si* self)
    {
        *((int*)self) = 0;
        *(((int*)self) + 1) = 0;
        *(((int*)self) + 2) = 0;
        return self;
    }

    /// <summary>
    /// The tag and _Val1 are ignored; only the three vector words are zeroed.
    /// </summary>
    internal static unsafe std.sh* ConstructIntVectorPair(std.sh* self, std._One_then_variadic_args_t tag, std.rs* _Val1)
    {
        *((int*)self) = 0;
        *(((int*)self) + 1) = 0;
        *(((int*)self) + 2) = 0;
        return self;
    }

    internal static unsafe std.rs* ForwardAllocator(std.rs* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.rt* ConstructIntVectorStorage(std.rt* self, std.rs* _Al)
    {
        *((int*)self) = 0;
        *(((int*)self) + 1) = 0;
        *(((int*)self) + 2) = 0;
        return self;
    }

    internal static unsafe void DestroyIntVectorStorage(std.rt* self)
    {
    }

    /// <summary>
    /// No body: the elements are plain ints and need no teardown. DestroyIntRange and
    /// DestroyIntVectorRange below do nothing for the same reason.
    /// </summary>
    internal static unsafe void DestroyIntRangeTrivial(int* first, int* last, std.rs* allocator, std.bi tag)
    {
    }

    internal static unsafe void DestroyIntRange(int* _First, int* _Last, std.rs* _Al)
    {
    }

    internal static unsafe void DestroyIntVectorRange(std.rp* self, int* _First, int* _Last)
    {
    }

    internal static unsafe void DeallocateInts(std.rs* self, int* _Ptr, uint _Count)
    {
        // Passes the pointer, the count and element size 4 to bqj. TidyIntVector makes the same
        // call with the capacity as the count.
        bqj(_Ptr, _Count, 4);
    }

    internal static unsafe std.rs* GetPairAllocator(std.sh* self)
    {
        return ((std.rs*)self);
    }

    internal static unsafe std.rs* GetVectorAllocator(std.rt* self)
    {
        return ((std.rs*)self);
    }

    internal static unsafe int** GetIntVectorCapacityEndRef(std.rt* self)
    {
        // Returns the address of word 2, the capacity-end pointer.
        return ((int**)(((int*)self) + 2));
    }

    internal static unsafe std.si* GetPairValue(std.sh* self)
    {
        return ((std.si*)self);
    }

    internal static unsafe std.si* GetVectorValue(std.rt* self)
    {
        return ((std.si*)self);
    }

    internal static unsafe int** GetIntVectorFirstRef(std.rt* self)
    {
        return ((int**)self);
    }

    internal static unsafe uint GetIntVectorCapacity(std.rp* self)
    {
        // Capacity = (capacity end - first) / 4. With first P and word 2 set to P+20 by
        // BuyIntVector, the result is 5.
        return (uint)((*(((int*)self) + 2) - *((int*)self)) >> 2);
    }

    internal static unsafe int** GetIntVectorFirst(std.rt* self)
    {
        return ((int**)self);
    }

    internal static unsafe int** GetIntVectorLast(std.rt* self)
    {
        return ((int**)(((int*)self) + 1));
    }

    internal static unsafe std.si* GetPairVectorValue(std.sh* self)
    {
        return ((std.si*)self);
    }

    internal static unsafe std.si* GetVectorVectorValue(std.rt* self)
    {
        return ((std.si*)self);
    }

    internal static unsafe int** GetIntVectorCapacityEnd(std.rt* self)
    {
        return ((int**)(((int*)self) + 2));
    }

    internal static unsafe void TidyIntVector(std.rp* self)
    {
        // A zero first pointer means nothing was allocated, so nothing is freed and the words are
        // left as they are.
        uint first = (uint)(*((int*)self));
        if (first != 0u)
        {
            // Frees (capacity end - first) / 4 ints, then zeroes all three words so a second call
            // does nothing.
            bqj((void*)first, (uint)((int)((uint)(*(((int*)self) + 2)) - first) >> 2), 4);
            *((int*)self) = 0;
            *(((int*)self) + 1) = 0;
            *(((int*)self) + 2) = 0;
        }
    }

    internal static unsafe void DestroyIntVector(std.rp* self)
    {
        // Destroying the vector is just a tidy, so calling it on an empty or already destroyed
        // vector has no effect.
        TidyIntVector(self);
    }

    internal static unsafe void ReleaseMarketsPointer(std.sk* self)
    {
        // Same release rule as the Level2 pointer: bry runs only for a nonzero count word in word
        // 1.
        uint refCount = (uint)(*(((int*)self) + 1));
        if (refCount != 0u)
        {
            bry(refCount);
        }
    }

    internal static unsafe void ReleaseMarketsPointerBase(std.sl* self)
    {
        uint refCount = (uint)(*(((int*)self) + 1));
        if (refCount != 0u)
        {
            bry(refCount);
        }
    }

    internal static unsafe Weldalio.Native.markets_service* GetMarketsService(std.sk* self)
    {
        return (Weldalio.Native.markets_service*)(*((int*)self));
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.sk* CopyMarketsPointer(std.sk* self, std.sk* _Other)
    {
        *((int*)self) = 0;
        *(((int*)self) + 1) = 0;
        // Self is zeroed before dkf sees it; both objects are passed as std.sl.
        dkf(((std.sl*)self), ((std.sl*)_Other));
        return self;
    }

    internal static unsafe void* DeletingDestructorMarketsPointer(std.sk* self, uint flags)
    {
        // Releases the count word, then frees the 8-byte object only when bit 0 of flags is set.
        uint refCount = (uint)(*(((int*)self) + 1));
        if (refCount != 0u)
        {
            bry(refCount);
        }

        if ((flags & 1u) != 0u)
        {
            delete(self, 8);
        }

        return self;
    }

    internal static unsafe Weldalio.Native.markets_service* GetMarketsServiceBase(std.sl* self)
    {
        return (Weldalio.Native.markets_service*)(*((int*)self));
    }

    /// <summary>
    /// Zeroes the service and count words, so the release paths skip bry.
    /// </summary>
    internal static unsafe std.sl* ConstructEmptyMarketsPointerBase(std.sl* self)
    {
        *((int*)self) = 0;
        *(((int*)self) + 1) = 0;
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasMarketsService(std.sk* _Left, void* nullValue)
    {
        // Tests word 0 only; nullValue is not used.
        return *((int*)_Left) != 0;
    }
}
