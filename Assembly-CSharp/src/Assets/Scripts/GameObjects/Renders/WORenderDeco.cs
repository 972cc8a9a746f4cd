/*
 * Gives a decoration a random mirror and a random animation the first time its rotation changes.
 * It then keeps chaining random animations through the completion callback. Each chained animation
 * whose name appears in AudioLookups also plays that audio id at the decoration's position.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

[System.Serializable]
public class DecoAudioLookup
{
	public string AnimName;
	public string AudioId;
}

public class WORenderDeco : WORenderStatic
{
	public List<DecoAudioLookup> AudioLookups = new List<DecoAudioLookup>();

	public override void SetRotation(int rotation)
	{
		// Deco doesn't rotate
		if(Rotation == rotation)
		{
			return;
		}

		if(Sprite == null)
		{
			return;
		}

		Rotation = rotation;

		// Range(0, 2) returns 0 or 1, so flip is either -1 or 1.
		float flip = ((Random.Range(0, 2) - 0.5f) * 2);

		// Flip on X axis at random
		gameObject.transform.localScale = new Vector3(flip, 1, 1);

		if(Sprite.animations.Length > 0)
		{
			Sprite.SetAnimCompleteDelegate(AnimCompleteDelegate);
			int index = Random.Range(0, Sprite.animations.Length);
			PlayAnim(Sprite.animations[index].name, false);
		}
	}

	private void AnimCompleteDelegate(SpriteBase sprite)
	{
		// Random animation
		int index = Random.Range(0, Sprite.animations.Length);
		string animName = Sprite.animations[index].name;
		DecoAudioLookup lookup = AudioLookups.Find(e => e.AnimName == animName);
		if((lookup != null) && (Globals.GameInstance != null))
		{
			Vector3 position = new Vector3(transform.position.x, transform.position.y, Globals.GameInstance.CameraController.transform.position.z);
			AudioController.Play(lookup.AudioId, position, transform, 1.0f, 0.0f, 0.0f);
		}

		PlayAnim(animName, false);

		// Registered again after each PlayAnim, so the next completion also picks a new animation.
		Sprite.SetAnimCompleteDelegate(AnimCompleteDelegate);
	}
}
