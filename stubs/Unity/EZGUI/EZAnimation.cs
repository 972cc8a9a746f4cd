// Stands in for the EZ GUI kit: EZAnimation (the base of timed animations, with its easing functions),
// EZAnimator (the MonoBehaviour that steps the running animations each frame) and the animations the game
// starts: AnimatePosition, AnimateScale, FadeSpriteAlpha, FadeTextAlpha and Crash. An animation waits its
// delay, calls its start delegate, runs over frames to its end and then calls its completion delegate.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class AnimParams
{
	public EZAnimation.ANIM_MODE mode;
	public EZAnimation.EASING_TYPE easing;
	public float floatVal;
	public float floatVal2;
	public float duration;
	public float delay;
	public bool pingPong;
	public bool restartOnRepeat;
	public float repeatDelay;
	public EZTransition transition;
}

public abstract class EZAnimation
{
	// Named as the class of each kind, so EZAnimator can make one of a kind.
	public enum ANIM_TYPE { AnimatePosition, AnimateScale, FadeSpriteAlpha, FadeTextAlpha, Crash, SmoothTextNumberChange }
	public enum ANIM_MODE { FromTo, To, By }
	public enum EASING_TYPE { Linear, QuadraticIn, ExponentialIn, ExponentialOut, ExponentialInOut, BounceOut }

	public delegate void CompletionDelegate(EZAnimation anim);
	public delegate float Interpolator(float time, float start, float delta, float duration);

	public ANIM_TYPE type;
	/// <summary>
	/// Step never reads pingPong, restartOnRepeat or repeatDelay, so a looping animation here
	/// always jumps straight back to its start, where EZ GUI can run it back and forth and wait
	/// between repeats.
	/// </summary>
	public bool pingPong;
	public bool restartOnRepeat;
	public float repeatDelay;

	protected ANIM_MODE m_mode;
	protected Interpolator interpolator;
	protected float duration;   // below zero: loops until stopped
	protected float interval;
	protected float m_wait;
	protected float timeElapsed;
	protected bool running;
	protected bool waiting;
	protected CompletionDelegate completedDelegate;
	protected CompletionDelegate startDelegate;

	public ANIM_MODE Mode
	{
		get { return m_mode; }
	}

	public virtual object GetSubject()
	{
		return null;
	}

	// Starts the animation from a transition's parameters; a kind that a transition can't start says no.
	public virtual bool Start(GameObject sub, AnimParams parms)
	{
		// No animation kind in this stub overrides Start, so starting one from a transition always
		// gives false and nothing moves, whereas EZ GUI's position, scale and fade animations
		// start from the transition's parameters.
		return false;
	}

	protected void StartCommon()
	{
		interval = Mathf.Abs(duration);
		timeElapsed = 0;
		running = true;
		waiting = m_wait > 0;
		if (!waiting)
			WaitDone();
	}

	// Called once the delay is over, before the first step.
	protected virtual void WaitDone()
	{
		waiting = false;
		if (startDelegate != null)
			startDelegate(this);
	}

	// Shows the animation at timeElapsed.
	protected abstract void DoAnim();

	// Called when a looping animation starts over.
	protected virtual void LoopReset()
	{
	}

	// Advances by the time given; false once the animation is over.
	public bool Step(float deltaTime)
	{
		if (!running)
			return false;
		if (waiting)
		{
			m_wait -= deltaTime;
			if (m_wait > 0)
				return true;
			WaitDone();
			deltaTime = -m_wait;
		}
		timeElapsed += deltaTime;
		if (timeElapsed < interval)
		{
			DoAnim();
			return true;
		}
		if (duration < 0)
		{
			timeElapsed = 0;
			LoopReset();
			DoAnim();
			return true;
		}
		timeElapsed = interval;
		DoAnim();
		_end();
		return false;
	}

	// Ends the animation at its final state and calls the completion delegate.
	public virtual void _end()
	{
		running = false;
		if (completedDelegate != null)
			completedDelegate(this);
	}

	// Stops the animation where it is, without completion.
	public void _stop()
	{
		running = false;
	}

	public static float linear(float time, float start, float delta, float duration)
	{
		return duration <= 0 ? start + delta : start + delta * (time / duration);
	}

	public static float quadraticIn(float time, float start, float delta, float duration)
	{
		if (duration <= 0)
			return start + delta;
		time /= duration;
		return start + delta * time * time;
	}

	public static float expIn(float time, float start, float delta, float duration)
	{
		if (duration <= 0 || time >= duration)
			return start + delta;
		return start + delta * Mathf.Pow(2, 10 * (time / duration - 1));
	}

	public static float expOut(float time, float start, float delta, float duration)
	{
		if (duration <= 0 || time >= duration)
			return start + delta;
		return start + delta * (1 - Mathf.Pow(2, -10 * time / duration));
	}

	public static float expInOut(float time, float start, float delta, float duration)
	{
		if (duration <= 0 || time >= duration)
			return start + delta;
		time /= duration / 2;
		if (time < 1)
			return start + delta / 2 * Mathf.Pow(2, 10 * (time - 1));
		return start + delta / 2 * (2 - Mathf.Pow(2, -10 * (time - 1)));
	}

	public static float bounceOut(float time, float start, float delta, float duration)
	{
		if (duration <= 0)
			return start + delta;
		time /= duration;
		float f;
		if (time < 1 / 2.75f)
			f = 7.5625f * time * time;
		else if (time < 2 / 2.75f)
			f = 7.5625f * (time -= 1.5f / 2.75f) * time + 0.75f;
		else if (time < 2.5f / 2.75f)
			f = 7.5625f * (time -= 2.25f / 2.75f) * time + 0.9375f;
		else
			f = 7.5625f * (time -= 2.625f / 2.75f) * time + 0.984375f;
		return start + delta * f;
	}

	public static Interpolator GetInterpolator(EASING_TYPE easing)
	{
		switch (easing)
		{
			case EASING_TYPE.QuadraticIn: return quadraticIn;
			case EASING_TYPE.ExponentialIn: return expIn;
			case EASING_TYPE.ExponentialOut: return expOut;
			case EASING_TYPE.ExponentialInOut: return expInOut;
			case EASING_TYPE.BounceOut: return bounceOut;
			default: return linear;
		}
	}

	protected static Vector3 Interpolate(Interpolator interp, float time, Vector3 start, Vector3 delta, float duration)
	{
		return new Vector3(interp(time, start.x, delta.x, duration), interp(time, start.y, delta.y, duration), interp(time, start.z, delta.z, duration));
	}

	protected static Color Difference(Color a, Color b)
	{
		return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
	}

	protected static Color Interpolate(Interpolator interp, float time, Color start, Color delta, float duration)
	{
		return new Color(interp(time, start.r, delta.r, duration), interp(time, start.g, delta.g, duration),
			interp(time, start.b, delta.b, duration), interp(time, start.a, delta.a, duration));
	}
}

public class EZAnimator : MonoBehaviour
{
	private static EZAnimator s_Instance;

	protected List<EZAnimation> animations = new List<EZAnimation>();

	public static EZAnimator instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new GameObject("EZAnimator").AddComponent<EZAnimator>();
			return s_Instance;
		}
	}

	// A new animation of the kind: the EZAnimation class named as the type, from any loaded assembly.
	public EZAnimation GetAnimation(EZAnimation.ANIM_TYPE type)
	{
		foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type t = assembly.GetType(type.ToString());
			if (t != null && typeof(EZAnimation).IsAssignableFrom(t))
				return (EZAnimation)Activator.CreateInstance(t);
		}
		throw new InvalidOperationException("No EZAnimation class named " + type);
	}

	public void AddAnimation(EZAnimation anim)
	{
		if (!animations.Contains(anim))
			animations.Add(anim);
	}

	// Stops the animation without calling its completion delegate.
	public void Cancel(EZAnimation anim)
	{
		anim._stop();
		animations.Remove(anim);
	}

	public void Update()
	{
		foreach (EZAnimation anim in animations.ToArray())
		{
			// An animation whose subject was destroyed stops.
			Object subject = anim.GetSubject() as Object;
			if ((anim.GetSubject() != null && subject == null) || !anim.Step(Time.deltaTime))
				Cancel(anim);
		}
	}
}

// What AnimatePosition and AnimateScale share: a transform's vector moved from its start by a delta.
public abstract class AnimateTransformVector : EZAnimation
{
	protected GameObject subject;
	protected Vector3 start;
	protected Vector3 delta;

	public override object GetSubject()
	{
		return subject;
	}

	protected abstract Vector3 Current { get; set; }

	// begin counts only FromTo; dest is the end point, or the offset for By.
	public void Start(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		subject = sub;
		m_mode = mode;
		start = mode == ANIM_MODE.FromTo ? begin : Current;
		delta = mode == ANIM_MODE.By ? dest : dest - start;
		interpolator = interp;
		duration = dur;
		m_wait = delay;
		startDelegate = startDel;
		completedDelegate = del;
		if (mode == ANIM_MODE.FromTo && delay == 0)
			Current = start;
		StartCommon();
		EZAnimator.instance.AddAnimation(this);
	}

	protected override void DoAnim()
	{
		Current = Interpolate(interpolator, timeElapsed, start, delta, interval);
	}
}

public class AnimatePosition : AnimateTransformVector
{
	protected override Vector3 Current
	{
		get { return subject.transform.localPosition; }
		set { subject.transform.localPosition = value; }
	}

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		var anim = (AnimatePosition)EZAnimator.instance.GetAnimation(ANIM_TYPE.AnimatePosition);
		anim.Start(sub, mode, begin, dest, interp, dur, delay, startDel, del);
		return anim;
	}

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay = 0, CompletionDelegate startDel = null, CompletionDelegate onCompleted = null)
	{
		return Do(sub, mode, sub.transform.localPosition, dest, interp, dur, delay, startDel, onCompleted);
	}
}

public class AnimateScale : AnimateTransformVector
{
	protected override Vector3 Current
	{
		get { return subject.transform.localScale; }
		set { subject.transform.localScale = value; }
	}

	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay = 0, CompletionDelegate startDel = null, CompletionDelegate onCompleted = null)
	{
		var anim = (AnimateScale)EZAnimator.instance.GetAnimation(ANIM_TYPE.AnimateScale);
		anim.Start(sub, mode, begin, dest, interp, dur, delay, startDel, onCompleted);
		return anim;
	}

	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay = 0, CompletionDelegate startDel = null, CompletionDelegate onCompleted = null)
	{
		return Do(sub, mode, sub.transform.localScale, dest, interp, dur, delay, startDel, onCompleted);
	}
}

// What FadeSpriteAlpha and FadeTextAlpha share: a colour moved from its start by a delta.
public abstract class FadeColor : EZAnimation
{
	protected Color start;
	protected Color delta;

	protected abstract Color Current { get; set; }

	// begin counts only FromTo; dest is the end colour, or the offset for By.
	public void Start(ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate onCompleted)
	{
		m_mode = mode;
		start = mode == ANIM_MODE.FromTo ? begin : Current;
		delta = mode == ANIM_MODE.By ? dest : Difference(dest, start);
		interpolator = interp;
		duration = dur;
		m_wait = delay;
		startDelegate = startDel;
		completedDelegate = onCompleted;
		if (mode == ANIM_MODE.FromTo && delay == 0)
			Current = start;
		StartCommon();
		EZAnimator.instance.AddAnimation(this);
	}

	protected override void DoAnim()
	{
		Current = Interpolate(interpolator, timeElapsed, start, delta, interval);
	}
}

public class FadeSpriteAlpha : FadeColor
{
	protected SpriteRoot sprite;

	public override object GetSubject()
	{
		return sprite;
	}

	protected override Color Current
	{
		get { return sprite.Color; }
		set { sprite.SetColor(value); }
	}

	public static FadeSpriteAlpha Do(SpriteRoot sprite, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay = 0, CompletionDelegate startDel = null, CompletionDelegate onCompleted = null)
	{
		var anim = (FadeSpriteAlpha)EZAnimator.instance.GetAnimation(ANIM_TYPE.FadeSpriteAlpha);
		anim.sprite = sprite;
		anim.Start(mode, begin, dest, interp, dur, delay, startDel, onCompleted);
		return anim;
	}
}

public class FadeTextAlpha : FadeColor
{
	protected SpriteText text;

	public override object GetSubject()
	{
		return text;
	}

	protected override Color Current
	{
		get { return text.Color; }
		set { text.SetColor(value); }
	}

	public static FadeTextAlpha Do(SpriteText text, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay = 0, CompletionDelegate startDel = null, CompletionDelegate onCompleted = null)
	{
		var anim = (FadeTextAlpha)EZAnimator.instance.GetAnimation(ANIM_TYPE.FadeTextAlpha);
		anim.text = text;
		anim.Start(mode, begin, dest, interp, dur, delay, startDel, onCompleted);
		return anim;
	}

	public static FadeTextAlpha Do(SpriteText text, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay = 0, CompletionDelegate startDel = null, CompletionDelegate onCompleted = null)
	{
		return Do(text, mode, text.Color, dest, interp, dur, delay, startDel, onCompleted);
	}
}

// Shakes an object about its place, less and less, and puts it back at the end.
public class Crash : EZAnimation
{
	protected GameObject subject;
	protected Vector3 origin;
	protected Vector3 magnitude;

	public override object GetSubject()
	{
		return subject;
	}

	public static Crash Do(GameObject sub, Vector3 mag, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		var anim = (Crash)EZAnimator.instance.GetAnimation(ANIM_TYPE.Crash);
		anim.subject = sub;
		anim.origin = sub.transform.localPosition;
		anim.magnitude = mag;
		anim.interpolator = linear;
		anim.duration = dur;
		anim.m_wait = delay;
		anim.startDelegate = startDel;
		anim.completedDelegate = del;
		anim.StartCommon();
		EZAnimator.instance.AddAnimation(anim);
		return anim;
	}

	protected override void DoAnim()
	{
		if (timeElapsed >= interval)
		{
			subject.transform.localPosition = origin;
			return;
		}
		float left = 1 - timeElapsed / interval;
		subject.transform.localPosition = origin + new Vector3(
			UnityEngine.Random.Range(-magnitude.x, magnitude.x) * left,
			UnityEngine.Random.Range(-magnitude.y, magnitude.y) * left,
			UnityEngine.Random.Range(-magnitude.z, magnitude.z) * left);
	}
}
