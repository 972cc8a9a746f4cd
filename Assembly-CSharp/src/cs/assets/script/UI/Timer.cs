using UnityEngine;
using JetBrains.Annotations;
using LanleVo.Simulation;

public class Timer : MonoBehaviour, GameTextParser
{
	// minimum angle when the button is at night - corresponds to Night End - Lunar Noon
	[UsedImplicitly] public float MinAngle;
	// maximum angle when the button is at day - corresponds to Day End - Solar Noon
	[UsedImplicitly] public float MaxAngle;
	
	// needed by this class to calculate the rotation correctly
	[UsedImplicitly] public GameObject SunPivotPoint;

	// sun positioned by the sun pivot point on the clock hand
	[UsedImplicitly] public GameObject SunPoint;
	// sun postioned by SunPoint
	[UsedImplicitly] public PackedSprite SunIcon;
	[UsedImplicitly] public Rect SunClippingRect;
	
	// done here to avoid recalculating it every Update()
	private AnimationCurve _animationCurve;
	private int _lastTicksAtNightEnd;
	private int _lastTicksAtDayEnd;

    [UsedImplicitly] 
    public void Start()
    {
		PackedSprite sunPackedSprite = SunIcon.GetComponent<PackedSprite>();
        Assert.Test(sunPackedSprite != null);
		
		Rect worldClippingRect = SunClippingRect;
		worldClippingRect.x += transform.position.x;
		worldClippingRect.y += transform.position.y;
	}

	public string ParseText(string orig, string id, Game game, out string caption)
	{
		if(game == null)
		{
			caption = null;
			return orig;
		}
		
		caption = "LanleVo Cycle Clock";

		switch(id)
		{
			case "Timer":
			{
				int ticksInAllPhases = game.Config.NumTicksInAllPhases(int.MaxValue);
				int seconds = ticksInAllPhases * game.GetMoveTiming() / 1000;
				int minutes = seconds / 60;
				int extraSeconds = seconds - minutes * 60;
				int calculatePicks = 60 - minutes;
				if(extraSeconds == 0)
				{
					return string.Format ("A LanleVo is {0} {1} long. The world resets at the end of each lanlevo so be sure all actions can complete before the day ends.", minutes, minutes > 1 ? "minutes" : "minute", calculatePicks);
				}
				else
				{
					return string.Format ("A LanleVo is {0} {1} and {4} {5} long. The world resets at the end of each lanlevo so be sure all actions can complete before the day ends.", minutes, minutes > 1 ? "minutes" : "minute", calculatePicks, 0, extraSeconds, extraSeconds > 1 ? "seconds" : "second");
				}
			}
			
			case "DaysLeft":
				return string.Empty;
				
			default:
				return orig;
		}
	}
	
	private ClientProcessing GetClientProcessing()
	{
		if(Globals.GameInstance == null)
		{
			return null;
		}
		else
		{
			return Globals.GameInstance.ClientProcessing;
		}
	}

	private void SetupAnimationCurve(ClientProcessing clientProcessing)
	{
		int currCycleIncrement = clientProcessing.GameInstance.Game.CurrCycleIncrement;
		Config config = clientProcessing.Config;
		int ticksAtDayEnd = config.TicksAtDayEnd(currCycleIncrement);
		
		// if the situation has changed - whole new config, whole new game, etc -
		// then re-create the animation curves
		if(_lastTicksAtDayEnd == ticksAtDayEnd && _lastTicksAtNightEnd == config.TicksAtNightEnd)
		{
			return;
		}
		
		// 0 is midnight night end
		// config.TicksAtNightEnd is Lunar Noon
		// config.TicksAtDayEnd is Solar Noon 
		Keyframe[] keyFrames = new Keyframe[4];
		keyFrames[0] = new Keyframe(0.0f, MinAngle);
		keyFrames[1] = new Keyframe(config.TicksAtNightEnd, MaxAngle);
		keyFrames[2] = new Keyframe(config.TicksAtNightEnd + 1, MinAngle);
		keyFrames[3] = new Keyframe(ticksAtDayEnd, MaxAngle);
		
		HelperFunctions.MakeKeyframesLinear(keyFrames);
		_animationCurve = new AnimationCurve(keyFrames);
		
		_lastTicksAtDayEnd = ticksAtDayEnd;
		_lastTicksAtNightEnd = config.TicksAtNightEnd;
	}

	// Update is called once per frame
	[UsedImplicitly] 
	private void Update ()
	{
		ClientProcessing clientProcessing = GetClientProcessing();
		
		// if we don't have a clientProcessing instance, do nothing. 
		if(clientProcessing == null)
		{
			return;
		}
		
		// if the config isn't ready, do nothing.
		if(!clientProcessing.Config.IsReady)
		{
			return;
		}
		
		SetupAnimationCurve(clientProcessing);

		float angle = 0.0f;
		
		if(clientProcessing.GameInstance.Game.InfiniteDay)
		{
			// bit of a hack, but easier than fiddling with the anim curve.
			SunIcon.DoAnim("Sun");
			angle = _animationCurve.Evaluate((clientProcessing.Config.TicksAtDayStart + clientProcessing.Config.TicksAtDayEnd(clientProcessing.GameInstance.Game.CurrCycleIncrement)) / 2);
		}
		else
		{
			angle = _animationCurve.Evaluate(clientProcessing.GameInstance.GameProcessing.CurrCycleIncrementAcrossPhasesAsFloat);

			// if it's night, use the moon sprite, otherwise use the sun sprite.
			if(clientProcessing.GameInstance.Game.CurrCycleIncrementAcrossPhases >= clientProcessing.Config.TicksAtNightStart
					&& clientProcessing.GameInstance.Game.CurrCycleIncrementAcrossPhases <= clientProcessing.Config.TicksAtNightEnd)
			{
				SunIcon.DoAnim("Moon");
			}
			else
			{
				SunIcon.DoAnim("Sun");
			}
		}

		SunPivotPoint.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		SunIcon.transform.localPosition = SunPoint.transform.position - transform.position;
	}
}
