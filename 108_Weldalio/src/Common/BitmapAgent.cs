/*
 * Wraps a 32-bit ARGB GDI+ bitmap around a managed byte array that is pinned in memory, so bytes
 * written into Data are the bitmap's pixels and no copy is made. Dispose releases the pin and then
 * disposes the bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Common
{
    internal class BitmapAgent : IDisposable
    {
        public BitmapAgent(Size bitmapSize)
        {
            this.Size = bitmapSize;
            // Each row takes PixelSize bytes per pixel, four by default, so a 100-pixel-wide
            // bitmap has a stride of 400 bytes.
            this.Stride = bitmapSize.Width * ColorHelp.PixelSize;
            this.Data = new byte[Stride * bitmapSize.Height];
            this.Handle = GCHandle.Alloc(Data, GCHandleType.Pinned);
            IntPtr scan0 = Marshal.UnsafeAddrOfPinnedArrayElement(Data, 0);
            this.Bitmap = new Bitmap(bitmapSize.Width, bitmapSize.Height, Stride, PixelFormat.Format32bppArgb, scan0);
        }

        internal Size Size { get; }
        public GCHandle Handle { get; set; }
        public int Stride { get; set; }

        public byte[] Data { get; set; }

        public Bitmap Bitmap { get; set; }

        public void Dispose()
        {
            this.Handle.Free();
            this.Bitmap.Dispose();
        }
    }
}
