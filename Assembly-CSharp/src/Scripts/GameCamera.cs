/*
 * Keeps an orthographic camera at one world unit per screen pixel by setting its size to half the
 * screen height on start and on resolution change; SetPosition fixes z at -1.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour, IResolutionChangeHandler {
	public void HandleResolutionChange() {
		camera.orthographicSize = Screen.height/2f;
	}

	public void Start() {
		camera.orthographic = true;
		camera.orthographicSize = Screen.height/2f;
	}

	public void SetPosition(Vector3 pos, int cameraDepth) {
		camera.depth = cameraDepth;
		camera.transform.localPosition = new Vector3(pos.x, pos.y, -1);
	}
}
