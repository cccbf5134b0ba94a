/*
 * Reads and writes native objects through raw byte offsets, so every helper depends on the exact
 * field layout of the structures it receives. Most helpers treat an object either as two 4-byte
 * words or as a character buffer. In a pair, the object pointer is at offset 0 and a
 * `_Ref_count_base` pointer is at offset 4. For a character buffer, the uint at offset 20 decides
 * whether the characters start at the object itself or behind its first word. Release helpers pass
 * the second word to bry only when it is nonzero, and the move helpers zero their source. Because
 * of that, a moved-from or freshly reset pair never reaches bry. GCHandle helpers pin managed
 * delegates in native memory: cli or clt allocate, cmf or cmg read back, and ckn or ckz free.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1 {
    /// <summary>
    /// Chooses where the characters start. When the uint at offset 20 is below 8, they sit inline
    /// at the start of `a`; otherwise the first word of `a` points to them. For example, a stored 7
    /// yields `(char*)a` and a stored 15 yields `*(char**)a`. cid, cil, cjb, cjc and cjk apply the
    /// same test to `std.gp`.
    /// </summary>
    internal static unsafe char* chu(std.experimental.filesystem.v1.path* a) {
        char* value;
        if (*(uint*)((byte*)a + 20) < 8u)
        {
            value = (char*)a;
        }
        else
        {
            value = *(char**)a;
        }
        return value;
    }
    /// <summary>
    /// Fills a `file_status` in place, with the type as the int at offset 0 and the permissions as
    /// the int at offset 4. It returns the same pointer so a caller can construct and use it in one
    /// expression.
    /// </summary>
    internal static unsafe std.experimental.filesystem.v1.file_status* chv(std.experimental.filesystem.v1.file_status *a, std.experimental.filesystem.v1.file_type _Ftype, std.experimental.filesystem.v1.perms _Prms) {
        *(int*)a = (int)_Ftype;
        *(int*)((byte*)a + 4) = (int)_Prms;
        return a;
    }
    internal static unsafe std.hf* chy(std.hf* _Arg) {
        return (_Arg);
    }
    /// <summary>
    /// Returns the char pointer held in the first word of the `std.bq`; cie and cif read the same
    /// word.
    /// </summary>
    internal static unsafe char* cib(std.bq* _Iter) {
        return *(char**)_Iter;
    }
    /// <summary>
    /// Computes an end position: the start found by the offset-20 test plus the int length at
    /// offset 16. The addition counts chars, not bytes, so an inline length of 5 lands 10 bytes
    /// past `a`. The result is written into `b`, and `b` is returned.
    /// </summary>
    internal static unsafe std.bq* cid(std.gp* a, std.bq* b) {
        char* c;
        if (*(uint*)((byte*)a + 20) < 8u)
        {
            c = (char*)a;
        }
        else
        {
            c = *(char**)a;
        }
        *(char**)b = c + *(int*)((byte*)a + 16);
        return b;
    }
    internal static unsafe char* cie(std.bq* a) {
        return *(char**)a;
    }
    internal static unsafe char* cif(std.bd* a) {
        return *(char**)a;
    }
    /// <summary>
    /// Moves the stored pointer forward by `_Off` chars (two bytes each); a negative `_Off` moves
    /// it back. cih does the same for `std.bd`.
    /// </summary>
    internal static unsafe std.bq* cig(std.bq* a, int _Off) {
        *(char**)a += _Off;
        return a;
    }
    internal static unsafe std.bd* cih(std.bd* a, int _Off) {
        *(char**)a += _Off;
        return a;
    }
    /// <summary>
    /// Moves the stored pointer back by `_Off` chars, the inverse of cih, so cih followed by cii
    /// with the same `_Off` restores the original value.
    /// </summary>
    internal static unsafe std.bd* cii(std.bd* a, int _Off) {
        *(char**)a -= _Off;
        return a;
    }
    /// <summary>
    /// Finds the start with the offset-20 test, then steps `_Off` chars forward. `_Off` is not
    /// compared with the length at offset 16 here, so the caller must keep it in range.
    /// </summary>
    internal static unsafe char* cil(std.gp* a, uint _Off) {
        char* c;
        if (*(uint*)((byte*)a + 20) < 8u)
        {
            c = (char*)a;
        }
        else
        {
            c = *(char**)a;
        }
        return c + _Off;
    }
    /// <summary>
    /// Writes `_C` into `_N` consecutive chars starting at `_S`, counting `_N` down to zero. With
    /// `_N` of 0 nothing is written. For example, `_N` = 3 fills `_S[0]` through `_S[2]`. It
    /// returns the original `_S`, not the position after the last write.
    /// </summary>
    internal static unsafe char* wmemset(char* _S, [MarshalAs(UnmanagedType.U2)] char _C, uint _N) {
        char* _Next = _S;
        if (0U < _N)
        {
            do
            {
                *_Next = _C;
                _Next = _Next + 1;
                _N = _N - 1U;
            } while (0U < _N);
        }
        return _S;
    }
    /// <summary>
    /// Performs the same fill as wmemset, with the count before the character in the argument list.
    /// It returns `_First` unchanged, and a `_Count` of 0 writes nothing.
    /// </summary>
    internal static unsafe char* bql(char* _First, uint _Count, [MarshalAs(UnmanagedType.U2)] char _Ch) {
        char* _Next2;
        uint _Num2 = _Count;
        _Next2 = _First;
        if (0U < _Count)
        {
            do
            {
                *_Next2 = _Ch;
                _Next2 = _Next2 + 1;
                _Num2 = (_Num2) - 1U;
            } while (0U < _Num2);
        }
        return _First;
    }
    internal static unsafe std.experimental.filesystem.v1.path* cip(std.experimental.filesystem.v1.path *a, std.gp* _Str) {
        return cio(a, _Str);
    }
    internal static unsafe char* ciq(char* _Src) {
        return (_Src);
    }
    /// <summary>
    /// Compares `_Off` with the uint at offset 16 and calls cir only when `_Off` is strictly
    /// greater. With a stored 5, an `_Off` of 5 passes and 6 calls cir.
    /// </summary>
    internal static unsafe void cis(std.hh* a, uint _Off) {
        if (*(uint*)((byte*)a + 16) < _Off)
        {
            cir();
        }
    }
    internal static unsafe void cix(std.bq* a, std.bq* A_0) {
    }
    /// <summary>
    /// Subtracts the two stored char pointers. Pointer subtraction counts chars, so positions 10
    /// bytes apart give 5; the result is narrowed to int.
    /// </summary>
    internal static unsafe int ciy(std.bq* a, std.bq* _Right) {
        return (int)(*(char**)a - *(char**)_Right);
    }
    internal static unsafe std.hh* ciz(std.hh* _Val) {
        return (_Val);
    }
    internal static unsafe char* cja(char* _Ptr) {
        return _Ptr;
    }
    /// <summary>
    /// Writes the start position chosen by the offset-20 test into `b`; cjc does exactly the same.
    /// </summary>
    internal static unsafe std.bq* cjb(std.gp* a, std.bq* b) {
        char* c;
        if (*(uint*)((byte*)a + 20) < 8u)
        {
            c = (char*)a;
        }
        else
        {
            c = *(char**)a;
        }
        *(char**)b = c;
        return b;
    }
    internal static unsafe std.bq* cjc(std.gp* a, std.bq* b) {
        char* c;
        if (*(uint*)((byte*)a + 20) < 8u)
        {
            c = (char*)a;
        }
        else
        {
            c = *(char**)a;
        }
        *(char**)b = c;
        return b;
    }
    /// <summary>
    /// Forwards to cjd with a default-constructed `std.bi` as the extra final argument.
    /// </summary>
    internal static unsafe std.gp* cje(std.gp* a, std.bq _First, std.bq _Last, char* _First2, char* _Last2) {
        std.bi _Count = default(std.bi);
        return (cjd(a, _First, _Last, _First2, _Last2, _Count));
    }
    /// <summary>
    /// Stores `_Parg` as the iterator position; `_Pstring` is accepted but not read. cjg does the
    /// same for `std.bd`.
    /// </summary>
    internal static unsafe std.bq* cjf(std.bq *a, char* _Parg, std._Container_base0* _Pstring) {
        *(char**)a = _Parg;
        return a;
    }
    internal static unsafe std.bd* cjg(std.bd *a, char* _Parg, std._Container_base0* _Pstring) {
        *(char**)a = _Parg;
        return a;
    }
    internal static unsafe char* cjh(char* _Ptr) {
        return _Ptr;
    }
    internal static unsafe std.bd* cid(std.gp* a, std.bd* b) {
        char* c;
        if (*(uint*)((byte*)a + 20) < 8u)
        {
            c = (char*)a;
        }
        else
        {
            c = *(char**)a;
        }
        *(char**)b = c + *(int*)((byte*)a + 16);
        return b;
    }
    /// <summary>
    /// Turns a start plus a size into a start and an end by adding `_Size` chars before calling
    /// cji. For example, size 4 gives an end 8 bytes past `_First`.
    /// </summary>
    internal static unsafe std.gp* cjj(std.gp *_Str, char* _First, uint _Size, std._Unused_parameter __unnamed003) {
        return (cji(_Str, _First, _First + _Size));
    }
    internal static unsafe char* cjk(std.gp* a) {
        char* value;
        if (*(uint*)((byte*)a + 20) < 8u)
        {
            value = (char*)a;
        }
        else
        {
            value = *(char**)a;
        }
        return value;
    }
    /// <summary>
    /// Delegates to `Math.Abs`, which throws `OverflowException` for `int.MinValue` because its
    /// positive value does not fit in an int.
    /// </summary>
    internal static int abs(int _X) {
        return Math.Abs(_X);
    }
    /// <summary>
    /// Reads the second word at offset 4 and hands it to bry only when it is nonzero. An empty or
    /// moved-from pair therefore skips the call. cjo, ckf, cki, ckv, cle, cmj, cmm, cmo, cmr, cnl,
    /// cno, cod and cof repeat this check.
    /// </summary>
    internal static unsafe void cjn(std.bf* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    internal static unsafe void cjo(std.lh* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    /// <summary>
    /// Returns the object pointer from the first word without touching the word at offset 4.
    /// </summary>
    internal static unsafe Weldalio.Native.i_async_handler* cjp(std.bf* a) {
        return *(Weldalio.Native.i_async_handler**)a;
    }
    /// <summary>
    /// Zeroes both words of `a` before cjv receives it, so `a` enters cjv as an empty pair instead
    /// of whatever bytes the memory held. `_Other` is passed through reinterpreted as `std.lh`.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.bf* cjq(std.bf *a, std.bf *_Other) {
        *(void**)a = null;
        *(void**)((byte*)a + 4) = null;
        cjv((std.lh*)a, (std.lh*)_Other);
        return a;
    }
    /// <summary>
    /// Releases as cjn does, then frees the 8 bytes of `a` (its two words) only when bit 0 of `A_0`
    /// is set. `A_0` = 1 frees the bytes, while 0 or 2 do not. `a` is returned even after it was
    /// freed, so the caller must not dereference it in that case.
    /// </summary>
    internal static unsafe void* cjr(std.bf *a, uint A_0) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
        if ((A_0 & 1) != 0)
        {
            delete((void *)(a), 8U);
        }
        return (void *)(a);
    }
    internal static unsafe Weldalio.Native.i_async_handler* cjs(std.lh* a) {
        return *(Weldalio.Native.i_async_handler**)a;
    }
    /// <summary>
    /// Resets `a` to an empty pair by nulling both words.
    /// </summary>
    internal static unsafe std.lh *cjt(std.lh *a) {
        *(void**)a = null;
        *(void**)((byte*)a + 4) = null;
        return a;
    }
    /// <summary>
    /// Tests only the first word for non-null; the second parameter is ignored. cjy is the
    /// negation.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cju(std.bf *_Left, void *__unnamed001) {
        return *(void**)_Left != null;
    }
    /// <summary>
    /// Releases whatever reference the old word at offset 4 held, then stores the new
    /// reference-count pointer and object pointer. The old value is read before the stores, which
    /// is what keeps bry from receiving `_Other_rep`. Nothing here adjusts a count for
    /// `_Other_rep`; the method only stores it.
    /// </summary>
    internal static unsafe void cjx(std.lh* a, Weldalio.Native.i_async_handler* _Other_ptr, std._Ref_count_base* _Other_rep) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
        *(std._Ref_count_base**)((byte*)a + 4) = _Other_rep;
        *(Weldalio.Native.i_async_handler**)a = _Other_ptr;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cjy(std.bf *_Left, void *__unnamed001) {
        return *(void**)_Left == null;
    }
    /// <summary>
    /// Wraps the managed delegate in a new `lj`; ckb does the same with `lk`.
    /// </summary>
    internal static lj cjz(Weldalio.Core.on_info_data_handler t) {
        return new lj(t);
    }
    /// <summary>
    /// Reinterprets `a` as `std.lt` for ckw; no fields are read here.
    /// </summary>
    internal static unsafe void cka(std.lm *a) {
        ckw((std.lt *)(a));
    }
    internal static lk ckb(Weldalio.Core.InfoService.QuoteTableDataHandler t) {
        return new lk(t);
    }
    internal static unsafe void ckc(std.lo *a) {
        cks((std.ls *)(a));
    }
    internal static unsafe void ckd(std.ls *a) {
        cks(a);
    }
    internal static unsafe void cke(std.lt *a) {
        ckw(a);
    }
    internal static unsafe void ckf(std.ll* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    internal static unsafe void cki(std.lu* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    /// <summary>
    /// Rebuilds the GCHandle from the value in the first word, frees it, and nulls the word so no
    /// later read sees the freed handle value. It must follow clt or cli storing that handle. After
    /// the free, this handle no longer keeps the delegate alive.
    /// </summary>
    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void ckn(lv *a) {
        IntPtr _H = new IntPtr(*(void**)a);
        GCHandle _Handle = (GCHandle)(_H);
        _Handle.Free();
        *(void**)a = null;
    }
    /// <summary>
    /// Returns the address 8 bytes into `a`, viewed as `std.lo`; cla does the same for `ln`.
    /// </summary>
    internal static unsafe std.lo* cko(lp* a) {
        return (std.lo *)((byte*)a + 8);
    }
    /// <summary>
    /// Loads the `lp` pointer stored in the first word of `a` and forwards it with `b` to clz. cql
    /// and cqs use the same route.
    /// </summary>
    internal static unsafe void ckq(n.__l2.lq* a, std.lw* b) {
        clz(*(lp**)a, b);
    }
    /// <summary>
    /// Stores `_This` in the first word so ckq, cql and cqs can later reach it.
    /// </summary>
    internal static unsafe n.__l2.lq *ckr(n.__l2.lq *a, lp* _This) {
        *(lp**)a = _This;
        return a;
    }
    /// <summary>
    /// Nulls only the pointer at offset 36, leaving the other bytes as they were. cky, ckg and ckh
    /// do the same for their types.
    /// </summary>
    internal static unsafe std.ls *cku(std.ls *a) {
        *(void**)((byte*)a + 36) = null;
        return a;
    }
    internal static unsafe void ckv(std.lx* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    internal static unsafe std.lt *cky(std.lt *a) {
        *(void**)((byte*)a + 36) = null;
        return a;
    }
    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void ckz(ly *a) {
        IntPtr _H = new IntPtr(*(void**)a);
        GCHandle _Handle = (GCHandle)(_H);
        _Handle.Free();
        *(void**)a = null;
    }
    internal static unsafe std.lm* cla(ln* a) {
        return (std.lm *)((byte*)a + 8);
    }
    internal static unsafe void clc(w.__l2.lr* a, std.lz* b) {
        cmb(*(ln**)a, b);
    }
    internal static unsafe w.__l2.lr *cld(w.__l2.lr *a, ln* _This) {
        *(ln**)a = _This;
        return a;
    }
    internal static unsafe void cle(std.ma* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    internal static unsafe Weldalio.Native.info_service* clf(std.ll* a) {
        return *(Weldalio.Native.info_service**)a;
    }
    /// <summary>
    /// Nulls both words before cmd, so cmd starts from an empty pair; this mirrors cjq for `std.ll`
    /// and `std.ma`.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.ll *clg(std.ll *a, std.ll *_Other) {
        *(void**)a = null;
        *(void**)((byte*)a + 4) = null;
        cmd((std.ma*)a, (std.ma*)_Other);
        return a;
    }
    /// <summary>
    /// Releases as ckf does, then frees the 8 bytes of `a` only when bit 0 of `A_0` is set, the
    /// same scheme as cjr.
    /// </summary>
    internal static unsafe void* clh(std.ll *a, uint A_0) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
        if ((A_0 & 1) != 0)
        {
            delete((void *)(a), 8U);
        }
        return (void *)(a);
    }
    /// <summary>
    /// Allocates a normal GCHandle for `t`, which keeps the delegate alive while native memory
    /// refers to it. The handle value is placed in the first word of `a`, where cmf reads it back
    /// and ckn later frees it.
    /// </summary>
    internal static unsafe lv *cli(lv *a, Weldalio.Core.InfoService.QuoteTableDataHandler t) {
        IntPtr _T = (IntPtr)(GCHandle.Alloc((object)t));
        *(void**)a = _T.ToPointer();
        return a;
    }
    internal static unsafe void* clj(std.ls* a) {
        return((void *)(a));
    }
    /// <summary>
    /// Stores `_Ptr` at offset 36, the same slot that cll reads and that clm and cln test.
    /// </summary>
    internal static unsafe void clk(std.ls* a, std.mb* _Ptr) {
        *(std.mb**)((byte*)a + 36) = _Ptr;
    }
    internal static unsafe std.mb* cll(std.ls* a) {
        return *(std.mb**)((byte*)a + 36);
    }
    /// <summary>
    /// Returns true only when the offset-36 pointer equals the address of `a` itself. Together with
    /// cln's null test, this separates three states: null, pointing back at `a`, or pointing
    /// elsewhere.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool clm(std.ls *a) {
        return *(void**)((byte*)a + 36) == a;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cln(std.ls* a) {
        return *(void**)((byte*)a + 36) == null;
    }
    internal static unsafe void* clo(std.lt* a) {
        return((void *)(a));
    }
    /// <summary>
    /// Stores at offset 36 of `std.lt`; clq, clr and cls read and test this slot the same way as
    /// their `std.ls` counterparts.
    /// </summary>
    internal static unsafe void clp(std.lt* a, std.mc* _Ptr) {
        *(std.mc**)((byte*)a + 36) = _Ptr;
    }
    internal static unsafe std.mc* clq(std.lt* a) {
        return *(std.mc**)((byte*)a + 36);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool clr(std.lt *a) {
        return *(void**)((byte*)a + 36) == a;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cls(std.lt* a) {
        return *(void**)((byte*)a + 36) == null;
    }
    /// <summary>
    /// Allocates a GCHandle for `t` exactly as cli does; cmg reads it back and ckz frees it.
    /// </summary>
    internal static unsafe ly *clt(ly *a, Weldalio.Core.on_info_data_handler t) {
        IntPtr _T = (IntPtr)(GCHandle.Alloc((object)t));
        *(void**)a = _T.ToPointer();
        return a;
    }
    internal static unsafe Weldalio.Native.info_service* clu(std.ma* a) {
        return *(Weldalio.Native.info_service**)a;
    }
    /// <summary>
    /// Resets `std.ma` to an empty pair so that cme or cne and cle treat it as holding nothing.
    /// </summary>
    internal static unsafe std.ma* clv(std.ma* a) {
        *(void**)a = null;
        *(void**)((byte*)a + 4) = null;
        return a;
    }
    internal static unsafe std.lm *ckg(std.lm *a) {
        *(void**)((byte*)a + 36) = null;
        return a;
    }
    internal static unsafe std.lo *ckh(std.lo *a) {
        *(void**)((byte*)a + 36) = null;
        return a;
    }
    internal static unsafe void* gfk(std.ls* a) {
        return (void*)a;
    }
    internal static unsafe void* gfl(std.lt* a) {
        return (void*)a;
    }
    internal static unsafe std.lz *clw(std.lz *a) {
        return (a);
    }
    /// <summary>
    /// Empties `a`, then calls cmz with `a` viewed as `std.lh` and `_Other` viewed as `std.lx`.
    /// </summary>
    internal static unsafe std.bf* clx(std.bf* a, std.lu* _Other) {
        *(void**)a = null;
        *(void**)((byte*)a + 4) = null;
        cmz((std.lh*)a, (std.lx*)_Other);
        return a;
    }
    internal static unsafe std.lw *cly(std.lw *a) {
        return (a);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cme(std.ll *_Left, void *__unnamed001) {
        return *(void**)_Left != null;
    }
    /// <summary>
    /// Casts the stored value back to a GCHandle and casts its `Target` to `QuoteTableDataHandler`.
    /// The word must still hold a handle from cli; after ckn has nulled it, there is no handle to
    /// read.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Weldalio.Core.InfoService.QuoteTableDataHandler cmf(lv *a) {
        IntPtr _H = new IntPtr(*(void**)a);
        GCHandle _Handle = (GCHandle)(_H);
        return (Weldalio.Core.InfoService.QuoteTableDataHandler)_Handle.Target;
    }
    [SecuritySafeCritical]
    internal static unsafe Weldalio.Core.on_info_data_handler cmg(ly *a) {
        IntPtr _H = new IntPtr(*(void**)a);
        GCHandle _Handle = (GCHandle)(_H);
        return (Weldalio.Core.on_info_data_handler)_Handle.Target;
    }
    /// <summary>
    /// Reinterprets both operands as `std.lt` and forwards them to cmt; cml does the same through
    /// cmq with `std.ls`.
    /// </summary>
    internal static unsafe void cmi(std.lm* a, std.lm* _Right) {
        cmt((std.lt*)a, (std.lt*)_Right);
    }
    internal static unsafe void cmj(std.lz* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    /// <summary>
    /// Transfers both words from `_Right` to `a`, then nulls `_Right`. A later cmj on `_Right` sees
    /// zero at offset 4 and skips bry, so the reference is released once, through `a`. For example,
    /// with `_Right` holding (P, R), `a` becomes (P, R) and `_Right` becomes (null, null).
    /// </summary>
    internal static unsafe std.lz* cmk(std.lz* a, std.lz* _Right) {
        *(void**)a = *(void**)_Right;
        *(void**)((byte*)a + 4) = *(void**)((byte*)_Right + 4);
        *(void**)_Right = null;
        *(void**)((byte*)_Right + 4) = null;
        return a;
    }
    internal static unsafe void cml(std.lo* a, std.lo* _Right) {
        cmq((std.ls*)a, (std.ls*)_Right);
    }
    internal static unsafe void cmm(std.lw* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    /// <summary>
    /// Performs the same two-word transfer as cmk, for `std.lw`; its release counterpart is cmm.
    /// </summary>
    internal static unsafe std.lw* cmn(std.lw* a, std.lw* _Right) {
        *(void**)a = *(void**)_Right;
        *(void**)((byte*)a + 4) = *(void**)((byte*)_Right + 4);
        *(void**)_Right = null;
        *(void**)((byte*)_Right + 4) = null;
        return a;
    }
    internal static unsafe void cmo(std.md* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    /// <summary>
    /// Performs the same two-word transfer as cmk, for `std.md`; its release counterpart is cmo.
    /// </summary>
    internal static unsafe std.md* cmp(std.md* a, std.md* _Right) {
        *(void**)a = *(void**)_Right;
        *(void**)((byte*)a + 4) = *(void**)((byte*)_Right + 4);
        *(void**)_Right = null;
        *(void**)((byte*)_Right + 4) = null;
        return a;
    }
    internal static unsafe void cmr(std.me* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    /// <summary>
    /// Performs the same two-word transfer as cmk, for `std.me`; its release counterpart is cmr.
    /// </summary>
    internal static unsafe std.me* cms(std.me* a, std.me* _Right) {
        *(void**)a = *(void**)_Right;
        *(void**)((byte*)a + 4) = *(void**)((byte*)_Right + 4);
        *(void**)_Right = null;
        *(void**)((byte*)_Right + 4) = null;
        return a;
    }
    /// <summary>
    /// Replaces the stored pair the same way cjx does: the old offset-4 word is released first, and
    /// then the new reference and pointer are stored.
    /// </summary>
    internal static unsafe void cmu(std.ma* a, Weldalio.Native.info_service* _Other_ptr, std._Ref_count_base* _Other_rep) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
        *(std._Ref_count_base**)((byte*)a + 4) = _Other_rep;
        *(Weldalio.Native.info_service**)a = _Other_ptr;
    }
    internal static unsafe n.__l2.lq* cnb(n.__l2.lq* _Arg) {
        return _Arg;
    }
    internal static unsafe w.__l2.lr* cnd(w.__l2.lr* _Arg) {
        return _Arg;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cne(std.ll *_Left, void *__unnamed001) {
        return *(void**)_Left == null;
    }
    internal static unsafe std.lz* cnf(std.lz* _Arg) {
        return _Arg;
    }
    internal static unsafe std.lw* cng(std.lw* _Arg) {
        return _Arg;
    }
    internal static unsafe std.ls* cnh(std.ls* _Arg) {
        return _Arg;
    }
    internal static unsafe std.lt* cni(std.lt* _Arg) {
        return _Arg;
    }
    /// <summary>
    /// Tests whether the first word is non-null; cnm does the same for `std.mg`.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cnj(std.mf* a) {
        return *(void**)a != null;
    }
    internal static unsafe Weldalio.Native.text_info_data_pack* cnk(std.mf* a) {
        return *(Weldalio.Native.text_info_data_pack**)a;
    }
    internal static unsafe void cnl(std.mf* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cnm(std.mg* a) {
        return *(void**)a != null;
    }
    internal static unsafe Weldalio.Native.generic_info_data_pack* cnn(std.mg* a) {
        return *(Weldalio.Native.generic_info_data_pack**)a;
    }
    internal static unsafe void cno(std.mg* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    internal static unsafe Weldalio.Native.info_data_pack* cnp(std.lz* a) {
        return *(Weldalio.Native.info_data_pack**)a;
    }
    /// <summary>
    /// Reads the second word (offset 4), while cnr reads the first, so together they return the two
    /// stored item pointers.
    /// </summary>
    internal static unsafe Weldalio.Native.info_data_item* cnq(std.mh* a) {
        return *(Weldalio.Native.info_data_item**)((byte*)a + 4);
    }
    internal static unsafe Weldalio.Native.info_data_item* cnr(std.mh* a) {
        return *(Weldalio.Native.info_data_item**)a;
    }
    internal static unsafe Weldalio.Native.quotation_table_data_pack* cns(std.lw* a) {
        return *(Weldalio.Native.quotation_table_data_pack**)a;
    }
    /// <summary>
    /// Compares only the first words of the two operands; col is the equality form.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cnt(std.mi* a, std.mi* _Right) {
        return *(void**)a != *(void**)_Right;
    }
    /// <summary>
    /// Follows the pointer held in the first word and returns the address 16 bytes past it. cnx
    /// does the same for `std.mk`.
    /// </summary>
    internal static unsafe std.mj* cnv(std.mi* a) {
        return (std.mj*)(*(byte**)a + 16);
    }
    /// <summary>
    /// Runs cnu on `a` viewed as `std.mi` and then returns `a` for chaining.
    /// </summary>
    internal static unsafe std.mk* cnw(std.mk* a) {
        cnu((std.mi*)a);
        return a;
    }
    internal static unsafe std.mj* cnx(std.mk* a) {
        return (std.mj*)(*(byte**)a + 16);
    }
    /// <summary>
    /// Copies the first word of `a` into `b`; the two overloads differ only in the type of `b`.
    /// </summary>
    internal static unsafe std.mi* cny(std.ml* a, std.mi* b) {
        *(void**)b = *(void**)a;
        return b;
    }
    internal static unsafe std.mk* cny(std.ml* a, std.mk* b) {
        *(void**)b = *(void**)a;
        return b;
    }
    /// <summary>
    /// Takes the byte distance from the word at offset 0 to the word at offset 4 and shifts right
    /// by 3 to count 8-byte elements. For example, 0x1000 and 0x1018 are 24 bytes apart, which
    /// gives 3.
    /// </summary>
    internal static unsafe uint coa(std.mm* a) {
        return (uint)((*(byte**)((byte*)a + 4) - *(byte**)a) >> 3);
    }
    /// <summary>
    /// Returns the word at offset 4, while coc returns the word at offset 0; these are the same two
    /// values coa subtracts.
    /// </summary>
    internal static unsafe std.mn* cob(std.mm* a) {
        return *(std.mn**)((byte*)a + 4);
    }
    internal static unsafe std.mn* coc(std.mm* a) {
        return *(std.mn**)a;
    }
    internal static unsafe void cod(std.mo* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    internal static unsafe Weldalio.Native.text_info_data_pack* coe(std.mo* a) {
        return *(Weldalio.Native.text_info_data_pack**)a;
    }
    internal static unsafe void cof(std.mp* a) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
    }
    internal static unsafe Weldalio.Native.generic_info_data_pack* cog(std.mp* a) {
        return *(Weldalio.Native.generic_info_data_pack**)a;
    }
    internal static unsafe Weldalio.Native.quotation_table_data_pack* coh(std.md* a) {
        return *(Weldalio.Native.quotation_table_data_pack**)a;
    }
    internal static unsafe Weldalio.Native.info_data_pack* coi(std.me* a) {
        return *(Weldalio.Native.info_data_pack**)a;
    }
    /// <summary>
    /// Returns the address of the second word rather than its value, so callers can write through
    /// it. cok does the same for the first word.
    /// </summary>
    internal static unsafe Weldalio.Native.info_data_item** coj(std.mq* a) {
        return (Weldalio.Native.info_data_item**)((byte*)a + 4);
    }
    internal static unsafe Weldalio.Native.info_data_item** cok(std.mq* a) {
        return (Weldalio.Native.info_data_item**)a;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool col(std.mi* a, std.mi* _Right) {
        return *(void**)a == *(void**)_Right;
    }
    /// <summary>
    /// Stores `_Pnode` as the position; `_Plist` is accepted but not read. con does the same for
    /// `std.mk`.
    /// </summary>
    internal static unsafe std.mi* com(std.mi* a, std.mr* _Pnode, std.ms* _Plist) {
        *(std.mr**)a = _Pnode;
        return a;
    }
    internal static unsafe std.mk* con(std.mk* a, std.mr* _Pnode, std.ms* _Plist) {
        *(std.mr**)a = _Pnode;
        return a;
    }
    /// <summary>
    /// Reinterprets `a` as a pointer to its first word; gfm is identical, and coq instead
    /// dereferences the first word of `a`.
    /// </summary>
    internal static unsafe std.mr** cop(std.mt* a) {
        return (std.mr**)a;
    }
    internal static unsafe std.mr ** gfm(std.mt* a) {
        return (std.mr **)a;
    }
    internal static unsafe std.mr** coq(std.ml* a) {
        return *(std.mr***)a;
    }
    /// <summary>
    /// Returns the address of the word at offset 4; gfn is identical, while cos and gfo return the
    /// offset-0 address.
    /// </summary>
    internal static unsafe std.mn** cor(std.mu* a) {
        return (std.mn**)((byte*)a + 4);
    }
    internal static unsafe std.mn** gfn(std.mu* a) {
        return (std.mn**)((byte*)a + 4);
    }
    internal static unsafe std.mn** cos(std.mu* a) {
        return (std.mn**)a;
    }
    internal static unsafe std.mn** gfo(std.mu* a) {
        return (std.mn**)a;
    }
    /// <summary>
    /// cot through gft only reinterpret a pointer as another type and read no memory.
    /// </summary>
    internal static unsafe std.mv* cot(std.mq* a) {
        return (std.mv*)a;
    }
    internal static unsafe std.ms* cou(std.mt* a) {
        return (std.ms*)a;
    }
    internal static unsafe std.ms* gfp(std.mt* a) {
        return (std.ms*)a;
    }
    internal static unsafe std.mw* cov(std.mu* a) {
        return (std.mw*)a;
    }
    internal static unsafe std.mw* gfq(std.mu* a) {
        return (std.mw*)a;
    }
    internal static unsafe std.mv* cow(std.mx* a) {
        return (std.mv*)a;
    }
    internal static unsafe std.mz* cox(std.my* a) {
        return (std.mz*)a;
    }
    internal static unsafe std.mz* gfr(std.my* a) {
        return (std.mz*)a;
    }
    internal static unsafe std.ms* coy(std.mz* a) {
        return (std.ms*)a;
    }
    internal static unsafe std.ms* gfs(std.mz* a) {
        return (std.ms*)a;
    }
    internal static unsafe std.mw* coz(std.na* a) {
        return (std.mw*)a;
    }
    internal static unsafe std.mw* gft(std.na* a) {
        return (std.mw*)a;
    }
    internal static unsafe n.__l2.lq* cpa(n.__l2.lq* _Arg) {
        return _Arg;
    }
    internal static unsafe w.__l2.lr* cpc(w.__l2.lr* _Arg) {
        return _Arg;
    }
    /// <summary>
    /// Tests the first word for non-null, ignoring the second parameter; cqg is the negation.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cpg(std.lz *_Left, void *__unnamed001) {
        return *(void**)_Left != null;
    }
    /// <summary>
    /// Calls bqj on `a` with 1 and 8 only when `_Dealloc` is true; otherwise nothing happens. cpn
    /// does the same for `std.nc`.
    /// </summary>
    internal static unsafe void cph(std.nb* a, [MarshalAs(UnmanagedType.U1)] bool _Dealloc) {
        if (_Dealloc)
        {
            bqj((void*)a, 1u, 8u);
        }
    }
    /// <summary>
    /// Returns the address 4 bytes into `a`, the slot whose pointer cpk reads.
    /// </summary>
    internal static unsafe void* cpi(std.nb* a) {
        return (void*)((byte*)a + 4);
    }
    /// <summary>
    /// Loads the `ln` pointer stored at offset 4 and forwards it with `b` to cmb. cpq does the same
    /// through clz for `lp`.
    /// </summary>
    internal static unsafe void cpk(std.nb* a, std.lz* b) {
        cmb(*(ln**)((byte*)a + 4), b);
    }
    internal static unsafe void cpn(std.nc* a, [MarshalAs(UnmanagedType.U1)] bool _Dealloc) {
        if (_Dealloc)
        {
            bqj((void*)a, 1u, 8u);
        }
    }
    internal static unsafe void* cpo(std.nc* a) {
        return (void*)((byte*)a + 4);
    }
    internal static unsafe void cpq(std.nc* a, std.lw* b) {
        clz(*(lp**)((byte*)a + 4), b);
    }
    /// <summary>
    /// Resets the pair to empty so that cnj reports false and cnl skips bry; cpu, cpy and cpz do
    /// the same for their types.
    /// </summary>
    internal static unsafe std.mf* cpt(std.mf* a) {
        *(void**)a = null;
        *(void**)((byte*)a + 4) = null;
        return a;
    }
    internal static unsafe std.mg* cpu(std.mg* a) {
        *(void**)a = null;
        *(void**)((byte*)a + 4) = null;
        return a;
    }
    internal static unsafe Weldalio.Native.info_data_pack* cpv(std.lz* a) {
        return *(Weldalio.Native.info_data_pack**)a;
    }
    internal static unsafe std.mo* cpy(std.mo* a) {
        *(void**)a = null;
        *(void**)((byte*)a + 4) = null;
        return a;
    }
    internal static unsafe std.mp* cpz(std.mp* a) {
        *(void**)a = null;
        *(void**)((byte*)a + 4) = null;
        return a;
    }
    /// <summary>
    /// Returns true whatever the argument; the overloads of cqa and cqc below do the same.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cqa(n.__l2.lq* _Arg) {
        return true;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cqc(w.__l2.lr* _Arg) {
        return true;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cqg(std.lz *_Left, void *__unnamed001) {
        return *(void**)_Left == null;
    }
    internal static unsafe w.__l2.lr* cqh(w.__l2.lr* _Val) {
        return _Val;
    }
    internal static unsafe void cqi(w.__l2.lr* a, std.lz* b) {
        cmb(*(ln**)a, b);
    }
    internal static unsafe n.__l2.lq* cqk(n.__l2.lq* _Val) {
        return _Val;
    }
    internal static unsafe void cql(n.__l2.lq* a, std.lw* b) {
        clz(*(lp**)a, b);
    }
    internal static unsafe n.__l2.lq* cqr(n.__l2.lq* _Arg) {
        return _Arg;
    }
    internal static unsafe void cqs(n.__l2.lq* _Obj, std.lw* a) {
        clz(*(lp**)_Obj, a);
    }
    internal static unsafe w.__l2.lr* cqt(w.__l2.lr* _Arg) {
        return _Arg;
    }
    internal static unsafe void cqu(w.__l2.lr* _Obj, std.lz* a) {
        cmb(*(ln**)_Obj, a);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cqa(n.__l2.lq* A_0, std.bj A_1) {
        return true;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool cqc(w.__l2.lr* A_0, std.bj A_1) {
        return true;
    }
    internal static unsafe w.__l2.lr* cqx(w.__l2.lr* _Arg) {
        return _Arg;
    }
    internal static unsafe n.__l2.lq* cqy(n.__l2.lq* _Arg) {
        return _Arg;
    }
    /// <summary>
    /// Replaces the stored `text_info_data_pack` pair in the same release-then-store order as cjx,
    /// so the old reference is handled before `_Other_rep` is written.
    /// </summary>
    internal static unsafe void crb(std.mo* a, Weldalio.Native.text_info_data_pack* _Other_ptr, std._Ref_count_base* _Other_rep) {
        uint _Bits = *(uint*)((byte*)a + 4);
        if (_Bits != 0)
        {
            bry(_Bits);
        }
        *(std._Ref_count_base**)((byte*)a + 4) = _Other_rep;
        *(Weldalio.Native.text_info_data_pack**)a = _Other_ptr;
    }
}
