// Stand-in for Unity's Texture, Texture2D and Cubemap: real pixels per mip level (nothing drawn), and their enums.
using System;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum CubemapFace { PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

	public class Texture : Object
	{
		protected int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
		public FilterMode filterMode = FilterMode.Bilinear;

		// faces[face][mip]: the pixels of each mip level, row by row from the bottom.
		internal Color[][][] faces;
		internal TextureFormat fmt = TextureFormat.RGBA32;

		internal void Allocate(int faceCount, int width, int height, bool mipmap)
		{
			w = width; h = height;
			int mips = 1;
			if (mipmap) for (int s = Math.Max(width, height); s > 1; s >>= 1) mips++;
			faces = new Color[faceCount][][];
			for (int f = 0; f < faceCount; f++) {
				faces[f] = new Color[mips][];
				for (int m = 0; m < mips; m++) faces[f][m] = new Color[MipW(m) * MipH(m)];
			}
		}

		internal int MipW(int mip) { return Math.Max(1, w >> mip); }
		internal int MipH(int mip) { return Math.Max(1, h >> mip); }
		internal int Mips { get { return faces[0].Length; } }

		internal Color[] Level(int face, int mip)
		{
			if (mip < 0 || mip >= Mips) throw new ArgumentException("Invalid mip level " + mip + " for texture '" + name + "'");
			return faces[face][mip];
		}

		// What the format keeps of a colour: 8-bit channels, no alpha for RGB formats, only alpha for Alpha8.
		internal Color Store(Color c)
		{
			switch (fmt) {
			case TextureFormat.Alpha8: c = new Color(1, 1, 1, c.a); break;
			case TextureFormat.RGB24: case TextureFormat.RGB565: case TextureFormat.DXT1: case TextureFormat.ETC_RGB4:
			case TextureFormat.PVRTC_RGB2: case TextureFormat.PVRTC_RGB4: case TextureFormat.ATC_RGB4: c.a = 1; break;
			}
			return new Color(Q(c.r), Q(c.g), Q(c.b), Q(c.a));
		}
		static float Q(float v) { return (float)Math.Round(Mathf.Clamp01(v) * 255f) / 255f; }

		internal Color[] GetBlock(int face, int x, int y, int bw, int bh, int mip)
		{
			Color[] src = Level(face, mip);
			int mw = MipW(mip), mh = MipH(mip);
			if (x < 0 || y < 0 || bw < 0 || bh < 0 || x + bw > mw || y + bh > mh) throw new ArgumentException("Texture rectangle out of bounds");
			Color[] res = new Color[bw * bh];
			for (int j = 0; j < bh; j++) Array.Copy(src, (y + j) * mw + x, res, j * bw, bw);
			return res;
		}

		internal void SetBlock(int face, int x, int y, int bw, int bh, Color[] colors, int mip)
		{
			Color[] dst = Level(face, mip);
			int mw = MipW(mip), mh = MipH(mip);
			if (colors == null || colors.Length < bw * bh) throw new ArgumentException("Array size must be at least width*height");
			if (x < 0 || y < 0 || x + bw > mw || y + bh > mh) throw new ArgumentException("Texture rectangle out of bounds");
			for (int j = 0; j < bh; j++)
				for (int i = 0; i < bw; i++) dst[(y + j) * mw + x + i] = Store(colors[j * bw + i]);
		}

		internal int PixelBytes()
		{
			int n = 0;
			if (faces != null) foreach (Color[][] f in faces) foreach (Color[] l in f) n += l.Length;
			return n * (fmt == TextureFormat.Alpha8 ? 1 : fmt == TextureFormat.RGB24 ? 3 : 4);
		}

		internal override Object EngineClone()
		{
			Texture t = (Texture)base.EngineClone();
			if (faces != null) {
				t.faces = new Color[faces.Length][][];
				for (int f = 0; f < faces.Length; f++) {
					t.faces[f] = new Color[faces[f].Length][];
					for (int m = 0; m < faces[f].Length; m++) t.faces[f][m] = (Color[])faces[f][m].Clone();
				}
			}
			return t;
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { fmt = format; Allocate(1, width, height, mipmap); }

		public TextureFormat format { get { return fmt; } }
		public int mipmapCount { get { return Mips; } }

		public Color[] GetPixels(int miplevel) { return GetBlock(0, 0, 0, MipW(miplevel), MipH(miplevel), miplevel); }

		public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
		public void SetPixels(Color[] colors, int miplevel) { SetBlock(0, 0, 0, MipW(miplevel), MipH(miplevel), colors, miplevel); }

		public void Apply(bool updateMipmaps) { Apply(updateMipmaps, false); }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	}

	public class Cubemap : Texture
	{
		public Cubemap(int size, TextureFormat format, bool mipmap) { fmt = format; Allocate(6, size, size, mipmap); }

		public TextureFormat format { get { return fmt; } }
		public int mipmapCount { get { return Mips; } }

		public Color[] GetPixels(CubemapFace face, int miplevel) { return GetBlock((int)face, 0, 0, MipW(miplevel), MipH(miplevel), miplevel); }
		public void SetPixels(Color[] colors, CubemapFace face, int miplevel) { SetBlock((int)face, 0, 0, MipW(miplevel), MipH(miplevel), colors, miplevel); }

		public void Apply(bool updateMipmaps) { Apply(updateMipmaps, false); }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	}
}
