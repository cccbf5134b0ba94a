/*
 * marshal_context gathers objects in _clean_up_list and disposes them when it is disposed.
 * context_node_base carries a static _Needs_Context flag that starts as true.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace msclr
{
  namespace interop
  {
    internal class context_node_base
    {
      public static bool _Needs_Context=true;
    }
    internal class marshal_context: IDisposable
    {
      /// <summary>
      /// Walks the list in insertion order and disposes only the items that implement IDisposable;
      /// any other item is skipped.
      /// </summary>
      private void CleanUp()
      {
        foreach (object item in _clean_up_list)
        {
          IDisposable resource = item as IDisposable;
          if (resource != null)
            resource.Dispose();
        }
      }

      protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
        if (disposing)
          CleanUp();
      }

      public void Dispose()
      {
        Dispose(true);
        GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Disposal happens only through an explicit Dispose call, because the disposing false path
      /// does nothing.
      /// </summary>
      internal readonly LinkedList<object> _clean_up_list=new LinkedList<object>();
    }
  }//interop
}//msclr
