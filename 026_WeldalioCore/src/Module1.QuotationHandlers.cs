internal partial class Module1 {
    /// <summary>
    /// Replaces the pointer pair at _This. Offset 0 holds the markets_service pointer and offset 4
    /// the control-block pointer, each stored as a 4-byte int. The old control pointer goes to bry
    /// first, and only then is the new pair written. No call is made on _Other_rep, so the caller's
    /// reference is taken over as it is.
    /// </summary>
    internal static unsafe void dki(std.sl* _This, Weldalio.Native.markets_service* _Other_ptr, std._Ref_count_base* _Other_rep) {
      // A zero control pointer marks an empty pair with nothing to hand to bry. For example, a
      // pair that dlf has just zeroed goes straight to the two stores below.
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      *((int*)((nint)_This + 4)) = (int)_Other_rep;
      *((int*)_This) = (int)_Other_ptr;
      return;
    }
    
    /// <summary>
    /// Empty test on the pointer at offset 0: true when it is 0. The second argument only selects
    /// this overload and is never read. dmh and dre apply the same test to their types.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dkj(std.sk* _Left, void* __formal) {
      return ((*((int*)_Left)) == 0);
    }
    
    internal static sm dkk(Weldalio.Core.MonitorService.NetworkChangedEventHandler t) {
      return new sm(t);
    }
    
    /// <summary>
    /// Views the sq as an su and forwards it to dkw. The cast is only valid because sq starts with
    /// the same layout as su, including the pointer at offset 36.
    /// </summary>
    internal static unsafe void dkl(std.sq* _This) {
      dkw(((std.su*)(_This)));
      return;
    }
    internal static unsafe void dkm(std.su* _This) {
      dkw(_This);
      return;
    }
    /// <summary>
    /// Passes the control pointer at offset 4 to bry when it is nonzero, but leaves both fields as
    /// they were. Running it twice on the same object would therefore pass the same pointer to bry
    /// twice. dko, dkr, dle, dlg, dli, dno, dov, dqm and dqp follow the same pattern for their
    /// types.
    /// </summary>
    internal static unsafe void dkn(std.ss* _This) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      return;
    }
    internal static unsafe void dko(std.sp* _This) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      return;
    }
    
    /// <summary>
    /// Builds a copy: both fields are cleared first so dlu starts from an empty target, then dlu
    /// fills them from _Other, with both objects viewed as sx.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.sp* dkp(std.sp* _This, std.sp* _Other) {
      *((int*)_This) = 0;
      *((int*)((nint)_This + 4)) = 0;
      dlu(((std.sx*)(_This)), ((std.sx*)(_Other)));
      return _This;
    }
    /// <summary>
    /// Returns the raw pointer at offset 0 without touching the control pointer at offset 4. An
    /// empty pair yields null, and the caller gains no reference. dlj, dmj, dmk, drk and drp read
    /// the same field.
    /// </summary>
    internal static unsafe Weldalio.Native.monitor_network_request_package* dkq(std.so* _This) {
      return (Weldalio.Native.monitor_network_request_package*)(*((int*)_This));
    }
    internal static unsafe void dkr(std.so* _This) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      return;
    }
    
    /// <summary>
    /// Reads the 64-bit count stored at offset 0. dmf writes this field, and dnf reads the same
    /// layout for a tb.
    /// </summary>
    internal static unsafe long dkt(std.chrono.sv* _This) {
      return (*((long*)((_This))));
    }
    /// <summary>
    /// Marks the su as empty by zeroing the pointer at offset 36, the slot that dlm writes and dln,
    /// dlo and dlp read.
    /// </summary>
    internal static unsafe std.su* dky(std.su* _This) {
      *((int*)((nint)_This + 36)) = 0;
      return _This;
    }
    
    /// <summary>
    /// Rebuilds the GCHandle from the IntPtr that dlq stored in the first 4 bytes, frees it, then
    /// zeroes the slot. After this, dly must not be called on the sw until dlq stores a new handle,
    /// because a zero slot maps to no handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe void dkz(sw* _This) {
      System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr((*((int*)_This)));
      handle.Free();
      *((int*)_This) = 0;
      return;
    }
    /// <summary>
    /// The sq sits 8 bytes into an sr, so this returns that inner address. dlv reads the same sr
    /// from offset 0 as an sw.
    /// </summary>
    internal static unsafe std.sq* dla(sr* _This) {
      return ((std.sq*)((nint)_This + 8));
    }
    /// <summary>
    /// _Obj's first field holds an sw pointer. Its handle is resolved by dly, and the
    /// NetworkChangedEventHandler is invoked with no arguments. dmx, dnc and dne do the same.
    /// </summary>
    internal static unsafe void dlc(l.__l2.st* _Obj) {
      dly(((sw*)((*((int*)_Obj)))))();
      return;
    }
    /// <summary>
    /// Stores the sr pointer in _Obj's first field. The invoking helpers read it back as an sw
    /// pointer, which works only because the handle slot sits at offset 0 of sr.
    /// </summary>
    internal static unsafe l.__l2.st* dld(l.__l2.st* _Obj, sr* _This) {
      *((int*)_Obj) = (int)_This;
      return _Obj;
    }
    internal static unsafe void dle(std.sx* _This) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      return;
    }
    /// <summary>
    /// Zeroes both fields, leaving an empty pair with no control pointer to pass to bry later.
    /// </summary>
    internal static unsafe std.sx* dlf(std.sx* _This) {
      *((int*)_This) = 0;
      *((int*)((nint)_This + 4)) = 0;
      return _This;
    }
    internal static unsafe void dlg(std.sy* _This) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      return;
    }
    /// <summary>
    /// Moves the pair: both fields are copied from _Right, then _Right is zeroed. Exactly one
    /// object holds the control pointer afterwards, so no bry call is needed. dlr, dqn and dqq do
    /// the same for their types.
    /// </summary>
    internal static unsafe std.ss* dlh(std.ss* _This, std.ss* _Right) {
      *((int*)_This) = (*((int*)_Right));
      *((int*)((nint)_This + 4)) = (*((int*)((nint)_Right + 4)));
      *((int*)_Right) = 0;
      *((int*)((nint)_Right + 4)) = 0;
      return _This;
    }
    internal static unsafe void dli(std.sz* _This) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      return;
    }
    internal static unsafe Weldalio.Native.monitor_network_request_package* dlj(std.sz* _This) {
      return (Weldalio.Native.monitor_network_request_package*)(*((int*)_This));
    }
    /// <summary>
    /// Passes the control pointer to bry if it is set, then hands _This and size 8 to delete only
    /// when bit 0 of __formal is 1. For example, 1 releases and deletes, 0 only releases, and 3
    /// also deletes because bit 0 is set. _This is returned either way.
    /// </summary>
    internal static unsafe void* dlk(std.ss* _This, uint __formal) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      if (((1 & __formal) != 0)) {
        delete(((void*)(_This)), 8u);
      }
      return ((void*)(_This));
    }
    internal static unsafe void* dll(std.su* _This) {
      return ((void*)(_This));
    }
    /// <summary>
    /// Stores _Ptr at offset 36. dln reads it back, dlp treats 0 as empty, and dlo checks whether
    /// it points back at the su itself.
    /// </summary>
    internal static unsafe void dlm(std.su* _This, std.ta* _Ptr) {
      *((int*)((nint)_This + 36)) = (int)_Ptr;
      return;
    }
    internal static unsafe std.ta* dln(std.su* _This) {
      return (std.ta*)(*((int*)((nint)_This + 36)));
    }
    
    /// <summary>
    /// True only when the offset-36 pointer equals this su's own address. For example, an su at
    /// 4096 holding 4096 gives true, while any other value, including 0, gives false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dlo(std.su* _This) {
      return ((*((int*)((nint)_This + 36))) == (nint)_This);
    }
    
    /// <summary>
    /// True only for the empty state that dky writes, a 0 at offset 36.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dlp(std.su* _This) {
      return ((*((int*)((nint)_This + 36))) == 0);
    }
    /// <summary>
    /// Allocates a normal GCHandle for t, which keeps the delegate from being collected, and stores
    /// the handle's IntPtr in the first 4 bytes. Each call allocates a new handle, so each needs a
    /// matching dkz to free it.
    /// </summary>
    internal static unsafe sw* dlq(sw* _This, Weldalio.Core.MonitorService.NetworkChangedEventHandler t) {
      System.IntPtr pget = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(t);
      *((int*)_This) = (int)pget.ToPointer();
      return _This;
    }
    internal static unsafe std.sy* dlr(std.sy* _This, std.sy* _Right) {
      *((int*)_This) = (*((int*)_Right));
      *((int*)((nint)_This + 4)) = (*((int*)((nint)_Right + 4)));
      *((int*)_Right) = 0;
      *((int*)((nint)_Right + 4)) = 0;
      return _This;
    }
    internal static unsafe std.sq* dks(std.sq* _This) {
      *((int*)((nint)_This + 36)) = 0;
      return _This;
    }
    
    internal static unsafe void* ggu(std.su* _This) {
      return ((void*)(_This));
    }
    
    internal static unsafe std.ss* dlt(std.ss* _This) {
      return _This;
    }
    /// <summary>
    /// Treats the sr itself as an sw, so the handle slot must be at offset 0 of sr. The delegate is
    /// invoked with no arguments.
    /// </summary>
    internal static unsafe void dlv(sr* _Obj) {
      dly(((sw*)(_Obj)))();
      return;
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dlx(std.ss* _Left, void* __formal) {
      return ((*((int*)_Left)) != 0);
    }
    
    /// <summary>
    /// Rebuilds the GCHandle from the stored IntPtr and casts its Target to
    /// NetworkChangedEventHandler. The slot must hold a live handle from dlq, not the zero that dkz
    /// leaves behind.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe Weldalio.Core.MonitorService.NetworkChangedEventHandler dly(sw* _This) {
      System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr((*((int*)_This)));
      return ((Weldalio.Core.MonitorService.NetworkChangedEventHandler)(handle.Target));
    }
    /// <summary>
    /// Forwards to dmb with both sq arguments viewed as su, relying on the same layout match as
    /// dkl.
    /// </summary>
    internal static unsafe void dma(std.sq* _This, std.sq* _Right) {
      dmb(((std.su*)(_This)), ((std.su*)(_Right)));
      return;
    }
    /// <summary>
    /// The same replace as dki, for a monitor_network_package pair: the old control pointer at
    /// offset 4 goes to bry if nonzero, then the new control and object pointers are stored.
    /// </summary>
    internal static unsafe void dmc(std.sx* _This, Weldalio.Native.monitor_network_package* _Other_ptr, std._Ref_count_base* _Other_rep) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      *((int*)((nint)_This + 4)) = (int)_Other_rep;
      *((int*)_This) = (int)_Other_ptr;
      return;
    }
    
    /// <summary>
    /// Copies the 64-bit value from _Val into offset 0 and returns _This so calls can chain.
    /// </summary>
    internal static unsafe std.chrono.sv* dmf(std.chrono.sv* _This, long* _Val) {
      *((long*)((_This))) = (*((long*)((_Val))));
      return _This;
    }
    
    internal static unsafe l.__l2.st* dmg(l.__l2.st* _This) {
      return _This;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dmh(std.ss* _Left, void* __formal) {
      return ((*((int*)_Left)) == 0);
    }
    
    internal static unsafe std.su* dmi(std.su* _This) {
      return _This;
    }
    
    internal static unsafe Weldalio.Native.i_handler* dmj(std.ss* _This) {
      return (Weldalio.Native.i_handler*)(*((int*)_This));
    }
    internal static unsafe Weldalio.Native.i_handler* dmk(std.sy* _This) {
      return (Weldalio.Native.i_handler*)(*((int*)_This));
    }
    internal static unsafe l.__l2.st* dml(l.__l2.st* _This) {
      return _This;
    }
    /// <summary>
    /// Passes _This with count 1 and size 8 to bqj only when _Dealloc is true; when it is false
    /// nothing happens. dse, dsk and dsq follow the same rule.
    /// </summary>
    internal static unsafe void dmn(std.tc* _This, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc) {
      if (_Dealloc) {
        bqj(((void*)(_This)), 1u, 8u);
      }
      return;
    }
    /// <summary>
    /// The payload begins 4 bytes into the tc, and dmq reads an sw pointer from that same offset.
    /// </summary>
    internal static unsafe void* dmo(std.tc* _This) {
      return ((void*)((nint)_This + 4));
    }
    /// <summary>
    /// Loads the sw pointer kept at offset 4, resolves its GCHandle through dly and invokes the
    /// delegate with no arguments.
    /// </summary>
    internal static unsafe void dmq(std.tc* _This) {
      dly(((sw*)((*((int*)((nint)_This + 4))))))();
      return;
    }
    /// <summary>
    /// Always true, whatever _This holds. The two-argument overload below ignores both arguments
    /// and also always returns true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dmu(l.__l2.st* _This) {
      return true;
    }
    internal static unsafe l.__l2.st* dmw(l.__l2.st* _Val) {
      return _Val;
    }
    internal static unsafe void dmx(l.__l2.st* _Obj) {
      dly(((sw*)((*((int*)_Obj)))))();
      return;
    }
    internal static unsafe l.__l2.st* dnb(l.__l2.st* _This) {
      return _This;
    }
    internal static unsafe void dnc(l.__l2.st* _Obj) {
      dly(((sw*)((*((int*)_Obj)))))();
      return;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dmu(l.__l2.st* _Arg, std.bj __formal) {
      return true;
    }
    internal static unsafe l.__l2.st* dnd(l.__l2.st* _This) {
      return _This;
    }
    internal static unsafe void dne(l.__l2.st* _Obj) {
      dly(((sw*)((*((int*)_Obj)))))();
      return;
    }
    internal static unsafe long dnf(std.chrono.tb* _This) {
      return ((*((long*)((_This)))));
    }
    
    internal static th dnh(Weldalio.Core.QuoteService.QuoteTableDataHandler t) {
      return new th(t);
    }
    
    internal static ti dni(Weldalio.Core.QuoteService.on_text_data_handler t) {
      return new ti(t);
    }
    /// <summary>
    /// Forwards the tn to doi viewed as a tz, so tn must share tz's layout. dnn is the direct tz
    /// form.
    /// </summary>
    internal static unsafe void dnj(std.tn* _This) {
      doi(((std.tz*)(_This)));
      return;
    }
    
    internal static tj dnk(Weldalio.Core.QuoteService.QuotationMarketChangedEventHandler t) {
      return new tj(t);
    }
    /// <summary>
    /// Forwards the tq to doa viewed as a ty. dnm calls doa directly.
    /// </summary>
    internal static unsafe void dnl(std.tq* _This) {
      doa(((std.ty*)(_This)));
      return;
    }
    internal static unsafe void dnm(std.ty* _This) {
      doa(_This);
      return;
    }
    internal static unsafe void dnn(std.tz* _This) {
      doi(_This);
      return;
    }
    internal static unsafe void dno(std.tk* _This) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      return;
    }
    /// <summary>
    /// Clears both fields, then stores bnr's result for this object, viewed as gx, at offset 0,
    /// while offset 4 stays 0. doz and dps build the same state.
    /// </summary>
    internal static unsafe std.gr* bqf(std.gr* _This) {
      *((int*)_This) = 0;
      *((int*)((nint)_This + 4)) = 0;
      *((int*)_This) = (int)bnr(((std.gx*)(_This)));
      return _This;
    }
    /// <summary>
    /// Returns the pointer at offset 4 as a uint pointer. dnt returns the one at offset 0.
    /// </summary>
    internal static unsafe uint* dns(std.ua* _This) {
      return (uint*)(*((int*)((nint)_This + 4)));
    }
    internal static unsafe uint* dnt(std.ua* _This) {
      return (uint*)(*((int*)_This));
    }
    /// <summary>
    /// Marks the ty as empty by zeroing offset 36, the slot that dpd, dpe, dpf and dpg use.
    /// </summary>
    internal static unsafe std.ty* doc(std.ty* _This) {
      *((int*)((nint)_This + 36)) = 0;
      return _This;
    }
    
    /// <summary>
    /// Frees the QuotationMarketChangedEventHandler handle that dph stored and zeroes the slot. dqg
    /// must not read this ub afterwards.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe void dod(ub* _This) {
      System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr((*((int*)_This)));
      handle.Free();
      *((int*)_This) = 0;
      return;
    }
    /// <summary>
    /// Returns the tq embedded 8 bytes into a tr. dpx reads the same tr's first 4 bytes as a ub
    /// handle slot.
    /// </summary>
    internal static unsafe std.tq* doe(tr* _This) {
      return ((std.tq*)((nint)_This + 8));
    }
    /// <summary>
    /// _Obj's first field holds a tr pointer. The native market-changed data goes to dpx, which
    /// converts it and invokes the managed handler. dtw and duh do the same.
    /// </summary>
    internal static unsafe void dog(m.__l2.ts* _Obj, Weldalio.Native.quotation_market_changed_data* _Data) {
      dpx((tr*)(*((int*)_Obj)), _Data);
      return;
    }
    internal static unsafe m.__l2.ts* doh(m.__l2.ts* _Obj, tr* _This) {
      *((int*)_Obj) = (int)_This;
      return _Obj;
    }
    /// <summary>
    /// Marks the tz as empty by zeroing offset 36, the slot that dpj, dpk, dpl and dpm use.
    /// </summary>
    internal static unsafe std.tz* dok(std.tz* _This) {
      *((int*)((nint)_This + 36)) = 0;
      return _This;
    }
    
    /// <summary>
    /// Frees the on_text_data_handler handle that dpn stored and zeroes the slot, so dqh must not
    /// read this uc afterwards.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static unsafe void dol(uc* _This) {
      System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr((*((int*)_This)));
      handle.Free();
      *((int*)_This) = 0;
      return;
    }
    /// <summary>
    /// Returns the tn embedded 8 bytes into a tp.
    /// </summary>
    internal static unsafe std.tn* dom(tp* _This) {
      return ((std.tn*)((nint)_This + 8));
    }
    /// <summary>
    /// _Obj's first field holds a tp pointer, which dpz receives together with the text-data pair.
    /// dtt and duj do the same.
    /// </summary>
    internal static unsafe void doo(ad.__l2.tt* _Obj, std.ud* _Data) {
      dpz((tp*)(*((int*)_Obj)), _Data);
      return;
    }
    internal static unsafe ad.__l2.tt* dop(ad.__l2.tt* _Obj, tp* _This) {
      *((int*)_Obj) = (int)_This;
      return _Obj;
    }
    
    /// <summary>
    /// Frees the QuoteTableDataHandler handle that dpo stored and zeroes the slot, so dqi must not
    /// read this ue afterwards.
    /// </summary>
    [System.Security.SecurityCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe void doq(ue* _This) {
      System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr((*((int*)_This)));
      handle.Free();
      *((int*)_This) = 0;
      return;
    }
    /// <summary>
    /// Returns the lo embedded 8 bytes into a tl.
    /// </summary>
    internal static unsafe std.lo* dor(tl* _This) {
      return ((std.lo*)((nint)_This + 8));
    }
    /// <summary>
    /// _Obj's first field holds a tl pointer, which is passed to dqb along with the data. dtq and
    /// dul do the same.
    /// </summary>
    internal static unsafe void dot(p.__l2.tu* _Obj, std.lw* _Data) {
      dqb((tl*)(*((int*)_Obj)), _Data);
      return;
    }
    internal static unsafe p.__l2.tu* dou(p.__l2.tu* _Obj, tl* _This) {
      *((int*)_Obj) = (int)_This;
      return _Obj;
    }
    internal static unsafe void dov(std.uf* _This) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      return;
    }
    /// <summary>
    /// Returns the quotation_service pointer at offset 0 without changing the control pointer at
    /// offset 4. dpp reads the same field from a uf.
    /// </summary>
    internal static unsafe Weldalio.Native.quotation_service* dow(std.tk* _This) {
      return (Weldalio.Native.quotation_service*)(*((int*)_This));
    }
    
    /// <summary>
    /// Builds a copy: both fields are zeroed first, then dqd fills them from _Other, with both
    /// objects viewed as uf.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.tk* dox(std.tk* _This, std.tk* _Other) {
      *((int*)_This) = 0;
      *((int*)((nint)_This + 4)) = 0;
      dqd(((std.uf*)(_This)), ((std.uf*)(_Other)));
      return _This;
    }
    /// <summary>
    /// Reads the node pointer at offset 0 and adds 16 to reach the value stored in that node. For
    /// example, a node at 8192 gives 8208. The addition is done on the int before the cast, so it
    /// counts bytes. dpr and dpt do the same.
    /// </summary>
    internal static unsafe std.ha* doy(std.hc* _This) {
      return (std.ha*)((*((int*)_This)) + 16);
    }
    /// <summary>
    /// The comparer argument is ignored. The state is built exactly as in bqf: zero both fields,
    /// then store bnr's result at offset 0.
    /// </summary>
    internal static unsafe std.ci* doz(std.ci* _This, std.gs* __formal) {
      *((int*)_This) = 0;
      *((int*)((nint)_This + 4)) = 0;
      *((int*)_This) = (int)bnr(((std.gx*)(_This)));
      return _This;
    }
    /// <summary>
    /// The same release-then-optional-delete rule as dlk: bit 0 of __formal decides whether the
    /// 8-byte object is passed to delete.
    /// </summary>
    internal static unsafe void* dpa(std.tk* _This, uint __formal) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      if (((1 & __formal) != 0)) {
        delete(((void*)(_This)), 8u);
      }
      return ((void*)(_This));
    }
    
    internal static unsafe std.ha* dpb(std.ha* _Val) {
      return _Val;
    }
    
    internal static unsafe void* dpc(std.ty* _This) {
      return ((void*)(_This));
    }
    /// <summary>
    /// Stores _Ptr at offset 36 of the ty. dpe reads it back, dpg treats 0 as empty, and dpf
    /// compares it with the ty's own address.
    /// </summary>
    internal static unsafe void dpd(std.ty* _This, std.uh* _Ptr) {
      *((int*)((nint)_This + 36)) = (int)_Ptr;
      return;
    }
    internal static unsafe std.uh* dpe(std.ty* _This) {
      return (std.uh*)(*((int*)((nint)_This + 36)));
    }
    
    /// <summary>
    /// True only when the stored pointer equals this ty's address. A 0, which means empty, gives
    /// false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dpf(std.ty* _This) {
      return ((*((int*)((nint)_This + 36))) == (nint)_This);
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dpg(std.ty* _This) {
      return ((*((int*)((nint)_This + 36))) == 0);
    }
    /// <summary>
    /// Allocates a GCHandle for the QuotationMarketChangedEventHandler and stores its IntPtr in the
    /// first 4 bytes. dqg reads it, and dod frees it.
    /// </summary>
    internal static unsafe ub* dph(ub* _This, Weldalio.Core.QuoteService.QuotationMarketChangedEventHandler t) {
      System.IntPtr pget = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(t);
      *((int*)_This) = (int)pget.ToPointer();
      return _This;
    }
    internal static unsafe void* dpi(std.tz* _This) {
      return ((void*)(_This));
    }
    internal static unsafe void dpj(std.tz* _This, std.ui* _Ptr) {
      *((int*)((nint)_This + 36)) = (int)_Ptr;
      return;
    }
    internal static unsafe std.ui* dpk(std.tz* _This) {
      return (std.ui*)(*((int*)((nint)_This + 36)));
    }
    
    /// <summary>
    /// True only when the offset-36 pointer equals this tz's own address.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dpl(std.tz* _This) {
      return ((*((int*)((nint)_This + 36))) == (nint)_This);
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dpm(std.tz* _This) {
      return ((*((int*)((nint)_This + 36))) == 0);
    }
    /// <summary>
    /// Allocates a GCHandle for the on_text_data_handler. dqh reads it, and dol frees it, once per
    /// allocation.
    /// </summary>
    internal static unsafe uc* dpn(uc* _This, Weldalio.Core.QuoteService.on_text_data_handler t) {
      System.IntPtr pget = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(t);
      *((int*)_This) = (int)pget.ToPointer();
      return _This;
    }
    /// <summary>
    /// Allocates a GCHandle for the QuoteTableDataHandler. dqi reads it, and doq frees it, once per
    /// allocation.
    /// </summary>
    internal static unsafe ue* dpo(ue* _This, Weldalio.Core.QuoteService.QuoteTableDataHandler t) {
      System.IntPtr pget = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(t);
      *((int*)_This) = (int)pget.ToPointer();
      return _This;
    }
    internal static unsafe Weldalio.Native.quotation_service* dpp(std.uf* _This) {
      return (Weldalio.Native.quotation_service*)(*((int*)_This));
    }
    /// <summary>
    /// Zeroes both fields of the uf, giving an empty pair that dqs can fill without passing
    /// anything to bry.
    /// </summary>
    internal static unsafe std.uf* dpq(std.uf* _This) {
      *((int*)_This) = 0;
      *((int*)((nint)_This + 4)) = 0;
      return _This;
    }
    internal static unsafe std.tq* dnp(std.tq* _This) {
      *((int*)((nint)_This + 36)) = 0;
      return _This;
    }
    internal static unsafe std.tn* dnq(std.tn* _This) {
      *((int*)((nint)_This + 36)) = 0;
      return _This;
    }
    internal static unsafe std.ha* dpr(std.hc* _This) {
      return (std.ha*)((*((int*)_This)) + 16);
    }
    /// <summary>
    /// Clears both fields, then calls bnr on this same object and stores the result at offset 0.
    /// Offset 4 stays 0.
    /// </summary>
    internal static unsafe std.gx* dps(std.gx* _This, std.gs* __formal) {
      *((int*)_This) = 0;
      *((int*)((nint)_This + 4)) = 0;
      *((int*)_This) = (int)bnr(_This);
      return _This;
    }
    internal static unsafe void* ggv(std.ty* _This) {
      return ((void*)(_This));
    }
    internal static unsafe void* ggw(std.tz* _This) {
      return ((void*)(_This));
    }
    internal static unsafe std.ha* dpt(std.bo* _This) {
      return (std.ha*)((*((int*)_This)) + 16);
    }
    
    internal static unsafe std.ud* dpu(std.ud* _Arg) {
      return _Arg;
    }
    
    internal static unsafe Weldalio.Native.quotation_market_changed_data* dpv(Weldalio.Native.quotation_market_changed_data* _Arg) {
      return _Arg;
    }
    /// <summary>
    /// dqy writes the lookup result for _Keyval into _Result, which is returned so the caller keeps
    /// using its own storage.
    /// </summary>
    internal static unsafe std.uj* dpw(std.gr* _This, std.uj* _Result, std.gp* _Keyval) {
      dqy(_This, _Result, _Keyval);
      return _Result;
    }
    /// <summary>
    /// Converts the native data by passing it to emw as a gp and wrapping the result in a new
    /// managed quotation_market_changed_data. It then takes the handler from the tr's first 4
    /// bytes, viewed as a ub, and calls it. A new managed object is made on every call.
    /// </summary>
    internal static unsafe void dpx(tr* _This, Weldalio.Native.quotation_market_changed_data* _Data) {
      Weldalio.Core.quotation_market_changed_data managedData = new Weldalio.Core.quotation_market_changed_data(emw(((std.gp*)(_Data))));
      dqg(((ub*)(_This)))(managedData);
      return;
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dqe(std.tk* _Left, void* __formal) {
      return ((*((int*)_Left)) != 0);
    }
    /// <summary>
    /// All three arguments are ignored, and the result is just two zeroed fields. drg does the same
    /// for gu.
    /// </summary>
    internal static unsafe std.gw* dqf(std.gw* _This, std._One_then_variadic_args_t __formal, std.gs* _Val1, std._Zero_then_variadic_args_t* _Val2) {
      *((int*)_This) = 0;
      *((int*)((nint)_This + 4)) = 0;
      return _This;
    }
    
    /// <summary>
    /// Casts the live handle's Target to QuotationMarketChangedEventHandler. The slot must still
    /// hold the value dph stored, and must not have been freed by dod.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe Weldalio.Core.QuoteService.QuotationMarketChangedEventHandler dqg(ub* _This) {
      System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr((*((int*)_This)));
      return ((Weldalio.Core.QuoteService.QuotationMarketChangedEventHandler)(handle.Target));
    }
    
    /// <summary>
    /// The same lookup for on_text_data_handler, valid only between dpn and dol.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe Weldalio.Core.QuoteService.on_text_data_handler dqh(uc* _This) {
      System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr((*((int*)_This)));
      return ((Weldalio.Core.QuoteService.on_text_data_handler)(handle.Target));
    }
    
    /// <summary>
    /// The same lookup for QuoteTableDataHandler, valid only between dpo and doq.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    internal static unsafe Weldalio.Core.QuoteService.QuoteTableDataHandler dqi(ue* _This) {
      System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr((*((int*)_This)));
      return ((Weldalio.Core.QuoteService.QuoteTableDataHandler)(handle.Target));
    }
    /// <summary>
    /// Forwards to dqo with both tq arguments viewed as ty. dql does the same from tn to tz through
    /// dqr.
    /// </summary>
    internal static unsafe void dqk(std.tq* _This, std.tq* _Right) {
      dqo(((std.ty*)(_This)), ((std.ty*)(_Right)));
      return;
    }
    internal static unsafe void dql(std.tn* _This, std.tn* _Right) {
      dqr(((std.tz*)(_This)), ((std.tz*)(_Right)));
      return;
    }
    internal static unsafe void dqm(std.ud* _This) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      return;
    }
    internal static unsafe std.ud* dqn(std.ud* _This, std.ud* _Right) {
      *((int*)_This) = (*((int*)_Right));
      *((int*)((nint)_This + 4)) = (*((int*)((nint)_Right + 4)));
      *((int*)_Right) = 0;
      *((int*)((nint)_Right + 4)) = 0;
      return _This;
    }
    internal static unsafe void dqp(std.uk* _This) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      return;
    }
    internal static unsafe std.uk* dqq(std.uk* _This, std.uk* _Right) {
      *((int*)_This) = (*((int*)_Right));
      *((int*)((nint)_This + 4)) = (*((int*)((nint)_Right + 4)));
      *((int*)_Right) = 0;
      *((int*)((nint)_Right + 4)) = 0;
      return _This;
    }
    /// <summary>
    /// The same replace as dki, for a quotation_service pair: the old control pointer goes to bry
    /// if nonzero, then the new pair is stored.
    /// </summary>
    internal static unsafe void dqs(std.uf* _This, Weldalio.Native.quotation_service* _Other_ptr, std._Ref_count_base* _Other_rep) {
      if ((*(int*)((nint)_This + 4)) != 0) {
        bry((uint)(*(int*)((nint)_This + 4)));
      }
      *((int*)((nint)_This + 4)) = (int)_Other_rep;
      *((int*)_This) = (int)_Other_ptr;
      return;
    }
    
    /// <summary>
    /// Performs the same conversion as dpx but only returns the managed copy, without invoking any
    /// handler.
    /// </summary>
    internal static unsafe Weldalio.Core.quotation_market_changed_data dqz(Weldalio.Native.quotation_market_changed_data* native_data) {
      return new Weldalio.Core.quotation_market_changed_data(emw(((std.gp*)(native_data))));
    }
    internal static unsafe m.__l2.ts* dra(m.__l2.ts* _Arg) {
      return _Arg;
    }
    internal static unsafe ad.__l2.tt* drc(ad.__l2.tt* _Arg) {
      return _Arg;
    }
    internal static unsafe p.__l2.tu* drd(p.__l2.tu* _Arg) {
      return _Arg;
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dre(std.tk* _Left, void* __formal) {
      return ((*((int*)_Left)) == 0);
    }
    
    internal static unsafe std._Zero_then_variadic_args_t* drf(std._Zero_then_variadic_args_t* _Arg) {
      return _Arg;
    }
    internal static unsafe std.gu* drg(std.gu* _This, std._Zero_then_variadic_args_t __formal) {
      *((int*)_This) = 0;
      *((int*)((nint)_This + 4)) = 0;
      return _This;
    }
    internal static unsafe std.ud* drh(std.ud* _Arg) {
      return _Arg;
    }
    internal static unsafe std.ty* dri(std.ty* _Arg) {
      return _Arg;
    }
    internal static unsafe std.tz* drj(std.tz* _Arg) {
      return _Arg;
    }
    internal static unsafe Weldalio.Native.quotation_text_data_pack* drk(std.ud* _This) {
      return (Weldalio.Native.quotation_text_data_pack*)(*((int*)_This));
    }
    internal static unsafe std.gv* drl(std.gv* _This) {
      return _This;
    }
    
    internal static unsafe std.gs* gdn(std.gx* _This) {
      return ((std.gs*)(_This));
    }
    /// <summary>
    /// The node's value starts 16 bytes into the node, which is the same offset doy and drz use.
    /// </summary>
    internal static unsafe std.gp* drm(std.ci* _This, std.gy* _Pnode) {
      return ((std.gp*)((nint)_Pnode + 16));
    }
    /// <summary>
    /// Stores the node pointer that dsc finds for _Keyval in _Result's first field, and returns
    /// _Result.
    /// </summary>
    internal static unsafe std.hc* drn(std.ci* _This, std.hc* _Result, std.gp* _Keyval) {
      *((int*)_Result) = (int)dsc(_This, _Keyval);
      return _Result;
    }
    
    /// <summary>
    /// Orders two keys with dvk and is true only when dvk is negative. Equal keys, where dvk
    /// returns 0, compare false in both directions. dsw uses the same rule.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dro(std.gs* _This, std.gp* _Left, std.gp* _Right) {
      return (dvk(_Left, _Right) < 0);
    }
    internal static unsafe Weldalio.Native.quotation_text_data_pack* drp(std.uk* _This) {
      return (Weldalio.Native.quotation_text_data_pack*)(*((int*)_This));
    }
    internal static unsafe std.gs* gdm(std.gw* _This) {
      return ((std.gs*)(_This));
    }
    
    /// <summary>
    /// Reuses the value address as the key address, so the key must sit at the very start of the
    /// value.
    /// </summary>
    internal static unsafe std.gp* drq(std.ci* _This, std.ha* _Val) {
      return ((std.gp*)(_Val));
    }
    internal static unsafe m.__l2.ts* drr(m.__l2.ts* _Arg) {
      return _Arg;
    }
    internal static unsafe ad.__l2.tt* drt(ad.__l2.tt* _Arg) {
      return _Arg;
    }
    internal static unsafe p.__l2.tu* drv(p.__l2.tu* _Arg) {
      return _Arg;
    }
    /// <summary>
    /// Stores the key's address, not a copy of it, so the key must stay alive while the ul is in
    /// use. dtg does the same.
    /// </summary>
    internal static unsafe std.ul* drx(std.ul* _This, std.gp* _This_arg) {
      *((int*)_This) = (int)_This_arg;
      return _This;
    }
    internal static unsafe std.um* dry(std.um* _This) {
      return _This;
    }
    /// <summary>
    /// Builds a node from the key and value arguments with dtk. It then passes dtl the position
    /// _Where, the value address at node plus 16, and the node, and dtl writes the outcome into
    /// _Result.
    /// </summary>
    internal static unsafe std.hc* drz(std.ci* _This, std.hc* _Result, std.bo _Where, std.piecewise_construct_t* _Keyval, std.ul* _Key_args, std.um* _Val_args) {
      std.gy* newNode;
      newNode = dtk(((std.gx*)(_This)), _Keyval, _Key_args, _Val_args);
      dtl(_This, _Result, _Where, ((std.ha*)((nint)newNode + 16)), newNode);
      return _Result;
    }
    internal static unsafe std.gp* dsd(std.ha* _Val) {
      return ((std.gp*)(_Val));
    }
    internal static unsafe void dse(std.uo* _This, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc) {
      if (_Dealloc) {
        bqj(((void*)(_This)), 1u, 8u);
      }
      return;
    }
    internal static unsafe void* dsf(std.uo* _This) {
      return ((void*)((nint)_This + 4));
    }
    /// <summary>
    /// Reads the tl pointer at offset 4 and passes it to dqb with the data. dsn and dst do the same
    /// through dpz and dpx.
    /// </summary>
    internal static unsafe void dsh(std.uo* _This, std.lw* _Data) {
      dqb((tl*)(*((int*)((nint)_This + 4))), _Data);
      return;
    }
    internal static unsafe void dsk(std.up* _This, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc) {
      if (_Dealloc) {
        bqj(((void*)(_This)), 1u, 8u);
      }
      return;
    }
    internal static unsafe void* dsl(std.up* _This) {
      return ((void*)((nint)_This + 4));
    }
    internal static unsafe void dsn(std.up* _This, std.ud* _Data) {
      dpz((tp*)(*((int*)((nint)_This + 4))), _Data);
      return;
    }
    internal static unsafe void dsq(std.uq* _This, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool _Dealloc) {
      if (_Dealloc) {
        bqj(((void*)(_This)), 1u, 8u);
      }
      return;
    }
    internal static unsafe void* dsr(std.uq* _This) {
      return ((void*)((nint)_This + 4));
    }
    internal static unsafe void dst(std.uq* _This, Weldalio.Native.quotation_market_changed_data* _Data) {
      dpx((tr*)(*((int*)((nint)_This + 4))), _Data);
      return;
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dsw(std.ci* _This, std.gp* _Left, std.gp* _Right) {
      return (dvk(_Left, _Right) < 0);
    }
    
    /// <summary>
    /// Always true, whatever the argument. dtc and dte behave the same.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dta(m.__l2.ts* __formal) {
      return true;
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dtc(ad.__l2.tt* __formal) {
      return true;
    }
    
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool dte(p.__l2.tu* __formal) {
      return true;
    }
    internal static unsafe std.ul* dtg(std.ul* _This, std.gp* _This_arg) {
      *((int*)_This) = (int)_This_arg;
      return _This;
    }
    internal static unsafe std.piecewise_construct_t* dth(std.piecewise_construct_t* _Arg) {
      return _Arg;
    }
    internal static unsafe std.ul* dti(std.ul* _Arg) {
      return _Arg;
    }
    internal static unsafe std.um* dtj(std.um* _Arg) {
      return _Arg;
    }
    internal static unsafe std.hc* dtm(std.hc* _Arg) {
      return _Arg;
    }
    internal static unsafe bool* dtn(bool* _Arg) {
      return _Arg;
    }
    internal static unsafe std.hc* dto(std.hc* _Arg) {
      return _Arg;
    }
    internal static unsafe p.__l2.tu* dtp(p.__l2.tu* _Val) {
      return _Val;
    }
    internal static unsafe void dtq(p.__l2.tu* _Obj, std.lw* _Data) {
      dqb((tl*)(*((int*)_Obj)), _Data);
      return;
    }
    internal static unsafe ad.__l2.tt* dts(ad.__l2.tt* _Val) {
      return _Val;
    }
    internal static unsafe void dtt(ad.__l2.tt* _Obj, std.ud* _Data) {
      dpz((tp*)(*((int*)_Obj)), _Data);
      return;
    }
    internal static unsafe m.__l2.ts* dtv(m.__l2.ts* _Val) {
      return _Val;
    }
    internal static unsafe void dtw(m.__l2.ts* _Obj, Weldalio.Native.quotation_market_changed_data* _Data) {
      dpx((tr*)(*((int*)_Obj)), _Data);
      return;
    }
    /// <summary>
    /// Runs duf on the bo viewed as an hb, then returns the same pointer.
    /// </summary>
    internal static unsafe std.bo* dud(std.bo* _This) {
      duf(((std.hb*)(_This)));
      return _This;
    }
    /// <summary>
    /// Zeroes the single pointer field at offset 0. bpu does the same for an hb.
    /// </summary>
    internal static unsafe std.bo* bpv(std.bo* _This) {
      *((int*)_This) = 0;
      return _This;
    }
    internal static unsafe std.hb* bpu(std.hb* _This) {
      *((int*)_This) = 0;
      return _This;
    }
    internal static unsafe m.__l2.ts* dug(m.__l2.ts* _Arg) {
      return _Arg;
    }
    internal static unsafe void duh(m.__l2.ts* _Obj, Weldalio.Native.quotation_market_changed_data* _Data) {
      dpx((tr*)(*((int*)_Obj)), _Data);
      return;
    }
    internal static unsafe ad.__l2.tt* dui(ad.__l2.tt* _Arg) {
      return _Arg;
    }
    internal static unsafe void duj(ad.__l2.tt* _Obj, std.ud* _Data) {
      dpz((tp*)(*((int*)_Obj)), _Data);
      return;
    }
    internal static unsafe p.__l2.tu* duk(p.__l2.tu* _Arg) {
      return _Arg;
    }
    internal static unsafe void dul(p.__l2.tu* _Obj, std.lw* _Data) {
      dqb((tl*)(*((int*)_Obj)), _Data);
      return;
    }
}
