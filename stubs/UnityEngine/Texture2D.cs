// Stand-in for UnityEngine.Texture2D: a plain pixel buffer; EncodeToPNG writes the head of a PNG of its size, LoadImage keeps the bytes and takes the PNG's size.
using System;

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

		// Only a PNG's signature and size, which is all LoadImage reads back (pixels are never drawn here).
		public byte[] EncodeToPNG()
		{
			var png = new byte[24] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 0, 0, 0, 0, 0 };
			WriteBigEndian(png, 16, mWidth); WriteBigEndian(png, 20, mHeight);
			return png;
		}

		static int ReadBigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
		static void WriteBigEndian(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
	}
}
