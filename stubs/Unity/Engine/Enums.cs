// Stands in for the Unity engine: the enumerations the game and the other stand-ins name.
namespace UnityEngine
{
	public enum HideFlags
	{
		None = 0,
		HideAndDontSave = 13
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		Nothing = 4
	}

	public enum TextureFormat
	{
		ARGB32 = 5
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0
	}
}
