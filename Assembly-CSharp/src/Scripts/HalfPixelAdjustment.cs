using UnityEngine;

public class HalfPixelAdjustment : MonoBehaviour {
	public void Awake() {
		if(SystemInfo.graphicsDeviceVersion.ToLower().StartsWith("direct3d 9")) {
			transform.localPosition = new Vector3(-0.5f, -0.5f, -1); // Move in by half a pixel
		} else {
			transform.localPosition = Vector3.zero;
		}
	}
}
