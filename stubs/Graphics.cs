// Stand-in for the handheld's renderer (Sce.PlayStation.Core.Graphics) and image and font
// loading (Sce.PlayStation.Core.Imaging). Nothing is drawn: the context keeps its state, and
// loading only checks that the file is there, as the device would fail on a missing one.
using System;
using System.IO;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core.Graphics
{
	public class GraphicsScreen
	{
		public ImageRect Rectangle { get { return new ImageRect(0, 0, 960, 544); } }
		public float AspectRatio { get { return 960f / 544f; } }
	}

	public class GraphicsContext
	{
		ImageRect scissor = new ImageRect(0, 0, 960, 544);

		public GraphicsContext()
		{
			HostFiles.Prepare();
		}

		public GraphicsScreen Screen { get; } = new GraphicsScreen();

		public ImageRect GetScissor() { return scissor; }
		public void SetScissor(ImageRect rect) { scissor = rect; }
		public void SetClearColor(float r, float g, float b, float a) { }
		public void Clear() { }
		public void SwapBuffers() { }
	}

	public enum PixelFormat
	{
		Rgba
	}

	public class Texture2D
	{
		public Texture2D(string fileName, bool mipmap)
		{
			HostFiles.Open(fileName);
		}

		public Texture2D(int width, int height, bool mipmap, PixelFormat format)
		{
		}

		public void SetPixels(int level, byte[] pixels)
		{
		}
	}

	/// <summary>
	/// The host's file system: /Application is the game's own folder, and /Documents is a
	/// writable folder that the host makes before the game runs.
	/// </summary>
	internal static class HostFiles
	{
		public const string Documents = "/Documents";

		public static void Prepare()
		{
			Directory.CreateDirectory(Documents);
		}

		public static string Resolve(string path)
		{
			if (path.StartsWith("/Application/") || path == "/Application") {
				return Path.Combine(AppContext.BaseDirectory, path.Substring("/Application".Length).TrimStart('/'));
			}
			return path;
		}

		public static string Open(string path)
		{
			string local = Resolve(path);
			if (!File.Exists(local)) {
				throw new FileNotFoundException("not found on the host: " + path, path);
			}
			return local;
		}
	}
}

namespace Sce.PlayStation.Core.Imaging
{
	public struct ImageRect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public ImageRect(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}

	public enum FontAlias
	{
		System
	}

	public enum FontStyle
	{
		Regular,
		Bold
	}

	public class Font
	{
		public Font(string fileName, int size, FontStyle style)
		{
			Sce.PlayStation.Core.Graphics.HostFiles.Open(fileName);
		}

		public Font(FontAlias alias, int size, FontStyle style)
		{
		}
	}
}
