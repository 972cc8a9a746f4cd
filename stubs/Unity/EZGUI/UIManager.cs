// Stands in for the EZ GUI kit: UIManager, which turns the mouse into pointer events each frame. It
// raycasts through its UI cameras, hands each event to the control under the pointer and to its pointer
// listeners, and keeps the keyboard focus.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EZCameraSettings
{
	public Camera camera;
	public LayerMask mask;
	public float rayDepth;
}

public class UIManager : MonoBehaviour
{
	public delegate void PointerInfoDelegate(POINTER_INFO ptr);

	private const float DragThreshold = 8f;

	private static UIManager s_Instance;

	public EZCameraSettings[] uiCameras = new EZCameraSettings[0];

	protected UITextField focusObj;
	protected PointerInfoDelegate mouseTouchListeners;
	protected POINTER_INFO curPtr;
	protected IUIObject pressedObj;
	protected bool dragged;
	protected Vector3 lastMousePos;

	public static UIManager instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = (UIManager)FindObjectOfType(typeof(UIManager));
			return s_Instance;
		}
	}

	public static bool Exists()
	{
		return instance != null;
	}

	public void Awake()
	{
		if (s_Instance == null)
			s_Instance = this;
	}

	public UITextField FocusObject
	{
		get { return focusObj; }
		set
		{
			focusObj = value;
			if (value != null)
				value.GotFocus();
		}
	}

	public void AddCamera(Camera cam, LayerMask mask, float depth, int index)
	{
		var list = new List<EZCameraSettings>(uiCameras);
		list.Insert(Math.Max(Math.Min(index, list.Count), 0), new EZCameraSettings { camera = cam, mask = mask, rayDepth = depth });
		uiCameras = list.ToArray();
	}

	public void RemoveCamera(int index)
	{
		var list = new List<EZCameraSettings>(uiCameras);
		list.RemoveAt(index);
		uiCameras = list.ToArray();
	}

	public void AddMouseTouchPtrListener(PointerInfoDelegate del)
	{
		mouseTouchListeners += del;
	}

	public void RemoveMouseTouchPtrListener(PointerInfoDelegate del)
	{
		mouseTouchListeners -= del;
	}

	// Whether the pointer event being handled is over a UI control.
	public bool DidAnyPointerHitUI()
	{
		return curPtr.targetObj != null;
	}

	// Presses the control as a pointer released over it would: a press, then a tap.
	public void Press(IUIObject control)
	{
		Vector3 pos = control.transform.position;
		curPtr = new POINTER_INFO { active = true, targetObj = control, devicePos = pos, origPos = pos };
		curPtr.camera = control.RenderCamera != null ? control.RenderCamera : (uiCameras.Length > 0 ? uiCameras[0].camera : null);
		curPtr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
		Dispatch(control);
		curPtr.active = false;
		curPtr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		Dispatch(control);
	}

	private void Dispatch(IUIObject target)
	{
		if (target != null)
			target.OnInput(ref curPtr);
		if (mouseTouchListeners != null)
			mouseTouchListeners(curPtr);
	}

	// The control under the screen point, through the UI cameras in order; sets the camera that hit.
	private IUIObject Raycast(Vector3 screenPos, out Camera cam)
	{
		cam = uiCameras.Length > 0 ? uiCameras[uiCameras.Length - 1].camera : null;
		foreach (EZCameraSettings settings in uiCameras)
		{
			if (settings.camera == null)
				continue;
			RaycastHit hit;
			if (Physics.Raycast(settings.camera.ScreenPointToRay(screenPos), out hit, settings.rayDepth, settings.mask))
			{
				cam = settings.camera;
				foreach (Component c in hit.collider.gameObject.GetComponents<Component>())
				{
					if (c is IUIObject)
						return (IUIObject)c;
				}
				return null;
			}
		}
		return null;
	}

	public void Update()
	{
		// Only the mouse is read, with buttons 0 and 1. EZ GUI's UIManager also takes touches on
		// touch devices. No key input reaches focusObj in this stub.
		Vector3 pos = Input.mousePosition;
		Camera cam;
		IUIObject over = Raycast(pos, out cam);
		bool leftDown = Input.GetMouseButtonDown(0), rightDown = Input.GetMouseButtonDown(1);
		bool leftUp = Input.GetMouseButtonUp(0), rightUp = Input.GetMouseButtonUp(1);
		bool held = Input.GetMouseButton(0) || Input.GetMouseButton(1);
		bool moved = pos != lastMousePos;

		curPtr.camera = cam;
		curPtr.devicePos = pos;
		curPtr.inputDelta = pos - lastMousePos;
		curPtr.targetObj = over;
		lastMousePos = pos;

		if (leftDown || rightDown)
		{
			curPtr.active = true;
			curPtr.origPos = pos;
			pressedObj = over;
			dragged = false;
			curPtr.evt = leftDown ? POINTER_INFO.INPUT_EVENT.PRESS : POINTER_INFO.INPUT_EVENT.RIGHT_PRESS;
			if (focusObj != null && !ReferenceEquals(over, focusObj))
				focusObj = null;
		}
		else if (leftUp || rightUp)
		{
			curPtr.active = false;
			if (!dragged)
				curPtr.evt = leftUp ? POINTER_INFO.INPUT_EVENT.TAP : POINTER_INFO.INPUT_EVENT.RIGHT_TAP;
			else
				curPtr.evt = ReferenceEquals(over, pressedObj) ? POINTER_INFO.INPUT_EVENT.RELEASE : POINTER_INFO.INPUT_EVENT.RELEASE_OFF;
			if (!ReferenceEquals(over, pressedObj) && pressedObj != null)
			{
				POINTER_INFO off = curPtr;
				off.evt = POINTER_INFO.INPUT_EVENT.RELEASE_OFF;
				pressedObj.OnInput(ref off);
			}
			pressedObj = null;
		}
		else if (held)
		{
			if ((pos - curPtr.origPos).magnitude > DragThreshold)
				dragged = true;
			bool right = Input.GetMouseButton(1) && !Input.GetMouseButton(0);
			curPtr.evt = dragged && moved
				? (right ? POINTER_INFO.INPUT_EVENT.RIGHT_DRAG : POINTER_INFO.INPUT_EVENT.DRAG)
				: POINTER_INFO.INPUT_EVENT.NO_CHANGE;
		}
		else
		{
			if (moved && pressedObj != null && !ReferenceEquals(over, pressedObj))
			{
				POINTER_INFO off = curPtr;
				off.evt = POINTER_INFO.INPUT_EVENT.MOVE_OFF;
				pressedObj.OnInput(ref off);
			}
			pressedObj = over;
			curPtr.evt = moved ? POINTER_INFO.INPUT_EVENT.MOVE : POINTER_INFO.INPUT_EVENT.HOVER;
		}
		Dispatch(over);
	}
}
