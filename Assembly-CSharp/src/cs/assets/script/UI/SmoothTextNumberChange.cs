using UnityEngine;

public class SmoothTextNumberChange :EZAnimation
{
	// begin, delta, end phrase the animation.
	// begin is the number (original value) where the animation starts from/
	// delta is the amount to change each value from the begin.
	// end is the final number the text will be at.
	// text is the SpriteText to animate
	protected int start;
	protected int delta;
	protected int end;
	
	protected SpriteText text;
	
	protected int temp;
	
	protected string formatString = "{0}";
	
	public SmoothTextNumberChange(){
		type = ANIM_TYPE.SmoothTextNumberChange;
	}
	
	// so the AnimManager can find this animation
	public override object GetSubject(){
		return text;	
	}
	
	public override void _end (){
		if(text != null)
			text.Text = string.Format(formatString, end);
		base._end();
	}
	
	// called when a LOOP restarts.
	protected override void LoopReset ()
	{
		if(Mode == ANIM_MODE.By && !restartOnRepeat)
		{
			start = end;
			end = start + delta;
		}
	}
	
	// called after any initial wait time before the animation starts
	protected override void WaitDone()
	{
		base.WaitDone();
		if(Mode == ANIM_MODE.By || Mode == ANIM_MODE.To)
		{
			// need to grab the current value.
			if(text != null) 
			{
				start = 0;
				int.TryParse(text.Text, out start);
				if(Mode == ANIM_MODE.To)
					delta = end - start;
				else
					end = start + delta;
			}
		}
	}
	
	// to implement the actual change, implement this.
	// this is called each time a new frame of animation needs to be shown.
	protected override void DoAnim ()
	{
		if(text == null)
		{
			_stop();
			return;
		}
		temp = (int)interpolator(timeElapsed, start, delta, interval);
		text.Text = string.Format(formatString, temp);
	}
	
	// convenience function, for when you don't need to alter anything but the duration and interpolator
	public static SmoothTextNumberChange Do(SpriteText txt, ANIM_MODE mode, int begin, int dest, string format, EZAnimation.Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		SmoothTextNumberChange anim = (SmoothTextNumberChange)EZAnimator.instance.GetAnimation(ANIM_TYPE.SmoothTextNumberChange);
		anim.Start(txt, mode, begin, dest, format, interp, dur, delay, startDel, del);
		return anim;
	}
	public static SmoothTextNumberChange Do(SpriteText txt, ANIM_MODE mode, int dest, EZAnimation.Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		SmoothTextNumberChange anim = (SmoothTextNumberChange)EZAnimator.instance.GetAnimation(ANIM_TYPE.SmoothTextNumberChange);
		anim.Start(txt, mode, dest, interp, dur, delay, startDel, del);
		return anim;
	}
	
	public override bool Start (GameObject sub, AnimParams parms)
	{
		if(sub == null) return false;
		text = (SpriteText)sub.GetComponent(typeof(SpriteText));
		if(text == null) return false;
		pingPong = parms.pingPong;
		restartOnRepeat = parms.restartOnRepeat;
		repeatDelay = parms.repeatDelay;
		if(parms.mode == ANIM_MODE.FromTo){
			Start(text, parms.mode, (int)parms.floatVal, (int)parms.floatVal2, "{0}", GetInterpolator(parms.easing), parms.duration, parms.delay, null, parms.transition.OnAnimEnd);
		}
		else{
			int begin = 0;
			int.TryParse(text.Text, out begin);
			Start(text, parms.mode, begin, (int)parms.floatVal2, "{0}", GetInterpolator(parms.easing), parms.duration, parms.delay, null, parms.transition.OnAnimEnd);
		}
		return true;
	}
		
	// dest: if ANIM_MODE is TO then dest is the number the animation will end up at.
	// if ANIM_MODE is BY then dest is the amount that will be added to the starting value.
	public void Start(SpriteText txt, ANIM_MODE mode, int dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		int begin = 0;
		int.TryParse(txt.Text, out begin);
		Start(txt, mode, begin, dest, "{0}", interp, dur, delay, startDel, del);
	}
	
	// primary function
	// begin & dest normally apply only if ANIM_MODE is FROMTO.
	// if ANIM_MODE is BY then dest is the amount that will be added to the starting value.
	public void Start(SpriteText txt, ANIM_MODE mode, int begin, int dest, string format, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		text = txt;
		
		start = begin;
		formatString = format;
		m_mode = mode;
		if(mode == ANIM_MODE.By) 
			delta = dest;
		else
			delta = dest - start;
		
		end = start + delta;
		
		interpolator = interp;
		duration = dur;
		m_wait = delay;
		completedDelegate = del;	
		startDelegate = startDel;
		StartCommon();
		// assume if animation has a delay the user will want to keep the current
		// value of the text at least until the animation starts.
		if(mode==ANIM_MODE.FromTo && delay==0)
			text.Text = string.Format(formatString, start);
		EZAnimator.instance.AddAnimation(this);
	}
}
