// Stands in for the Unity engine's textures: Texture, Texture2D, RenderTexture. They keep their size and
// format; nothing is drawn, so there are no pixels to upload or read back.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public sealed class Texture2D : Texture
	{
		private TextureFormat _format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			_format = format;
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}
	}

	public sealed class RenderTexture : Texture
	{
		private int _depth;
		private RenderTextureFormat _format;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			_depth = depth;
			_format = format;
		}

		// The texture cameras and ReadPixels work on when set; null is the screen.
		public static RenderTexture active { get; set; }

		public void Create()
		{
		}

		public void Release()
		{
		}
	}
}
