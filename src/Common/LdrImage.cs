using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SymeTra.Common
{
    /// <summary>
    /// A Blackfin loader image: blocks of a 10-byte header (address, byte count, flags, little
    /// endian) each followed by its payload unless flagged zero-fill.
    /// </summary>
    public class LdrImage
    {
        private const ushort FLAG_ZEROFILL = 0x0001;
        private const ushort FLAG_FINAL = 0x8000;

        /// <summary>
        /// Each block's header and payload, in image order.
        /// </summary>
        public List<byte[]> Blocks = new List<byte[]>();

        public bool ReadBinary(BinaryReader reader)
        {
            MemoryStream data = new MemoryStream();
            reader.BaseStream.CopyTo(data);
            return parse(data.ToArray());
        }

        /// <summary>
        /// The text form holds the image's bytes as hex digits; white space is ignored.
        /// </summary>
        public bool ReadFromStream(StreamReader reader)
        {
            string hex = new string(reader.ReadToEnd().Where(c => !char.IsWhiteSpace(c)).ToArray());
            if (hex.Length % 2 != 0) return false;
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                if (!byte.TryParse(hex.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier, null, out data[i])) return false;
            }
            return parse(data);
        }

        /// <summary>
        /// Blocks is replaced only by a complete image whose last block is flagged final.
        /// </summary>
        private bool parse(byte[] data)
        {
            List<byte[]> blocks = new List<byte[]>();
            ushort flags = 0;
            long pos = 0;
            while (pos < data.Length)
            {
                if (data.Length - pos < 10) return false;
                uint count = BitConverter.ToUInt32(data, (int)pos + 4);
                flags = BitConverter.ToUInt16(data, (int)pos + 8);
                long size = 10L + ((flags & FLAG_ZEROFILL) != 0 ? 0 : count);
                if (data.Length - pos < size) return false;
                byte[] block = new byte[size];
                Array.Copy(data, pos, block, 0, size);
                blocks.Add(block);
                pos += size;
            }
            if ((flags & FLAG_FINAL) == 0) return false;
            Blocks = blocks;
            return true;
        }
    }
}
