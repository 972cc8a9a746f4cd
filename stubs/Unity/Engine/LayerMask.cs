// Stands in for the Unity engine: UnityEngine.LayerMask (a bit per layer; layer names are numbered as first asked for).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers; the project's own layers take the user slots 8..31 in the order they are named.
		private static readonly List<string> _layerNames = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null
		};

		private int _mask;

		public int value { get { return _mask; } set { _mask = value; } }

		public static int NameToLayer(string layerName)
		{
			lock (_layerNames)
			{
				int layer = _layerNames.IndexOf(layerName);
				if (layer < 0 && !string.IsNullOrEmpty(layerName) && _layerNames.Count < 32)
				{
					_layerNames.Add(layerName);
					layer = _layerNames.Count - 1;
				}
				return layer;
			}
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask._mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask._mask = intVal;
			return mask;
		}
	}
}
