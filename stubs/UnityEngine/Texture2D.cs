// Stand-in for the Unity engine: Texture2D, an image kept as a pixel array (rows from the bottom up) that can be read, written and saved as PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private static uint[] s_aCrcTable;

		internal TextureFormat m_eFormat;
		internal Color[] m_aPixels;

		// A blank texture of the given size, as Unity makes one without a format (RGBA, with mipmaps).
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		// A blank texture: transparent black, or opaque black for a format without alpha.
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_nWidth = width;
			m_nHeight = height;
			m_eFormat = format;
			m_aPixels = new Color[width * height];
			if (!HasAlpha)
			{
				for (int i = 0; i < m_aPixels.Length; i++)
				{
					m_aPixels[i].a = 1f;
				}
			}
		}

		private bool HasAlpha
		{
			get { return m_eFormat != TextureFormat.RGB24; }
		}

		// Index of the pixel at (x, y); coordinates outside the texture wrap round, as with Unity's default repeat mode.
		private int IndexOf(int x, int y)
		{
			x %= m_nWidth;
			if (x < 0)
			{
				x += m_nWidth;
			}
			y %= m_nHeight;
			if (y < 0)
			{
				y += m_nHeight;
			}
			return y * m_nWidth + x;
		}

		public Color GetPixel(int x, int y)
		{
			return m_aPixels[IndexOf(x, y)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (!HasAlpha)
			{
				color.a = 1f;
			}
			m_aPixels[IndexOf(x, y)] = color;
		}

		// The colour at texture coordinates (u, v) in [0, 1], blended from the four nearest pixels.
		public Color GetPixelBilinear(float u, float v)
		{
			float fX = u * m_nWidth - 0.5f;
			float fY = v * m_nHeight - 0.5f;
			int nX = (int)Math.Floor(fX);
			int nY = (int)Math.Floor(fY);
			float fTx = fX - nX;
			float fTy = fY - nY;
			Color bottom = Color.Lerp(GetPixel(nX, nY), GetPixel(nX + 1, nY), fTx);
			Color top = Color.Lerp(GetPixel(nX, nY + 1), GetPixel(nX + 1, nY + 1), fTx);
			return Color.Lerp(bottom, top, fTy);
		}

		// All pixels as bytes, row by row from the bottom row.
		public Color32[] GetPixels32()
		{
			Color32[] aColors = new Color32[m_aPixels.Length];
			for (int i = 0; i < m_aPixels.Length; i++)
			{
				Color color = m_aPixels[i];
				aColors[i] = new Color32(ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a));
			}
			return aColors;
		}

		// Sets all pixels from bytes, row by row from the bottom row.
		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < m_aPixels.Length; i++)
			{
				Color32 color = colors[i];
				SetPixel(i % m_nWidth, i / m_nWidth, new Color(color.r / 255f, color.g / 255f, color.b / 255f, color.a / 255f));
			}
		}

		// Copies the source rectangle of the active render target to (destX, destY). Nothing is ever
		// drawn, so the target holds transparent black, and that is what is copied.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int nWidth = (int)source.width;
			int nHeight = (int)source.height;
			for (int y = destY; y < destY + nHeight && y < m_nHeight; y++)
			{
				for (int x = destX; x < destX + nWidth && x < m_nWidth; x++)
				{
					if (x >= 0 && y >= 0)
					{
						SetPixel(x, y, new Color(0f, 0f, 0f, 0f));
					}
				}
			}
		}

		// Uploads the pixels to the graphics device; there is none, so the pixels stay as they are.
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		// The image as a PNG file: 8-bit RGB, or RGBA for a format with alpha.
		public byte[] EncodeToPNG()
		{
			int nChannels = HasAlpha ? 4 : 3;
			MemoryStream raw = new MemoryStream();
			// PNG rows run from the top down, each led by its filter type (0: none).
			for (int y = m_nHeight - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_nWidth; x++)
				{
					Color color = m_aPixels[y * m_nWidth + x];
					raw.WriteByte(ToByte(color.r));
					raw.WriteByte(ToByte(color.g));
					raw.WriteByte(ToByte(color.b));
					if (nChannels == 4)
					{
						raw.WriteByte(ToByte(color.a));
					}
				}
			}
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(zlib);
			}

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, (uint)m_nWidth);
			WriteBigEndian(header, 4, (uint)m_nHeight);
			header[8] = 8;
			header[9] = (byte)(nChannels == 4 ? 6 : 2);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static byte ToByte(float f)
		{
			return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		}

		private static void WriteBigEndian(byte[] buffer, int nOffset, uint nValue)
		{
			buffer[nOffset] = (byte)(nValue >> 24);
			buffer[nOffset + 1] = (byte)(nValue >> 16);
			buffer[nOffset + 2] = (byte)(nValue >> 8);
			buffer[nOffset + 3] = (byte)nValue;
		}

		// A PNG chunk: length, type, data, and the CRC-32 of type and data.
		private static void WriteChunk(Stream stream, string strType, byte[] data)
		{
			byte[] chunk = new byte[12 + data.Length];
			WriteBigEndian(chunk, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
			{
				chunk[4 + i] = (byte)strType[i];
			}
			Array.Copy(data, 0, chunk, 8, data.Length);
			WriteBigEndian(chunk, 8 + data.Length, Crc32(chunk, 4, 4 + data.Length));
			stream.Write(chunk, 0, chunk.Length);
		}

		private static uint Crc32(byte[] buffer, int nOffset, int nCount)
		{
			if (s_aCrcTable == null)
			{
				uint[] aTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					aTable[n] = c;
				}
				s_aCrcTable = aTable;
			}
			uint nCrc = 0xFFFFFFFFu;
			for (int i = nOffset; i < nOffset + nCount; i++)
			{
				nCrc = s_aCrcTable[(nCrc ^ buffer[i]) & 0xFF] ^ (nCrc >> 8);
			}
			return nCrc ^ 0xFFFFFFFFu;
		}
	}
}
