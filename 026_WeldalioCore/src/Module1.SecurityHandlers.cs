internal unsafe partial class Module1
{
    /// <summary>
    /// dta, dtc and dte ignore both arguments and always return true. The U1 attribute marshals the
    /// result to native code as a single byte.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool dta(m.__l2.ts* self, std.bj tag) => true;

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool dtc(ad.__l2.tt* self, std.bj tag) => true;

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool dte(p.__l2.tu* self, std.bj tag) => true;

    /// <summary>
    /// Stores the address of _This_arg in the first four bytes of self and returns self. The tag
    /// argument is not read. dvg reads that word back.
    /// </summary>
    internal static unsafe std.ul* dum(std.ul* self, std._Exact_args_t tag, std.gp* _This_arg)
    {
        *(int*)self = (int)_This_arg;
        return self;
    }

    /// <summary>
    /// duq, dur and dus each return their argument unchanged.
    /// </summary>
    internal static unsafe p.__l2.tu* duq(p.__l2.tu* _Arg) => _Arg;

    internal static unsafe ad.__l2.tt* dur(ad.__l2.tt* _Arg) => _Arg;

    internal static unsafe m.__l2.ts* dus(m.__l2.ts* _Arg) => _Arg;

    /// <summary>
    /// Runs duf on the same memory viewed as std.hb, then returns the original pointer so the
    /// caller can keep using it as std.hc.
    /// </summary>
    internal static unsafe std.hc* duu(std.hc* self)
    {
        duf((std.hb*)self);
        return self;
    }

    /// <summary>
    /// Returns the constant 67108863 whatever self holds. duw below returns the same value for
    /// std.gv.
    /// </summary>
    internal static unsafe uint duv(std.ci* self) => 67108863u;

    internal static unsafe uint duw(std.gv* self) => 67108863u;

    /// <summary>
    /// Reads the first four bytes of _Obj as an int and passes it with data to dpx. duy and duz do
    /// the same with dpz and dqb.
    /// </summary>
    internal static unsafe void dux(m.__l2.ts* _Obj, Weldalio.Native.quotation_market_changed_data* data) => dpx(*(int*)_Obj, data);

    internal static unsafe void duy(ad.__l2.tt* _Obj, std.ud* data) => dpz(*(int*)_Obj, data);

    internal static unsafe void duz(p.__l2.tu* _Obj, std.lw* data) => dqb(*(int*)_Obj, data);

    /// <summary>
    /// dva returns self unchanged and does not read the tag.
    /// </summary>
    internal static unsafe std.um* dva(std.um* self, std._Exact_args_t tag) => self;

    /// <summary>
    /// Same pattern as dum: the address of _Arg goes into the first word of self, and self is
    /// returned.
    /// </summary>
    internal static unsafe std.ur* dvb(std.ur* self, std.gp* _Arg)
    {
        *(int*)self = (int)_Arg;
        return self;
    }

    /// <summary>
    /// Returns _Node unchanged. Neither self nor the third argument is used.
    /// </summary>
    internal static unsafe std.gy* dvd(std.ci* self, std.gy* _Node, std.ha* unused) => _Node;

    internal static unsafe std.ul* dvf(std.ul* _Arg) => _Arg;

    /// <summary>
    /// Reads the first four-byte word of _Tuple and reinterprets it as a std.gp pointer. This
    /// undoes the write made by dum.
    /// </summary>
    internal static unsafe std.gp* dvg(std.ul* _Tuple) => (std.gp*)*(int*)_Tuple;

    internal static unsafe std.gp* dvh(std.gp* _Arg) => _Arg;

    /// <summary>
    /// Both dvi overloads return self untouched, and the other argument is ignored.
    /// </summary>
    internal static unsafe std.um* dvi(std.um* self, std.um* other) => self;

    internal static unsafe std.um* dvi(std.um* self) => self;

    /// <summary>
    /// Returns true only when dvk gives a negative result, which turns a three-way comparison into
    /// a less-than test.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dvl(std.gp* _Left, std.gp* _Right) => dvk(_Left, _Right) < 0;

    /// <summary>
    /// dvm, dvn, dvo and dvp have empty bodies. Calling them changes no memory.
    /// </summary>
    internal static unsafe void dvm(std.uz* self) { }

    internal static unsafe void dvn(uint* first, uint* last, std.va* allocator, std.bi flag) { }

    internal static unsafe void dvo(uint* _First, uint* _Last, std.va* _Al) { }

    internal static unsafe void dvp(std.ua* self, uint* _First, uint* _Last) { }

    /// <summary>
    /// Passes the buffer, the element count and an element size of 4 (one uint) to bqj. The self
    /// argument is not used.
    /// </summary>
    internal static unsafe void dvq(std.va* self, uint* _Ptr, uint _Count) => bqj((void*)_Ptr, _Count, 4u);

    /// <summary>
    /// dvr, dvs, dvu and dvv return the same address reinterpreted as another type. Nothing is read
    /// or written.
    /// </summary>
    internal static unsafe std.va* dvr(std.vb* self) => (std.va*)self;

    internal static unsafe std.va* dvs(std.uz* self) => (std.va*)self;

    /// <summary>
    /// std.uz is treated as three four-byte pointer slots at offsets 0, 4 and 8. dvt and ggz return
    /// the slot at 8, dvw and ghc the slot at 0, and dvy the slot at 4.
    /// </summary>
    internal static unsafe uint** dvt(std.uz* self) => (uint**)((nint)self + 8);

    internal static unsafe std.vc* dvu(std.vb* self) => (std.vc*)self;

    internal static unsafe std.vc* dvv(std.uz* self) => (std.vc*)self;

    internal static unsafe uint** dvw(std.uz* self) => (uint**)self;

    /// <summary>
    /// Subtracts the word at offset 0 from the word at offset 8 and shifts right by 2 to turn bytes
    /// into uint slots. For example, 0x1000 and 0x1010 give 16 bytes, so 4.
    /// </summary>
    internal static unsafe uint dvx(std.ua* self) => (uint)((*(int*)((nint)self + 8) - *(int*)self) >> 2);

    internal static unsafe uint** ghc(std.uz* self) => (uint**)self;

    internal static unsafe uint** dvy(std.uz* self) => (uint**)((nint)self + 4);

    internal static unsafe std.vc* gha(std.vb* self) => (std.vc*)self;

    internal static unsafe std.vc* ghb(std.uz* self) => (std.vc*)self;

    internal static unsafe uint** ggz(std.uz* self) => (uint**)((nint)self + 8);

    /// <summary>
    /// Releases the buffer described by the three slots and resets them. Because of the reset, a
    /// second call finds zero and does nothing.
    /// </summary>
    internal static unsafe void dvz(std.ua* self)
    {
        uint _My_data = (uint)(*(int*)self);
        // A zero start pointer means nothing was allocated, so bqj is skipped and the slots are
        // left as they are.
        if (_My_data != 0)
        {
            // The count comes from the offset-8 end minus the start, divided by 4. A start of
            // 0x2000 and an end of 0x2020 give 8 elements of size 4. All three slots are then
            // cleared.
            bqj((void*)_My_data, (uint)((int)((uint)(*(int*)((nint)self + 8)) - _My_data) >> 2), 4u);
            *(int*)self = 0;
            *(int*)((nint)self + 4) = 0;
            *(int*)((nint)self + 8) = 0;
        }
    }

    /// <summary>
    /// dwa is only a forwarder to dvz, so the two behave the same.
    /// </summary>
    internal static unsafe void dwa(std.ua* self) => dvz(self);

    /// <summary>
    /// Wraps the managed handler in a new ve. dwd, ebf and edy do the same for vf, wl and wz.
    /// </summary>
    internal static ve dwb(Weldalio.Core.on_keyboard_elf_data_handler t) => new ve(t);

    /// <summary>
    /// Views self as std.vo and hands it to dww. dwg calls dww directly, and dwe and dwf both end
    /// in dwo.
    /// </summary>
    internal static unsafe void dwc(std.vh* self) => dww((std.vo*)self);

    internal static vf dwd(Weldalio.Core.on_securities_data_handler t) => new vf(t);

    internal static unsafe void dwe(std.vj* self) => dwo((std.vn*)self);

    internal static unsafe void dwf(std.vn* self) => dwo(self);

    internal static unsafe void dwg(std.vo* self) => dww(self);

    /// <summary>
    /// Only the word at offset 4 is examined. If it is nonzero it goes to bry, and offset 0 is left
    /// alone. dxe, dyi, dyl, dyn, dyq, ebi, ebu, eco, ecq, eea and eek repeat this pattern.
    /// </summary>
    internal static unsafe void dwj(std.vg* self)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
    }

    /// <summary>
    /// Zeroes the word at offset 36. dxm then reports true and dxk yields a null pointer until dxj
    /// stores a value.
    /// </summary>
    internal static unsafe std.vn* dwq(std.vn* self)
    {
        *(int*)((nint)self + 36) = 0;
        return self;
    }

    /// <summary>
    /// Frees the GCHandle whose value dxn stored in the first word, then zeroes that word. A later
    /// call would convert zero to a GCHandle, and that conversion throws InvalidOperationException.
    /// </summary>
    [global::System.Security.SecurityCritical]
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void dwr(vp* self)
    {
        // The stored value is a 32-bit int. It is widened to an IntPtr before being converted back
        // into a GCHandle.
        nint @this = new global::System.IntPtr(*(int*)self);
        global::System.Runtime.InteropServices.GCHandle @this1 = (global::System.Runtime.InteropServices.GCHandle)@this;
        @this1.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Returns the address eight bytes into vk as a std.vj. dxa, ebq and eeg apply the same offset
    /// to vi, wo and xc.
    /// </summary>
    internal static unsafe std.vj* dws(vk* self) => (std.vj*)((nint)self + 8);

    /// <summary>
    /// Reads the int stored in the first word of self and forwards it with data to dxy. dwv is the
    /// method that fills that word.
    /// </summary>
    internal static unsafe void dwu(ac.__l2.vl* self, std.vq* data) => dxy(*(int*)self, data);

    /// <summary>
    /// Stores the address of _This in the first word so that later dwu, ear, eay and ebd calls can
    /// pass it on.
    /// </summary>
    internal static unsafe ac.__l2.vl* dwv(ac.__l2.vl* self, vk* _This)
    {
        *(int*)self = (int)_This;
        return self;
    }

    /// <summary>
    /// Like dwq, this clears offset 36 for std.vo so that dxs reports true afterwards.
    /// </summary>
    internal static unsafe std.vo* dwy(std.vo* self)
    {
        *(int*)((nint)self + 36) = 0;
        return self;
    }

    /// <summary>
    /// Counterpart of dwr for handles made by dxt: it frees the handle and zeroes the word. The
    /// same throw applies on a second call.
    /// </summary>
    [global::System.Security.SecurityCritical]
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void dwz(vr* self)
    {
        nint @this = new global::System.IntPtr(*(int*)self);
        global::System.Runtime.InteropServices.GCHandle @this1 = (global::System.Runtime.InteropServices.GCHandle)@this;
        @this1.Free();
        *(int*)self = 0;
    }

    internal static unsafe std.vh* dxa(vi* self) => (std.vh*)((nint)self + 8);

    /// <summary>
    /// Forwards the first word of self with data to dya. dxd must have stored that word beforehand.
    /// </summary>
    internal static unsafe void dxc(ab.__l2.vm* self, std.vs* data) => dya(*(int*)self, data);

    internal static unsafe ab.__l2.vm* dxd(ab.__l2.vm* self, vi* _This)
    {
        *(int*)self = (int)_This;
        return self;
    }

    internal static unsafe void dxe(std.vt* self)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
    }

    /// <summary>
    /// Reinterprets the first word of self as a securities_service pointer. The word at offset 4 is
    /// not consulted.
    /// </summary>
    internal static unsafe Weldalio.Native.securities_service* dxf(std.vg* self) => (Weldalio.Native.securities_service*)*(int*)self;

    /// <summary>
    /// Both words are zeroed before dyc runs, so dyc starts from an empty pair and whatever it
    /// copies from _Other is all self ends up holding.
    /// </summary>
    internal static unsafe std.vg* dxg(std.vg* self, std.vg* _Other)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;

        dyc((std.vt*)self, (std.vt*)_Other);
        return self;
    }

    /// <summary>
    /// Passes the offset-4 word to bry when it is nonzero. When bit 0 of flags is set, the 8-byte
    /// object (two four-byte words) is also deleted. self is returned either way, so callers must
    /// not dereference it after a delete.
    /// </summary>
    internal static unsafe void* dxh(std.vg* self, uint flags)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
        if ((flags & 1) != 0)
        {
            delete((void*)self, 8u);
        }
        return (void*)self;
    }

    internal static unsafe void* dxi(std.vn* self) => (void*)self;

    /// <summary>
    /// Stores _Ptr at offset 36, which is the slot read by dxk, dxl and dxm.
    /// </summary>
    internal static unsafe void dxj(std.vn* self, std.vu* _Ptr)
        => *(int*)((nint)self + 36) = (int)_Ptr;

    internal static unsafe std.vu* dxk(std.vn* self) => (std.vu*)*(int*)((nint)self + 36);

    /// <summary>
    /// True when the word at offset 36 holds self's own address, meaning the slot points back into
    /// this object.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dxl(std.vn* self) => *(int*)((nint)self + 36) == (nint)self;

    /// <summary>
    /// True when offset 36 is zero, for example after dwq or dwh.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dxm(std.vn* self) => *(int*)((nint)self + 36) == 0;

    /// <summary>
    /// GCHandle.Alloc creates a normal handle, which keeps the delegate from being collected until
    /// the handle is freed. Its value is written into the first word, and dwr must free it exactly
    /// once. dye reads the delegate back.
    /// </summary>
    internal static unsafe vp* dxn(vp* self, Weldalio.Core.on_securities_data_handler t)
    {
        global::System.IntPtr h = global::System.Runtime.InteropServices.GCHandle.ToIntPtr(global::System.Runtime.InteropServices.GCHandle.Alloc(t));
        *(int*)self = (int)h.ToPointer();
        return self;
    }

    internal static unsafe void* dxo(std.vo* self) => (void*)self;

    internal static unsafe void dxp(std.vo* self, std.vv* _Ptr)
        => *(int*)((nint)self + 36) = (int)_Ptr;

    internal static unsafe std.vv* dxq(std.vo* self) => (std.vv*)*(int*)((nint)self + 36);

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dxr(std.vo* self) => *(int*)((nint)self + 36) == (nint)self;

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dxs(std.vo* self) => *(int*)((nint)self + 36) == 0;

    /// <summary>
    /// Same as dxn but for the keyboard handler. dyf reads the delegate back and dwz frees the
    /// handle.
    /// </summary>
    internal static unsafe vr* dxt(vr* self, Weldalio.Core.on_keyboard_elf_data_handler t)
    {
        global::System.IntPtr h = global::System.Runtime.InteropServices.GCHandle.ToIntPtr(global::System.Runtime.InteropServices.GCHandle.Alloc(t));
        *(int*)self = (int)h.ToPointer();
        return self;
    }

    internal static unsafe Weldalio.Native.securities_service* dxu(std.vt* self) => (Weldalio.Native.securities_service*)*(int*)self;

    /// <summary>
    /// Resets both words to zero and returns self, leaving an empty pair for later use.
    /// </summary>
    internal static unsafe std.vt* dxv(std.vt* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        return self;
    }

    /// <summary>
    /// dwh and dwi clear offset 36 in the same way dwq does.
    /// </summary>
    internal static unsafe std.vh* dwh(std.vh* self)
    {
        *(int*)((nint)self + 36) = 0;
        return self;
    }

    internal static unsafe std.vj* dwi(std.vj* self)
    {
        *(int*)((nint)self + 36) = 0;
        return self;
    }

    internal static unsafe void* ghe(std.vn* self) => (void*)self;

    internal static unsafe void* ghf(std.vo* self) => (void*)self;

    internal static unsafe std.vs* dxw(std.vs* _Arg) => _Arg;

    internal static unsafe std.vq* dxx(std.vq* _Arg) => _Arg;

    /// <summary>
    /// True when the first word is nonzero. dzc is the exact negation, and eck and ecy do the same
    /// for std.wm.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dyd(std.vg* _Left, void* unused) => *(int*)_Left != 0;

    /// <summary>
    /// Recovers the delegate through the handle stored by dxn. The cast throws InvalidCastException
    /// if the handle's target is of another type.
    /// </summary>
    [global::System.Security.SecuritySafeCritical]
    internal static unsafe Weldalio.Core.on_securities_data_handler dye(vp* self)
    {
        nint h = new global::System.IntPtr(*(int*)self);
        global::System.Runtime.InteropServices.GCHandle gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (Weldalio.Core.on_securities_data_handler)gch.Target;
    }

    [global::System.Security.SecuritySafeCritical]
    internal static unsafe Weldalio.Core.on_keyboard_elf_data_handler dyf(vr* self)
    {
        nint h = new global::System.IntPtr(*(int*)self);
        global::System.Runtime.InteropServices.GCHandle gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (Weldalio.Core.on_keyboard_elf_data_handler)gch.Target;
    }

    /// <summary>
    /// Reinterprets both arguments as std.vo and delegates to dys.
    /// </summary>
    internal static unsafe void dyh(std.vh* self, std.vh* _Right) => dys((std.vo*)self, (std.vo*)_Right);

    internal static unsafe void dyi(std.vs* self)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
    }

    /// <summary>
    /// Moves both words from _Right into self, then zeroes _Right. A later dyi on _Right then finds
    /// zero at offset 4 and skips bry, so only self releases the value. dym, dyo, dyr, ecp and ecr
    /// follow the same pattern.
    /// </summary>
    internal static unsafe std.vs* dyj(std.vs* self, std.vs* _Right)
    {
        *(int*)self = *(int*)_Right;
        *(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
        return self;
    }

    internal static unsafe void dyk(std.vj* self, std.vj* _Right) => dyp((std.vn*)self, (std.vn*)_Right);

    internal static unsafe void dyl(std.vq* self)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
    }

    internal static unsafe std.vq* dym(std.vq* self, std.vq* _Right)
    {
        *(int*)self = *(int*)_Right;
        *(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
        return self;
    }

    internal static unsafe void dyn(std.vw* self)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
    }

    internal static unsafe std.vw* dyo(std.vw* self, std.vw* _Right)
    {
        *(int*)self = *(int*)_Right;
        *(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
        return self;
    }

    internal static unsafe void dyq(std.vx* self)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
    }

    internal static unsafe std.vx* dyr(std.vx* self, std.vx* _Right)
    {
        *(int*)self = *(int*)_Right;
        *(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
        return self;
    }

    /// <summary>
    /// The old offset-4 word is handed to bry before anything is overwritten. The new rep then goes
    /// to offset 4 and the new pointer to offset 0. ect repeats this for selfstock_service.
    /// </summary>
    internal static unsafe void dyt(std.vt* self, Weldalio.Native.securities_service* _Other_ptr, std._Ref_count_base* _Other_rep)
    {
        uint _My_rep = (uint)(*(int*)((nint)self + 4));
        if (_My_rep != 0)
        {
            bry(_My_rep);
        }
        *(int*)((nint)self + 4) = (int)_Other_rep;
        *(int*)self = (int)_Other_ptr;
    }

    internal static unsafe ac.__l2.vl* dyz(ac.__l2.vl* _Arg) => _Arg;

    internal static unsafe ab.__l2.vm* dzb(ab.__l2.vm* _Arg) => _Arg;

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dzc(std.vg* _Left, void* unused) => *(int*)_Left == 0;

    internal static unsafe std.vs* dzd(std.vs* _Arg) => _Arg;

    internal static unsafe std.vq* dze(std.vq* _Arg) => _Arg;

    internal static unsafe std.vn* dzf(std.vn* _Arg) => _Arg;

    internal static unsafe std.vo* dzg(std.vo* _Arg) => _Arg;

    /// <summary>
    /// dzh, dzi, dzl and dzm each reinterpret the first word of their argument as a pack pointer.
    /// </summary>
    internal static unsafe Weldalio.Native.keyboard_elf_data_pack* dzh(std.vs* self) => (Weldalio.Native.keyboard_elf_data_pack*)*(int*)self;

    internal static unsafe Weldalio.Native.securities_data_pack* dzi(std.vq* self) => (Weldalio.Native.securities_data_pack*)*(int*)self;

    /// <summary>
    /// dzj reads the word at offset 4 and dzk the word at offset 0. Both are returned as
    /// keyboard_elf_data_item pointers.
    /// </summary>
    internal static unsafe Weldalio.Native.keyboard_elf_data_item* dzj(std.vy* self) => (Weldalio.Native.keyboard_elf_data_item*)*(int*)((nint)self + 4);

    internal static unsafe Weldalio.Native.keyboard_elf_data_item* dzk(std.vy* self) => (Weldalio.Native.keyboard_elf_data_item*)*(int*)self;

    internal static unsafe Weldalio.Native.securities_data_pack* dzl(std.vw* self) => (Weldalio.Native.securities_data_pack*)*(int*)self;

    internal static unsafe Weldalio.Native.keyboard_elf_data_pack* dzm(std.vx* self) => (Weldalio.Native.keyboard_elf_data_pack*)*(int*)self;

    /// <summary>
    /// dzn returns the address of the offset-4 slot and dzo the address of the offset-0 slot.
    /// Callers can therefore write through them.
    /// </summary>
    internal static unsafe Weldalio.Native.keyboard_elf_data_item** dzn(std.vz* self) => (Weldalio.Native.keyboard_elf_data_item**)((nint)self + 4);

    internal static unsafe Weldalio.Native.keyboard_elf_data_item** dzo(std.vz* self) => (Weldalio.Native.keyboard_elf_data_item**)self;

    internal static unsafe std.wa* dzp(std.vz* self) => (std.wa*)self;

    internal static unsafe std.wa* dzq(std.wb* self) => (std.wa*)self;

    internal static unsafe ac.__l2.vl* dzr(ac.__l2.vl* _Arg) => _Arg;

    internal static unsafe ab.__l2.vm* dzt(ab.__l2.vm* _Arg) => _Arg;

    /// <summary>
    /// Only when _Dealloc is true is self passed to bqj, with count 1 and size 8. Otherwise the
    /// call does nothing. eab and edf are identical.
    /// </summary>
    internal static unsafe void dzv(std.wc* self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            bqj((void*)self, 1u, 8u);
        }
    }

    /// <summary>
    /// Returns the address of the word at offset 4, which is the stored value that dzy reads.
    /// </summary>
    internal static unsafe void* dzw(std.wc* self) => (void*)((nint)self + 4);

    /// <summary>
    /// Takes the int at offset 4 instead of offset 0 and forwards it with data to dya. eae does the
    /// same with dxy.
    /// </summary>
    internal static unsafe void dzy(std.wc* self, std.vs* data) => dya(*(int*)((nint)self + 4), data);

    internal static unsafe void eab(std.wd* self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            bqj((void*)self, 1u, 8u);
        }
    }

    internal static unsafe void* eac(std.wd* self) => (void*)((nint)self + 4);

    internal static unsafe void eae(std.wd* self, std.vq* data) => dxy(*(int*)((nint)self + 4), data);

    /// <summary>
    /// eaj and eal always return true, and so do their overloads that take a tag.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool eaj(ac.__l2.vl* _Arg) => true;

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool eal(ab.__l2.vm* _Arg) => true;

    internal static unsafe ab.__l2.vm* ean(ab.__l2.vm* _Val) => _Val;

    internal static unsafe void eao(ab.__l2.vm* self, std.vs* data) => dya(*(int*)self, data);

    internal static unsafe ac.__l2.vl* eaq(ac.__l2.vl* _Val) => _Val;

    internal static unsafe void ear(ac.__l2.vl* self, std.vq* data) => dxy(*(int*)self, data);

    internal static unsafe ac.__l2.vl* eax(ac.__l2.vl* _Arg) => _Arg;

    internal static unsafe void eay(ac.__l2.vl* _Obj, std.vq* data) => dxy(*(int*)_Obj, data);

    internal static unsafe ab.__l2.vm* eaz(ab.__l2.vm* _Arg) => _Arg;

    internal static unsafe void eba(ab.__l2.vm* _Obj, std.vs* data) => dya(*(int*)_Obj, data);

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool eaj(ac.__l2.vl* self, std.bj tag) => true;

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool eal(ab.__l2.vm* self, std.bj tag) => true;

    internal static unsafe ab.__l2.vm* ebb(ab.__l2.vm* _Arg) => _Arg;

    internal static unsafe ac.__l2.vl* ebc(ac.__l2.vl* _Arg) => _Arg;

    internal static unsafe void ebd(ac.__l2.vl* _Obj, std.vq* data) => dxy(*(int*)_Obj, data);

    internal static unsafe void ebe(ab.__l2.vm* _Obj, std.vs* data) => dya(*(int*)_Obj, data);

    internal static wl ebf(Weldalio.Core.SelfstockChangedEventHandler t) => new wl(t);

    internal static unsafe void ebg(std.wn* self) => ebm((std.wq*)self);

    internal static unsafe void ebh(std.wq* self) => ebm(self);

    internal static unsafe void ebi(std.wm* self)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
    }

    internal static unsafe std.wq* ebo(std.wq* self)
    {
        *(int*)((nint)self + 36) = 0;
        return self;
    }

    /// <summary>
    /// Frees the handle created by ecd and zeroes the slot. Like dwr, a second call passes zero to
    /// the conversion.
    /// </summary>
    [global::System.Security.SecurityCritical]
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void ebp(wr* self)
    {
        nint @this = new global::System.IntPtr(*(int*)self);
        global::System.Runtime.InteropServices.GCHandle @this1 = (global::System.Runtime.InteropServices.GCHandle)@this;
        @this1.Free();
        *(int*)self = 0;
    }

    internal static unsafe std.wn* ebq(wo* self) => (std.wn*)((nint)self + 8);

    /// <summary>
    /// Forwards the first word of self with data to ech. ebt stores that word, and edp, edu and edw
    /// forward it the same way.
    /// </summary>
    internal static unsafe void ebs(q.__l2.wp* self, std.ws* data) => ech(*(int*)self, data);

    internal static unsafe q.__l2.wp* ebt(q.__l2.wp* self, wo* _This)
    {
        *(int*)self = (int)_This;
        return self;
    }

    internal static unsafe void ebu(std.wt* self)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
    }

    internal static unsafe Weldalio.Native.selfstock_service* ebv(std.wm* self) => (Weldalio.Native.selfstock_service*)*(int*)self;

    /// <summary>
    /// Mirrors dxg for std.wm: self is zeroed, then ecj runs with _Other.
    /// </summary>
    internal static unsafe std.wm* ebw(std.wm* self, std.wm* _Other)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;

        ecj((std.wt*)self, (std.wt*)_Other);
        return self;
    }

    /// <summary>
    /// Same sequence as dxh: the offset-4 word goes to bry, and the 8-byte object is deleted when
    /// flags bit 0 is set.
    /// </summary>
    internal static unsafe void* ebx(std.wm* self, uint flags)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
        if ((flags & 1) != 0)
        {
            delete((void*)self, 8u);
        }
        return (void*)self;
    }

    internal static unsafe void* eby(std.wq* self) => (void*)self;

    /// <summary>
    /// Stores _Ptr at offset 36. eca reads it back, ecb compares it with self and ecc tests it for
    /// zero.
    /// </summary>
    internal static unsafe void ebz(std.wq* self, std.wu* _Ptr) => *(int*)((nint)self + 36) = (int)_Ptr;

    internal static unsafe std.wu* eca(std.wq* self) => (std.wu*)*(int*)((nint)self + 36);

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ecb(std.wq* self) => *(int*)((nint)self + 36) == (nint)self;

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ecc(std.wq* self) => *(int*)((nint)self + 36) == 0;

    /// <summary>
    /// Allocates a normal GCHandle for the SelfstockChangedEventHandler and stores its value in the
    /// first word. ecl retrieves the handler and ebp frees the handle.
    /// </summary>
    internal static unsafe wr* ecd(wr* self, Weldalio.Core.SelfstockChangedEventHandler t)
    {
        global::System.IntPtr h = global::System.Runtime.InteropServices.GCHandle.ToIntPtr(global::System.Runtime.InteropServices.GCHandle.Alloc(t));
        *(int*)self = (int)h.ToPointer();
        return self;
    }

    internal static unsafe Weldalio.Native.selfstock_service* ece(std.wt* self) => (Weldalio.Native.selfstock_service*)*(int*)self;

    /// <summary>
    /// ecf resets both words of std.wt to zero. ebj and ebo clear the offset-36 slot in the same
    /// way as the methods above.
    /// </summary>
    internal static unsafe std.wt* ecf(std.wt* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        return self;
    }

    internal static unsafe std.wn* ebj(std.wn* self)
    {
        *(int*)((nint)self + 36) = 0;
        return self;
    }

    internal static unsafe void* ghg(std.wq* self) => (void*)self;

    internal static unsafe std.ws* ecg(std.ws* _Arg) => _Arg;

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool eck(std.wm* _Left, void* unused) => *(int*)_Left != 0;

    [global::System.Security.SecuritySafeCritical]
    internal static unsafe Weldalio.Core.SelfstockChangedEventHandler ecl(wr* self)
    {
        nint h = new global::System.IntPtr(*(int*)self);
        global::System.Runtime.InteropServices.GCHandle gch = (global::System.Runtime.InteropServices.GCHandle)h;
        return (Weldalio.Core.SelfstockChangedEventHandler)gch.Target;
    }

    internal static unsafe void ecn(std.wn* self, std.wn* _Right) => ecs((std.wq*)self, (std.wq*)_Right);

    internal static unsafe void eco(std.ws* self)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
    }

    internal static unsafe std.ws* ecp(std.ws* self, std.ws* _Right)
    {
        *(int*)self = *(int*)_Right;
        *(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
        return self;
    }

    internal static unsafe void ecq(std.wv* self)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
    }

    internal static unsafe std.wv* ecr(std.wv* self, std.wv* _Right)
    {
        *(int*)self = *(int*)_Right;
        *(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
        return self;
    }

    internal static unsafe void ect(std.wt* self, Weldalio.Native.selfstock_service* _Other_ptr, std._Ref_count_base* _Other_rep)
    {
        uint _My_rep = (uint)(*(int*)((nint)self + 4));
        if (_My_rep != 0)
        {
            bry(_My_rep);
        }
        *(int*)((nint)self + 4) = (int)_Other_rep;
        *(int*)self = (int)_Other_ptr;
    }

    internal static unsafe q.__l2.wp* ecx(q.__l2.wp* _Arg) => _Arg;

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ecy(std.wm* _Left, void* unused) => *(int*)_Left == 0;

    internal static unsafe std.ws* ecz(std.ws* _Arg) => _Arg;

    internal static unsafe std.wq* eda(std.wq* _Arg) => _Arg;

    /// <summary>
    /// edb and edc read the first word as a selfstockchange_data_pack pointer.
    /// </summary>
    internal static unsafe Weldalio.Native.selfstockchange_data_pack* edb(std.ws* self) => (Weldalio.Native.selfstockchange_data_pack*)*(int*)self;

    internal static unsafe Weldalio.Native.selfstockchange_data_pack* edc(std.wv* self) => (Weldalio.Native.selfstockchange_data_pack*)*(int*)self;

    internal static unsafe q.__l2.wp* edd(q.__l2.wp* _Arg) => _Arg;

    internal static unsafe void edf(std.ww* self, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc)
    {
        if (_Dealloc)
        {
            bqj((void*)self, 1u, 8u);
        }
    }

    internal static unsafe void* edg(std.ww* self) => (void*)((nint)self + 4);

    internal static unsafe void edi(std.ww* self, std.ws* data) => ech(*(int*)((nint)self + 4), data);

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool edm(q.__l2.wp* _Arg) => true;

    internal static unsafe q.__l2.wp* edo(q.__l2.wp* _Val) => _Val;

    internal static unsafe void edp(q.__l2.wp* self, std.ws* data) => ech(*(int*)self, data);

    internal static unsafe q.__l2.wp* edt(q.__l2.wp* _Arg) => _Arg;

    internal static unsafe void edu(q.__l2.wp* _Obj, std.ws* data) => ech(*(int*)_Obj, data);

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool edm(q.__l2.wp* self, std.bj tag) => true;

    internal static unsafe q.__l2.wp* edv(q.__l2.wp* _Arg) => _Arg;

    internal static unsafe void edw(q.__l2.wp* _Obj, std.ws* data) => ech(*(int*)_Obj, data);

    internal static wz edy(Weldalio.Core.ServerService.ConnectionChangedEventHandler t) => new wz(t);

    internal static unsafe void edz(std.xb* self) => een((std.xe*)self);

    internal static unsafe void eea(std.xa* self)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
    }

    internal static unsafe void eeb(std.xe* self) => een(self);

    /// <summary>
    /// Frees the handle held in the first word of xf and zeroes it, following the same pattern as
    /// dwr.
    /// </summary>
    [global::System.Security.SecurityCritical]
    [global::System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void eef(xf* self)
    {
        nint @this = new global::System.IntPtr(*(int*)self);
        global::System.Runtime.InteropServices.GCHandle @this1 = (global::System.Runtime.InteropServices.GCHandle)@this;
        @this1.Free();
        *(int*)self = 0;
    }

    internal static unsafe std.xb* eeg(xc* self) => (std.xb*)((nint)self + 8);

    /// <summary>
    /// Forwards the first word of self with data to efa. eej is the method that fills that word
    /// with the xc address.
    /// </summary>
    internal static unsafe void eei(i.__l2.xd* self, std.gp* data) => efa(*(int*)self, data);

    internal static unsafe i.__l2.xd* eej(i.__l2.xd* self, xc* _This)
    {
        *(int*)self = (int)_This;
        return self;
    }

    internal static unsafe void eek(std.xg* self)
    {
        uint _My_data = (uint)(*(int*)((nint)self + 4));
        if (_My_data != 0)
        {
            bry(_My_data);
        }
    }

    internal static unsafe Weldalio.Native.server_service* eel(std.xa* self) => (Weldalio.Native.server_service*)*(int*)self;

    /// <summary>
    /// Zeroes both words and then lets efc act on self with _Other, in the same order as dxg and
    /// ebw.
    /// </summary>
    internal static unsafe std.xa* eem(std.xa* self, std.xa* _Other)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;

        efc((std.xg*)self, (std.xg*)_Other);
        return self;
    }
}
