/*
 * Animates a list of GameObjects vertically by one shared float height added to each object's
 * recorded local offset. The ghost coroutine raises or lowers them to a hover height, fades a
 * WOPrefabColor, then bobs them indefinitely. The drop coroutine lets them fall from the current
 * height with damped bounces, then restores the saved layer. Both are started through the Do
 * methods, which first stop any running coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using LanleVo.Simulation;
using JetBrains.Annotations;
using UnityEngine;

//-----------------------------------------------------------------
public class WOPrefabPlacement : MonoBehaviour
{
	//-----------------------------------------------------------------
	[UsedImplicitly]
	public List<GameObject> GameObjects = new List<GameObject>();
		
	const float _ghostAppearAtHeight = 70f;
	const float _maxFloatHeight = 60f;
	const float _ghostBobHeight = 6f;
	const float _ghostBobSpeed = 2f;
	const float _ghostAlpha = 0.7f;
	const float _damping = 0.25f;
	const int _numBounces = 3;
	const float _gravity = -1000f;
	
	float _floatHeight = 0f;
	
	Dictionary<GameObject,Vector3> _offsets = new Dictionary<GameObject, Vector3>();
	int _savedLayer;
	
	//-----------------------------------------------------------------
	public void ClearAllGameObjects()
	{
		GameObjects.Clear();
		_offsets.Clear();
	}
	
	//-----------------------------------------------------------------
	public void AddGameObject(GameObject go)
	{
		if( go == null )
			return;
		GameObjects.Add(go);
		// Adding an object again appends it to the list a second time and overwrites its offset
		// with its current local position.
		_offsets[go] = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, go.transform.localPosition.z);
	}

	//-----------------------------------------------------------------
	[UsedImplicitly]
	public virtual void Reset()
	{
		Transform main = transform.Find("main");
		if( main != null )
		{
			GameObjects.Add(main.gameObject);
		}
	}
	
	//-----------------------------------------------------------------
	[UsedImplicitly]
	void Awake()
	{
		// The layer is recorded once here and restored only at the end of DropRoutine; both
		// routines move the objects to layer 0 first.
		_savedLayer = gameObject.layer;
		
		//save initial offsets
		foreach(var go in GameObjects)
		{
			_offsets[go] = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, go.transform.localPosition.z);
		}
	}

	//-----------------------------------------------------------------
	private void MoveToLayer(int layer)
	{
		foreach(GameObject go in GameObjects)
		{
			go.layer = layer;
		}		
	}
	
	//-----------------------------------------------------------------
	IEnumerator GhostRoutine(WOPrefabColor prefabColor, bool fromGround)
	{
		float accTime = 0f;
		
		MoveToLayer(0);
		
		//lift up or go down
		if( fromGround )
		{
			// This is the launch speed that would carry the objects to 70 under gravity -1000:
			// sqrt(2*70/1000)≈0.374 s times 1000 gives about 374 units/s upward. The loop stops at
			// 60, where the speed is still about 141.
			float dropMaxSpeed = _gravity * Mathf.Sqrt(2 * _ghostAppearAtHeight / -_gravity);
			float speed = -dropMaxSpeed;
			
			_floatHeight = 0f;
			while( _floatHeight < _maxFloatHeight )
			{
				_floatHeight += Time.deltaTime * speed;
				speed += Time.deltaTime * _gravity;
				
				//this is to handle Unity's funky deltaTimes on first frame
				if( speed < 0.0001f )
					speed = 0.0001f;

				if( prefabColor != null )
				{
					float percentDone = _floatHeight / _maxFloatHeight;
					prefabColor.Alpha = Mathf.Lerp(1f, _ghostAlpha, percentDone);
				}
				SetTransforms();
				yield return null;
			}
		}
		else
		{
			_floatHeight = _ghostAppearAtHeight;
			
			float fallSpeed = 12f;
			while( _floatHeight > _maxFloatHeight )
			{
				_floatHeight -= Time.deltaTime * fallSpeed;
				
				if( prefabColor != null )
				{
					// Falling at 12 units/s from 70 to 60 takes about 0.83 s. The divisor 10 is
					// that gap, so alpha climbs from 0 at 70 to 0.7 at 60.
					float percentDone = 1f - (_floatHeight - _maxFloatHeight) / 10f;
					prefabColor.Alpha = percentDone * _ghostAlpha;
				}
				SetTransforms();
				yield return null;
			}
		}
		
		if( prefabColor != null )
		{
			prefabColor.Alpha = _ghostAlpha;
		}

		//bob
		while(true)
		{
			// Hovers between 54 and 66 with a period of π seconds. The loop never ends, so only
			// StopAllCoroutines in the Do methods stops it.
			_floatHeight = _maxFloatHeight + _ghostBobHeight * Mathf.Sin(accTime * _ghostBobSpeed);
			accTime += Time.deltaTime;
			SetTransforms();
			yield return null;
		}
	}

	//-----------------------------------------------------------------
	IEnumerator DropRoutine()
	{
		MoveToLayer(0);
		
		if( _floatHeight != 0 )
		{
			//t = time in the air computed using physics lingo
			int bounces = 0;
			float apex = _floatHeight;
			float t_ground = Mathf.Sqrt( -2 * apex / _gravity );
			float acc_time = 0;
			
			while( bounces < _numBounces )
			{
				acc_time += Time.deltaTime;
				
				if( acc_time > t_ground )
				{
					apex *= _damping;
					float apex_top = Mathf.Sqrt( -2 * apex / _gravity );
					
					// Each bounce keeps a quarter of the previous apex (60, 15, 3.75) and rewinds
					// time to minus the new rise time. The parabola below then restarts at height
					// 0 and peaks when acc_time reaches 0; after the first landing t_ground
					// becomes sqrt(0.03)≈0.173 s.
					acc_time = acc_time - t_ground - apex_top;
					t_ground = apex_top;
					
					//touching the ground
					_floatHeight = 0;
					
					//get ready for the next bounce
					bounces++;
				}
				else
				{
					_floatHeight = 0.5f * _gravity * acc_time * acc_time + apex;
					SetTransforms();
					yield return null;
				}
			}
			// Height is zero after the third landing, so this leaves every object at its offset.
			SetTransforms();
		}
		
		MoveToLayer(_savedLayer);
	}
	
	//-----------------------------------------------------------------
	public void DoDropRoutine()
	{
		StopAllCoroutines();
		_floatHeight = _maxFloatHeight;
		foreach(GameObject go in GameObjects)
		{
			// The current local positions become the new base offsets before the 60-unit height is
			// applied on top of them.
			_offsets[go] = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, go.transform.localPosition.z);
		}
		SetTransforms();
		StartCoroutine(DropRoutine());
	}
	
	//-----------------------------------------------------------------
	public void DoGhostRoutine(WOPrefabColor prefabColor, bool fromGround)
	{
		StopAllCoroutines();
		StartCoroutine(GhostRoutine(prefabColor, fromGround));
		
	}
		
	//-----------------------------------------------------------------
	void SetTransforms()
	{
		foreach(var go in GameObjects)
		{
			Vector3 loc = new Vector3(0f, _floatHeight, 0f);
			// Objects without a recorded offset are placed at (0, height, 0).
			if( _offsets.ContainsKey(go) )
				loc += _offsets[go];
			go.transform.localPosition = loc;
		}
	}
}
