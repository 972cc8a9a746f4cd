/*
 * Replaces the system cursor with a sprite chosen by tag. SetCursor activates the first CursorDesc
 * whose Tag matches. While a sprite is active, Update hides the hardware cursor and moves the
 * sprite to the mouse each frame; when none is active it shows the hardware cursor again.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class CursorDesc {
	// ReSharper disable InconsistentNaming
	public string Tag;
	public GameObject Sprite;
	// ReSharper restore InconsistentNaming
}

public class CursorMgr : MonoBehaviour {
	private CursorDesc _current;
	private string _currentKey;

	public List<CursorDesc> Descs = new List<CursorDesc>();

	/// <summary>
	/// An unknown key hides the current sprite and leaves none active, so the system cursor returns
	/// on the next Update.
	/// </summary>
	public void SetCursor(string key) {
		if (key == _currentKey) return;
		
		if (_current != null) {
			_current.Sprite.SetActive(false);
			_current = null;
			_currentKey = null;
		}

		foreach(var desc in Descs) {
			if (desc.Tag != key) continue;
			_current = desc;
			_currentKey = key;
			_current.Sprite.SetActive(true);
			SetPosition();
			break;
		}
	}

	private void SetPosition()
	{
		if (_current == null) return;
		if (_current.Sprite == null) return;

		// Offsets the mouse position from the screen centre: on a 1024x768 screen, a mouse at
		// (512, 384) gives (0, 0).
		var pos = new Vector3(Input.mousePosition.x - Screen.width/2f, Input.mousePosition.y - Screen.height/2f, 0);
		_current.Sprite.transform.localPosition = pos;
	}

	[UsedImplicitly] private void Start() {
		foreach (var desc in Descs) desc.Sprite.SetActive(false);
	}

	[UsedImplicitly] private void Update() {
		if (_current != null) {
			Screen.showCursor = false;
			SetPosition();
		} else {
			Screen.showCursor = true;
		}
	}
}
