/*
 * Shows a tutorial caption over an ant. Each frame Update compares the ant's pause type with the
 * last one seen; when it changes, Update sets the matching text and shows the sprites, or hides
 * them. Show and Hide record a fade start time and end alphas, which UpdateAlpha applies over 0.3
 * seconds.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

//-----------------------------------------------------------------
public class WOPrefabTutorial : MonoBehaviour
{
	//-----------------------------------------------------------------
	[UsedImplicitly]
	public WorldObjectProxy WorldObjectProxy;
	[UsedImplicitly]
	public BTButton BackSprite;
	[UsedImplicitly]
	public SpriteText SpriteText;
	[UsedImplicitly]
	public string TestString = string.Empty;
	
	AntPauseType _antPauseType;

	const float FadeTiming = 0.3f;
	float _fadeStartTime;
	float _startAlpha;
	float _endAlpha;

	//-----------------------------------------------------------------
	[UsedImplicitly]
	void Start()
	{
		BackSprite.Hide(true);
		SpriteText.Hide(true);
	}

	//-----------------------------------------------------------------
	void Show()
	{
		_fadeStartTime = Time.time;
		_startAlpha = 0f;
		_endAlpha = 1f;
		BackSprite.Hide(false);
		SpriteText.Hide(false);
		
	}
	
	//-----------------------------------------------------------------
	void Hide()
	{
		_fadeStartTime = Time.time;
		_startAlpha = 1f;
		_endAlpha = 0f;
		BackSprite.Hide(true);
		SpriteText.Hide(true);
	}
	
	//-----------------------------------------------------------------
	void UpdateAlpha()
	{
		// A start time of 0 means no fade is running, and it is reset once a fade completes. For
		// example, Show at t=5.0 gives alpha 0.5 at 5.15 and 1 from 5.3 on.
		if( _fadeStartTime == 0f )
			return;

		float durationAlpha = Mathf.Clamp01((Time.time - _fadeStartTime)/FadeTiming);
		float alpha = Mathf.Lerp(_startAlpha, _endAlpha, durationAlpha);
		
		if( durationAlpha == 1f )
			_fadeStartTime = 0f;
		
		
		BackSprite.Color = new Color(BackSprite.Color.r, BackSprite.Color.g, BackSprite.Color.b, alpha);
		SpriteText.Color = new Color(SpriteText.Color.r, SpriteText.Color.g, SpriteText.Color.b, alpha);
	}

	//-----------------------------------------------------------------
	[UsedImplicitly]
	void Update()
	{
		// Without a proxy, Hide is called every frame, which restarts the fade timing each time.
		if( WorldObjectProxy == null )
		{
			Hide();
			return;
		}
		
		WOAnt ant = WorldObjectProxy.WorldObject as WOAnt;
		if( ant == null )
			return;
		
		// This runs before the change check so a fade keeps advancing on frames where the pause
		// type stays the same.
		UpdateAlpha();
		
		if( ant.AntPauseType == _antPauseType )
			return;
		
		_antPauseType = ant.AntPauseType;
		
		switch(_antPauseType)
		{
		case AntPauseType.None:
			Hide();
			break;
		case AntPauseType.Emerge:
			SpriteText.Text = "I emerge from my house's front door.";
			Show();
			break;
		case AntPauseType.Pickup:
			SpriteText.Text = "I harvest available goods when I pass.";
			Show();
			break;
		case AntPauseType.Intersection:
			SpriteText.Text = "At intersections I try to turn right. If I can't, I turn left.";
			Show();
			break;
		case AntPauseType.Dropoff:
			SpriteText.Text = "I sell my good to the palace.";
			Show();
			break;

		}
	}
}
