// Stands in for the EZ GUI kit: EZScreenPlacement, which puts its object at a pixel offset from an edge or
// the centre of the screen, or from another object. One UI unit is one screen pixel, y up, the screen's
// centre on the render camera.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour, IUseCamera
{
	public enum HORIZONTAL_ALIGN { SCREEN_LEFT, SCREEN_RIGHT, SCREEN_CENTER, OBJECT }
	public enum VERTICAL_ALIGN { SCREEN_TOP, SCREEN_BOTTOM, SCREEN_CENTER, OBJECT }

	public class RelativeTo
	{
		public HORIZONTAL_ALIGN horizontal = HORIZONTAL_ALIGN.SCREEN_LEFT;
		public VERTICAL_ALIGN vertical = VERTICAL_ALIGN.SCREEN_TOP;
	}

	public Vector3 screenPos;
	public RelativeTo relativeTo = new RelativeTo();
	public Transform relativeObject;

	protected Camera renderCamera;

	public Camera RenderCamera
	{
		get { return renderCamera; }
		set { renderCamera = value; }
	}

	public void SetCamera(Camera c)
	{
		renderCamera = c;
		PositionOnScreen();
	}

	public void SetCamera()
	{
		SetCamera(renderCamera);
	}

	public void PositionOnScreen()
	{
		Vector3 center = renderCamera != null ? renderCamera.transform.position : Vector3.zero;
		Vector3 objectPos = relativeObject != null ? relativeObject.position : center;
		float x = screenPos.x, y = screenPos.y;
		switch (relativeTo.horizontal)
		{
			case HORIZONTAL_ALIGN.SCREEN_LEFT: x += center.x - Screen.width / 2f; break;
			case HORIZONTAL_ALIGN.SCREEN_RIGHT: x += center.x + Screen.width / 2f; break;
			case HORIZONTAL_ALIGN.SCREEN_CENTER: x += center.x; break;
			case HORIZONTAL_ALIGN.OBJECT: x += objectPos.x; break;
		}
		switch (relativeTo.vertical)
		{
			case VERTICAL_ALIGN.SCREEN_TOP: y += center.y + Screen.height / 2f; break;
			case VERTICAL_ALIGN.SCREEN_BOTTOM: y += center.y - Screen.height / 2f; break;
			case VERTICAL_ALIGN.SCREEN_CENTER: y += center.y; break;
			case VERTICAL_ALIGN.OBJECT: y += objectPos.y; break;
		}
		transform.position = new Vector3(x, y, center.z + screenPos.z);
	}
}
