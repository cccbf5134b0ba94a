using System;
using System.IO;
using System.Text;
using Weldalio.B2B;
using Xunit;

namespace Weldalio.Tests.Foundation
{
    public class LauncherResourceTests
    {
        /// <summary>A PE32 file with one .rsrc section holding one RT_STRING block.</summary>
        private static string WritePeWithStringBlock(int blockId, string[] strings)
        {
            var image = new byte[0x400];
            void U16(int at, int v) => BitConverter.GetBytes((ushort)v).CopyTo(image, at);
            void U32(int at, uint v) => BitConverter.GetBytes(v).CopyTo(image, at);
            image[0] = (byte)'M'; image[1] = (byte)'Z';
            U32(0x3C, 0x40);
            U32(0x40, 0x00004550);
            U16(0x46, 1);               // one section
            U16(0x54, 224);             // optional header size
            U16(0x58, 0x10B);           // PE32
            U32(0x58 + 96 + 16, 0x1000); // resource directory RVA
            Encoding.ASCII.GetBytes(".rsrc").CopyTo(image, 0x138);
            U32(0x138 + 8, 0x200); U32(0x138 + 12, 0x1000); U32(0x138 + 16, 0x200); U32(0x138 + 20, 0x200);
            int r = 0x200;
            U16(r + 14, 1); U32(r + 16, 6); U32(r + 20, 0x80000018);
            U16(r + 0x18 + 14, 1); U32(r + 0x18 + 16, (uint)blockId); U32(r + 0x18 + 20, 0x80000030);
            U16(r + 0x30 + 14, 1); U32(r + 0x30 + 16, 0x409); U32(r + 0x30 + 20, 0x48);
            U32(r + 0x48, 0x1058);
            int p = r + 0x58;
            foreach (string s in strings)
            {
                U16(p, s.Length);
                Encoding.Unicode.GetBytes(s).CopyTo(image, p + 2);
                p += 2 + 2 * s.Length;
            }
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, image);
            return path;
        }

        [Fact]
        public void ProductIdIsReadFromTheStringTable()
        {
            // 3000 = block 188 (3000 / 16 + 1), index 8
            var strings = new string[16];
            for (int i = 0; i < 16; i++) strings[i] = "";
            strings[7] = "other";
            strings[8] = "DBC0060BD6E943BC80A50CD9698FF70E";
            string path = WritePeWithStringBlock(188, strings);
            Assert.Equal("DBC0060BD6E943BC80A50CD9698FF70E", ResourceUtil.GetStringResource(path, 3000));
            Assert.Null(ResourceUtil.GetStringResource(path, 3001));
            Assert.Null(ResourceUtil.GetStringResource(path, 16));
            File.Delete(path);
        }

        [Fact]
        public void AFileWithoutPeSignatureIsRefused()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[0x100]);
            Assert.Throws<BadImageFormatException>(() => ResourceUtil.GetStringResource(path, 3000));
            File.Delete(path);
        }
    }
}
