// Stands in for the Unity engine: UnityEngine.Camera. Keeps its settings and draws nothing; Render gives the
// scripts on its object OnPreRender and OnPostRender. Turns screen points into rays with plain
// orthographic or perspective maths.
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		// Unity's default vertical field of view, in degrees, for perspective cameras.
		private const float FieldOfView = 60f;

		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }

		public void Render()
		{
			foreach (Component component in gameObject._components.ToArray())
			{
				if (component is MonoBehaviour && ((MonoBehaviour)component)._running)
				{
					Engine.CallMessage(component, "OnPreRender", null);
					Engine.CallMessage(component, "OnPostRender", null);
				}
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform at = transform;
			Quaternion rotation = at.rotation;
			Vector3 offset = ViewOffset(position);
			if (orthographic)
				return new Ray(at.position + rotation * new Vector3(offset.x * orthographicSize, offset.y * orthographicSize, 0f), rotation * Vector3.forward);
			float slope = (float)Math.Tan(FieldOfView * Mathf.Deg2Rad / 2f);
			return new Ray(at.position, rotation * new Vector3(offset.x * slope, offset.y * slope, 1f));
		}

		// The screen point's offset from the centre, in half screen heights.
		private static Vector3 ViewOffset(Vector3 position)
		{
			float halfHeight = Screen.height / 2f;
			return new Vector3((position.x - Screen.width / 2f) / halfHeight, (position.y - halfHeight) / halfHeight, 0f);
		}
	}
}
