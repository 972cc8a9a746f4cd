/*
 * Drives a set of PackedSprites as one unit: a named animation is chosen for all of them, then a
 * percentage picks which frame each one shows. SetAnim or SetAnimWithPercent selects the
 * animation. SetAnimPercent then plays the frame for the given percentage and pauses it. A
 * per-sprite list of the last frame set lets repeated percentages skip replaying a frame that is
 * already shown. SetColor and SetAnimationCurve apply to every sprite.
 */
using UnityEngine;
using System.Collections.Generic;
using JetBrains.Annotations;

public class AnimPackage : MonoBehaviour
{
    public List<PackedSprite> Sprites;

	string _animCurveName;
	string _setAnimName;
	
	/// <summary>
	/// Holds the last frame index set per sprite, matched to Sprites by position. -1 means no frame
	/// has been set yet.
	/// </summary>
	readonly List<int> _currSetFrames = new List<int>();

    [UsedImplicitly]
    void Start()
    {
        // One entry is added per sprite present at Start, so sprites added later have no tracked
        // frame.
        for(int i = 0; i < Sprites.Count; i++)
        {
            _currSetFrames.Add(-1);
        }
    }
    
	/// <summary>
	/// Caches the curve name, so calling again with the same name does nothing. On each sprite that
	/// has a legacy Animation component with a state of that name, that state is enabled.
	/// </summary>
	public void SetAnimationCurve(string curveName)
	{
		if(_animCurveName == curveName)
			return;
		
		_animCurveName = curveName;
        foreach (var sprite in Sprites)
        {
            if (sprite.animation == null)
                continue;

            var animCurve = sprite.animation[_animCurveName];
            if (animCurve != null)
            {
                animCurve.enabled = true;
            }
        }
	}

	public void SetAnim(string animName)
	{
		// Calling with the current animation name returns at once, so the sprites are not
		// restarted.
		if(_setAnimName == animName)
			return;
		
		for(int i=0; i<Sprites.Count; i++)
		{
			var sprite = Sprites[i];
			var anim = sprite.GetAnim(animName);
			if(anim == null)
			{
			    // Sprites that lack the animation are hidden, and SetAnimPercent skips them.
			    sprite.enabled = false;
				continue;
			}
			
			sprite.enabled = true;
			
			sprite.PlayAnim(anim);
			sprite.PauseAnim();
			
			// Records frame 0, so a later SetAnimPercent that also lands on index 0 does not
			// replay the frame.
			if(i < _currSetFrames.Count)
			    _currSetFrames[i] = 0;
		}
		
		_setAnimName = animName;
	}
	
	public void SetAnimPercent(float percent)
	{
		// percent must lie in [0, 1].
		Assert.Test(percent >= 0 && percent <= 1);
	
		// set our anim counters
		for (int spriteCounter = 0; spriteCounter < Sprites.Count; spriteCounter++)
		{
			var sprite = Sprites[spriteCounter];

		    if (sprite.enabled == false)
		        continue;
		        
		    // What frame are we on?  Do we need to do something else?
            var uvAnim = sprite.GetCurAnim();
            if (uvAnim == null)
                continue;

            var frameCount = uvAnim.GetFrameCount();

            //uh-oh, this sprite doesn't have enough frames to animate
            if (frameCount < 2)
		        continue;

            // Scales percent to a frame index. With 8 frames, 0.5 gives 4 and 0.99 gives 7, while
            // 1.0 gives 8 % 8 = 0 and wraps back to the first frame.
            int currImageIndex = (int) (percent * frameCount)%frameCount;

	        // Plays and pauses only when the frame differs from the one already shown.
	        if(_currSetFrames[spriteCounter] != currImageIndex)
	        {				
				sprite.PlayAnim(uvAnim, currImageIndex);
				sprite.PauseAnim();
				_currSetFrames[spriteCounter] = currImageIndex;
			}
		}
	}
	
	public void SetAnimWithPercent(string animName, float percent)
	{
		// When the animation is already set, this returns without applying percent, so later frame
		// changes must go through SetAnimPercent.
		if(_setAnimName == animName)
			return;

		for(int i=0; i<Sprites.Count; i++)
		{
			var sprite = Sprites[i];
		    
			var anim = sprite.GetAnim(animName);
			if(anim == null)
			{
				sprite.enabled = false;
				continue;
			}
			
			sprite.enabled = true;
			
			var frameCount = anim.GetFrameCount();
            // One-frame animations have nothing to pick, so frame 0 is posed directly.
            if(frameCount < 2)
            {
                sprite.PlayAnim(anim);
                sprite.PauseAnim();
                
                _currSetFrames[i] = 0;
                continue;
            }

            int currImageIndex = (int)(percent * frameCount) % frameCount;

			sprite.PlayAnim(anim, currImageIndex);
			sprite.PauseAnim();
		    _currSetFrames[i] = currImageIndex;
		}
		
		_setAnimName = animName;
	}

    public void SetColor(Color color)
    {
        foreach(var sprite in Sprites)
        {
            sprite.SetColor(color);
        }
    }
}
