// Stand-in for UnityEngine.Texture2D: a plain pixel buffer; EncodeToPNG writes it as a PNG, LoadImage keeps the bytes and takes the PNG's size.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		Color[] mPixels;
		internal byte[] mImageBytes;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Resize(width, height);
		}

		public TextureFormat format { get; private set; }

		public bool Resize(int width, int height)
		{
			mWidth = Math.Max(0, width);
			mHeight = Math.Max(0, height);
			mPixels = new Color[mWidth * mHeight];
			return true;
		}

		public Color GetPixel(int x, int y)
		{
			if (mWidth == 0 || mHeight == 0) return new Color(0, 0, 0, 0);
			x = Math.Clamp(x, 0, mWidth - 1); y = Math.Clamp(y, 0, mHeight - 1);
			return mPixels[y * mWidth + x];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= mWidth || y >= mHeight) return;
			mPixels[y * mWidth + x] = color;
		}
		public Color[] GetPixels(int miplevel) { return (Color[])mPixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < mPixels.Length) throw new ArgumentException("Texture2D.SetPixels: array is too small");
			Array.Copy(colors, mPixels, mPixels.Length);
		}

		public void Apply() { }

		// Keeps the bytes; a PNG gives the texture its size (pixels stay blank), anything else leaves it 8x8 as Unity does for bad data.
		public bool LoadImage(byte[] data)
		{
			mImageBytes = data;
			bool png = data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
			if (png)
				Resize(ReadBigEndian(data, 16), ReadBigEndian(data, 20));
			else
				Resize(8, 8);
			return png;
		}

		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = mHeight - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < mWidth; x++)
				{
					Color c = mPixels[y * mWidth + x];
					raw.WriteByte(ToByte(c.r)); raw.WriteByte(ToByte(c.g)); raw.WriteByte(ToByte(c.b)); raw.WriteByte(ToByte(c.a));
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			WriteBigEndian(ihdr, 0, mWidth); WriteBigEndian(ihdr, 4, mHeight);
			ihdr[8] = 8; ihdr[9] = 6;
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float v) { return (byte)Math.Clamp((int)Math.Round(v * 255f), 0, 255); }
		static int ReadBigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
		static void WriteBigEndian(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			WriteBigEndian(head, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var tail = new byte[4];
			WriteBigEndian(tail, 0, (int)~crc);
			s.Write(tail, 0, 4);
		}
	}
}
