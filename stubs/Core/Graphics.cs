// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Graphics): draws nothing; keeps texture sizes
// read from the PNG files and paces the main loop to the device's 60 frames a second.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Sce.PlayStation.Core.Graphics
{
	public struct ScreenSize
	{
		public int Width, Height;
	}

	public class GraphicsContext
	{
		public const int FramesPerSecond = 60;
		Stopwatch m_clock = Stopwatch.StartNew();
		double m_nextFrame;
		Vector4 m_clearColor;

		public ScreenSize Screen { get { return new ScreenSize { Width = 960, Height = 544 }; } }

		public void SetClearColor(Vector4 colour) { m_clearColor = colour; }
		public void Clear() { }
		public void SetShaderProgram(ShaderProgram program) { }
		public void SetTexture(int unit, Texture2D texture) { }
		public void SetVertexBuffer(int index, VertexBuffer buffer) { }

		// Presents the frame: waits for the next vsync, 1/60 s after the last one
		public void SwapBuffers()
		{
			m_nextFrame += 1.0 / FramesPerSecond;
			double now = m_clock.Elapsed.TotalSeconds;
			if (m_nextFrame < now - 1.0 / FramesPerSecond)
				m_nextFrame = now;
			while ((now = m_clock.Elapsed.TotalSeconds) < m_nextFrame)
				Thread.Sleep(Math.Max(0, (int)((m_nextFrame - now) * 1000) - 1));
		}
	}

	public enum TextureFilterMode { Linear }

	public class Texture2D : IDisposable
	{
		internal string FileName { get; private set; }
		internal int Width { get; private set; }
		internal int Height { get; private set; }

		// Reads the width and height from the PNG header
		public Texture2D(string fileName, bool mipmap)
		{
			FileName = fileName;
			using (var stream = File.OpenRead(fileName))
			{
				var header = new byte[24];
				if (stream.Read(header, 0, 24) < 24 || header[1] != 'P' || header[2] != 'N' || header[3] != 'G')
					throw new ArgumentException("Not a PNG file: " + fileName);
				Width = ReadInt(header, 16);
				Height = ReadInt(header, 20);
			}
		}

		static int ReadInt(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }

		public void SetFilter(TextureFilterMode mode) { }
		public void Dispose() { }
	}

	public class ShaderProgram : IDisposable
	{
		public ShaderProgram(string fileName) { }

		public int FindUniform(string name) { return 0; }

		public void SetUniformValue(int index, ref Matrix4 value) { }
		public void SetAttributeBinding(int index, string name) { }
		public void Dispose() { }
	}

	public enum VertexFormat { Float2, Float4 }

	public class VertexBuffer { }
}
