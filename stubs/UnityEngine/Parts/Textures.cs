// Stand-in for the Unity engine (Texture, Texture2D, Sprite, Font): sizes only, pixels are blank; EncodeToPNG writes a real PNG of a blank image.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width { get; protected set; } = 2;
		public int height { get; protected set; } = 2;
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public Texture2D() { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; }
		/// <summary>Reads from the screen, which is blank here.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
		/// <summary>
		/// This does nothing in the stub, unlike Unity, where Apply uploads the pending pixel
		/// changes to the GPU.
		/// </summary>
		public void Apply() { }

		/// <summary>Takes the size from PNG or JPEG bytes; the pixels stay blank.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
				for (int i = 2; i + 8 < data.Length && data[i] == 0xFF;)
				{
					int marker = data[i + 1];
					if (marker >= 0xC0 && marker <= 0xC3) { height = data[i + 5] << 8 | data[i + 6]; width = data[i + 7] << 8 | data[i + 8]; return true; }
					i += 2 + (data[i + 2] << 8 | data[i + 3]);
				}
			return false;
		}

		public byte[] EncodeToPNG()
		{
			int w = Math.Max(1, width), h = Math.Max(1, height);
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + w * 4];   // filter byte 0, then transparent black RGBA pixels
				for (int y = 0; y < h; y++) zs.Write(row, 0, row.Length);
			}
			var o = new MemoryStream();
			o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			Be(ihdr, 0, w); Be(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(o, "IHDR", ihdr); Chunk(o, "IDAT", z.ToArray()); Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}
		static void Be(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		static void Chunk(Stream o, string type, byte[] data)
		{
			var len = new byte[4]; Be(len, 0, data.Length); o.Write(len, 0, 4);
			var td = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
			Buffer.BlockCopy(data, 0, td, 4, data.Length);
			o.Write(td, 0, td.Length);
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in td) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1; }
			var cb = new byte[4]; Be(cb, 0, (int)~crc); o.Write(cb, 0, 4);
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 2, 2);
	}

	public class Font : Object { }
}
