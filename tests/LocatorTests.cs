/*
 * Tests LdrImage parsing from hex text and from binary, MTLUploader's choice of locator type by
 * product ID, and Downloader writing a parsed image into the device folder while reporting
 * progress and failure.
 */
using SymeTra.Common;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace SymeTra.Tests
{
    public class LocatorTests
    {
        /// <summary>
        /// One block is the 0xFFA00000 marker, a 32-bit count and 16-bit flags in BitConverter's
        /// machine byte order, then payload bytes 1 to payload; Block(0, 8, 8) is 4+4+2+8 = 18
        /// bytes.
        /// </summary>
        private static byte[] Block(ushort flags, uint count, int payload)
        {
            return BitConverter.GetBytes(0xFFA00000u).Concat(BitConverter.GetBytes(count)).Concat(BitConverter.GetBytes(flags))
                .Concat(Enumerable.Range(1, payload).Select(i => (byte)i)).ToArray();
        }

        /// <summary>
        /// Three blocks of 18, 10 and 14 bytes give a 42-byte image.
        /// </summary>
        private static readonly byte[] image = Block(0, 8, 8).Concat(Block(1, 256, 0)).Concat(Block(0x8000, 4, 4)).ToArray();

        private static bool ReadBinary(LdrImage ldr, byte[] data)
        {
            return ldr.ReadBinary(new BinaryReader(new MemoryStream(data)));
        }

        [Fact]
        public void LdrImageTakesOnlyWellFormedImages()
        {
            // Hex text form: BitConverter.ToString gives dash-separated byte pairs, and the dashes
            // become spaces.
            string hex = BitConverter.ToString(image).Replace("-", " ");
            Assert.True(new LdrImage().ReadFromStream(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(hex)))));
            LdrImage ldr = new LdrImage();
            Assert.True(ReadBinary(ldr, image));
            Assert.Equal(3, ldr.Blocks.Count);
            // Dropping the last byte cuts the final block's payload short.
            Assert.False(ReadBinary(ldr, image.Take(image.Length - 1).ToArray()));
            // The first block alone, a prefix of the accepted image, is rejected.
            Assert.False(ReadBinary(ldr, Block(0, 8, 8)));
        }

        [Fact]
        public void ConnectTellsBootFromMain()
        {
            MTLUploader uploader = new MTLUploader();
            uploader.Connect(ProductID.MTL_BOOT_PID);
            Assert.Equal(LocatorType.MTLBoot, uploader.Value);
            uploader.Connect(ProductID.MTL_MAIN_PID);
            Assert.Equal(LocatorType.MTLMain, uploader.Value);
        }

        /// <summary>
        /// Runs one download, blocks for up to ten seconds until RunWorkerCompleted fires, and
        /// returns the error it reported; the bag collects progress events that may arrive on other
        /// threads.
        /// </summary>
        private static Exception Download(LdrImage ldr, ConcurrentBag<int> progress)
        {
            Downloader downloader = new Downloader();
            ManualResetEvent done = new ManualResetEvent(false);
            Exception error = null;
            downloader.ProgressChanged += (s, e) => progress.Add(e.ProgressPercentage);
            downloader.RunWorkerCompleted += (s, e) => { error = e.Error; done.Set(); };
            downloader.Download(ldr, false);
            Assert.True(done.WaitOne(10000));
            return error;
        }

        [Fact]
        public void DownloaderWritesImageWholeAndFailsWhenDeviceGone()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // Downloader writes into this folder through the shared device instance, as
            // written0.ldr.
            AppManager.CallatoDeviceInstance.folder = folder;
            LdrImage ldr = new LdrImage();
            ReadBinary(ldr, image);
            ConcurrentBag<int> progress = new ConcurrentBag<int>();

            Assert.Null(Download(ldr, progress));
            Assert.Equal(image, File.ReadAllBytes(Path.Combine(folder, "written0.ldr")));
            // Progress events arrive separately from completion, so this waits for 100 to be
            // recorded.
            Assert.True(SpinWait.SpinUntil(() => progress.Contains(100), 5000));

            // With the folder gone the write fails, and the reported error must be an IOException
            // or a subtype.
            Directory.Delete(folder, true);
            Assert.IsAssignableFrom<IOException>(Download(ldr, progress));
        }
    }
}
