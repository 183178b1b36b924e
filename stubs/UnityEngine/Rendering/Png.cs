// Stand-in for UnityEngine (not the engine): the PNG reader/writer behind Texture2D.LoadImage/EncodeToPNG
// (8-bit, non-interlaced PNG in; RGBA PNG out), plus the size of a JPEG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	static class Png
	{
		static readonly byte[] Sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static uint[] crcTable;

		static uint Crc(byte[] b, int off, int len)
		{
			if (crcTable == null)
			{
				crcTable = new uint[256];
				for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; crcTable[n] = c; }
			}
			uint crc = 0xFFFFFFFF;
			for (int i = off; i < off + len; i++) crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFF;
		}
		static int BE(byte[] b, int o) { return b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]; }
		static void PutBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) b[i] = (byte)type[i];
			Array.Copy(data, 0, b, 4, data.Length);
			PutBE(s, (uint)data.Length); s.Write(b, 0, b.Length); PutBE(s, Crc(b, 0, b.Length));
		}

		// Unity's pixel rows run bottom-up, PNG rows top-down.
		public static byte[] Encode(Color32[] px, int w, int h)
		{
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { Color32 c = px[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var ihdr = new MemoryStream();
			PutBE(ihdr, (uint)w); PutBE(ihdr, (uint)h); ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			var o = new MemoryStream();
			o.Write(Sig, 0, 8);
			Chunk(o, "IHDR", ihdr.ToArray()); Chunk(o, "IDAT", z.ToArray()); Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		public static Color32[] Decode(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 33) return null;
			for (int i = 0; i < 8; i++) if (d[i] != Sig[i]) return null;
			int depth = 0, ctype = 0, interlace = 0;
			byte[] pal = null, trns = null;
			var idat = new MemoryStream();
			for (int p = 8; p + 8 <= d.Length;)
			{
				int len = BE(d, p);
				string type = System.Text.Encoding.ASCII.GetString(d, p + 4, 4);
				int o = p + 8;
				if (len < 0 || o + len > d.Length) return null;
				if (type == "IHDR") { w = BE(d, o); h = BE(d, o + 4); depth = d[o + 8]; ctype = d[o + 9]; interlace = d[o + 12]; }
				else if (type == "PLTE") { pal = new byte[len]; Array.Copy(d, o, pal, 0, len); }
				else if (type == "tRNS") { trns = new byte[len]; Array.Copy(d, o, trns, 0, len); }
				else if (type == "IDAT") idat.Write(d, o, len);
				else if (type == "IEND") break;
				p = o + len + 4;
			}
			int ch = ctype == 0 ? 1 : ctype == 2 ? 3 : ctype == 3 ? 1 : ctype == 4 ? 2 : ctype == 6 ? 4 : 0;
			if (w <= 0 || h <= 0 || depth != 8 || interlace != 0 || ch == 0) return null;
			var raw = new MemoryStream();
			idat.Position = 0;
			try { using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw); } catch (InvalidDataException) { return null; }
			byte[] r = raw.ToArray();
			int stride = w * ch;
			if (r.Length < (stride + 1) * h) return null;
			byte[] cur = new byte[stride], prev = new byte[stride];
			var px = new Color32[w * h];
			for (int y = 0; y < h; y++)
			{
				int f = r[y * (stride + 1)];
				Array.Copy(r, y * (stride + 1) + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= ch ? cur[i - ch] : 0, b = prev[i], c = i >= ch ? prev[i - ch] : 0;
					int pr = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? Paeth(a, b, c) : 0;
					cur[i] = (byte)(cur[i] + pr);
				}
				for (int x = 0; x < w; x++)
				{
					int i = x * ch;
					Color32 col;
					if (ctype == 0) col = new Color32(cur[i], cur[i], cur[i], 255);
					else if (ctype == 2) col = new Color32(cur[i], cur[i + 1], cur[i + 2], 255);
					else if (ctype == 4) col = new Color32(cur[i], cur[i], cur[i], cur[i + 1]);
					else if (ctype == 6) col = new Color32(cur[i], cur[i + 1], cur[i + 2], cur[i + 3]);
					else
					{
						int k = cur[i] * 3;
						if (pal == null || k + 2 >= pal.Length) return null;
						col = new Color32(pal[k], pal[k + 1], pal[k + 2], trns != null && cur[i] < trns.Length ? trns[cur[i]] : (byte)255);
					}
					px[(h - 1 - y) * w + x] = col;
				}
				byte[] t = prev; prev = cur; cur = t;
			}
			return px;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}

		public static bool JpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			for (int p = 2; p + 9 < d.Length;)
			{
				if (d[p] != 0xFF) return false;
				int m = d[p + 1], len = d[p + 2] << 8 | d[p + 3];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { h = d[p + 5] << 8 | d[p + 6]; w = d[p + 7] << 8 | d[p + 8]; return w > 0 && h > 0; }
				p += 2 + len;
			}
			return false;
		}
	}
}
