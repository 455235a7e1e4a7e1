// Stand-in for Unity's asset and render types (Texture2D, ImageConversion, Sprite, Font, Camera, CanvasGroup): blank placeholders that keep what is set.
using System;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		internal byte[] data;
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Keeps the bytes; a PNG's header gives the size.
		public bool LoadImage(byte[] bytes)
		{
			data = bytes;
			if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
			{
				width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
				height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
			}
			return true;
		}
	}

	public static class ImageConversion
	{
		// A blank 1x1 PNG for a texture that was never loaded.
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			return tex.data ?? Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite { texture = texture, rect = rect }; }
	}

	public class Font : Object { }

	public class Camera : Component
	{
		public Color backgroundColor;
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool blocksRaycasts = true, interactable = true;
	}
}
