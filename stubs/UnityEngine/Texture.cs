// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (not Unity's code): textures keep their pixels,
// ReadPixels copies from the active render texture, and EncodeToPNG writes a real PNG (RGBA, 8 bits,
// zlib-compressed with System.IO.Compression).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The format and mipChain arguments are ignored: pixels are always kept as one Color per
		/// texel.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			base.width = width; base.height = height;
			pixels = new Color[width * height];
		}
		public override int width { get => base.width; set { } }
		public override int height { get => base.height; set { } }

		/// <summary>
		/// Out-of-range coordinates are always clamped to the edge here, while Unity clamps or
		/// repeats them according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of the texture");
			Array.Copy(colors, pixels, colors.Length);
		}
		public void Apply() { }
		/// <summary>Copies a rectangle of RenderTexture.active; nothing is read when none is active (no screen here).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			var rt = RenderTexture.active;
			if (rt == null) return;
			int sx = (int)source.x, sy = (int)source.y;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					if (sx + x >= 0 && sy + y >= 0 && sx + x < rt.width && sy + y < rt.height) SetPixel(destX + x, destY + y, rt.Pixels[(sy + y) * rt.width + sx + x]);
		}
		internal override Object CloneObject() { var t = (Texture2D)base.CloneObject(); t.pixels = (Color[])pixels.Clone(); return t; }

		/// <summary>Rows go top first in a PNG; Unity's y runs up from the bottom.</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					raw.WriteByte(Byte(c.r)); raw.WriteByte(Byte(c.g)); raw.WriteByte(Byte(c.b)); raw.WriteByte(Byte(c.a));
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new byte[13];
			BigEndian(header, 0, (uint)width); BigEndian(header, 4, (uint)height);
			header[8] = 8; header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static byte Byte(float v) => (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var len = new byte[4]; BigEndian(len, 0, (uint)data.Length); s.Write(len);
			var body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			data.CopyTo(body, 4);
			s.Write(body);
			var crc = new byte[4]; BigEndian(crc, 0, Crc(body)); s.Write(crc);
		}
		static uint Crc(byte[] data)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte b in data)
			{
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return c ^ 0xFFFFFFFF;
		}
	}

	public class RenderTexture : Texture
	{
		Color[] pixels;
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		internal Color[] Pixels => pixels != null && pixels.Length == width * height ? pixels : pixels = new Color[width * height];
	}
}
