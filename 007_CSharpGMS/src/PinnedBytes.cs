/*
 * Encodes a string and pins the resulting bytes so native code gets a stable pointer until Dispose
 * unpins them. A null or empty string allocates nothing: the pointer is zero and the count is 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CSharpGMS;

/// <inheritdoc />
/// <summary>
/// 将字符串转换为固定的native类型byte
/// </summary>
internal class PinnedBytes : IDisposable
{
    /// <summary>
    /// 用于字符串传输
    /// </summary>
    /// <param name="sourceString">原始字符串对象</param>
    /// <param name="codeding">编码类型</param>
    /// <param name="isWithTerminator">是否携带\0</param>
    public PinnedBytes(string sourceString, Encoding codeding, bool isWithTerminator = false)
    {
        _sourceString = sourceString;
        if (!string.IsNullOrEmpty(sourceString))
        {
            if (isWithTerminator)//需要跟上\0结尾
            {
                // GetMaxByteCount over-allocates, so the buffer always ends in at least one zero
                // byte; for UTF-8 and "abc" it reserves (3+1)*3 = 12 bytes plus 1, giving 13, of
                // which 3 are used. The reported count is the whole buffer, not the encoded
                // length.
                var lenth = codeding.GetMaxByteCount(sourceString.Length);
                _bytes = new byte[lenth + 1];
                codeding.GetBytes(sourceString, 0, sourceString.Length, _bytes, 0);
            }
            else
            {
                // No terminator here: the array holds exactly the encoded bytes, so callers must
                // pass GetBytesCount along with the pointer.
                _bytes = codeding.GetBytes(_sourceString);
            }

            _handler = GCHandle.Alloc(_bytes, GCHandleType.Pinned); //防止GC
        }
    }

    private string _sourceString { get; set; }

    private byte[] _bytes { get; set; }

    private GCHandle _handler { get; set; }

    /// <summary>
    /// 获取源指针
    /// </summary>
    /// <returns>对应的非托管指针</returns>
    public IntPtr GetSourcePtr(int index)
    {
        if (string.IsNullOrEmpty(_sourceString))
        {
            return IntPtr.Zero;
        }
        // The index is an array offset; every caller here passes 0.
        return Marshal.UnsafeAddrOfPinnedArrayElement(_bytes, index);
    }

    /// <summary>
    /// _bytes的长度
    /// </summary>
    public int GetBytesCount()
    {
        if (_bytes!=null)
        {
            return _bytes.Length;
        }
        return 0;
    }

    #region IDisposable Members

   

    private bool _disposed;

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        // This check is needed because an empty string never allocates a handle.
        if (_handler.IsAllocated)
        {
            _handler.Free();
        }
        _disposed = true;
    }

    #endregion
}
