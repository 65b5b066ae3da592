/*
 * Builds slide files and a slide library in memory and checks what SlideObject and SlideLibObject
 * read from them. Each slide is written in a chosen byte order, so the readers must handle both. A
 * lone slide takes its name from the file name; a slide inside a library takes its name from its
 * directory entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BIMLib.Modules;
using Xunit;

namespace BIMLib.Tests
{
    public class SlideTests
    {
        /// <summary>
        /// 2 级幻灯片：给定字节顺序，一个颜色记录、一条矢量和文件结束
        /// </summary>
        private static byte[] Slide(int width, int height, bool lowFirst)
        {
            var bytes = new List<byte>(Encoding.ASCII.GetBytes("AutoCAD Slide\r\n\x1a\0")) { 56, 2 };
            void Add16(int v) => bytes.AddRange(lowFirst ? new[] { (byte)v, (byte)(v >> 8) } : new[] { (byte)(v >> 8), (byte)v });
            // Width and height are stored minus one, so 640 goes in as 639 and the reader must add
            // one back to give 640.
            Add16(width - 1);
            Add16(height - 1);
            bytes.AddRange(BitConverter.GetBytes(10000000 * width / height));
            Add16(0);
            Add16(0x1234);
            Add16(0xFF01);
            // The one vector runs from (0, 0) to the far corner (width - 1, height - 1).
            foreach (var v in new[] { 0, 0, width - 1, height - 1 }) Add16(v);
            Add16(0xFC00);
            return bytes.ToArray();
        }

        [Fact]
        public void ReadsSizeAndNameInEitherByteOrder()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var little = Path.Combine(dir, "门1.sld");
            var big = Path.Combine(dir, "窗2.sld");
            File.WriteAllBytes(little, Slide(640, 480, true));
            File.WriteAllBytes(big, Slide(800, 600, false));

            var a = new SlideObject(little);
            var b = new SlideObject(big);

            Assert.Equal(("门1", 640, 480), (a._Name, a._Size.Width, a._Size.Height));
            Assert.Equal(("窗2", 800, 600), (b._Name, b._Size.Width, b._Size.Height));
        }

        [Fact]
        public void ReadsLibrarySlidesByNameInDirectoryOrder()
        {
            var slides = new[] { ("WALL", Slide(320, 200, true)), ("DOOR", Slide(100, 50, false)) };
            var library = new List<byte>(Encoding.ASCII.GetBytes("AutoCAD Slide Library 1.0\r\n\x1a\0\0\0\0"));
            // The header is 32 bytes and each directory entry is 36 (a 32-byte name plus a 4-byte
            // offset), with one extra all-zero entry after the list. For two slides, WALL starts
            // at 32 + 36 × 3 = 140; each slide is 43 bytes, so DOOR starts at 183.
            int offset = 32 + 36 * (slides.Length + 1);
            foreach (var (name, data) in slides)
            {
                library.AddRange(Encoding.ASCII.GetBytes(name.PadRight(32, '\0')));
                library.AddRange(BitConverter.GetBytes(offset));
                offset += data.Length;
            }
            library.AddRange(new byte[36]);
            foreach (var (_, data) in slides) library.AddRange(data);
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "lib.slb");
            File.WriteAllBytes(file, library.ToArray());

            var lib = new SlideLibObject(file);

            Assert.Equal(new[] { "WALL", "DOOR" }, lib._Slides.Keys.ToArray());
            Assert.Equal((100, 50), (lib._Slides["DOOR"]._Size.Width, lib._Slides["DOOR"]._Size.Height));
            Assert.Equal("DOOR", lib._Slides["DOOR"]._Name);
        }
    }
}
